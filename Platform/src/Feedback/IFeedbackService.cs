namespace Platform.Feedback
{
    using System;
    using System.Windows;

    /// <summary>
    /// Service to capture and send feedback.
    /// </summary>
    public interface IFeedbackService
    {
        /// <summary>
        /// Submits feedback for the current page.
        /// </summary>
        /// <param name="currentPage">A reference to the canvas</param>
        /// <param name="pageWidth">The canvas width.</param>
        /// <param name="pageHeight">The canvas height.</param>
        /// <param name="pageSource">The current source from the URL bar on Marketplace. Some pages do not have a Source so, Source can be null.</param>
        void SubmitFeedback(UIElement currentPage, double pageWidth, double pageHeight, Uri pageSource);
    }
}
