namespace ValmeTec.Phone.Common.ViewModels
{
    /// <summary>
    /// Provides functionality for the page proxy that works with a composite page.
    /// </summary>
    internal sealed class CompositePageProxy : IPageProxy
    {
        private PanelCompositePage page;

        public CompositePageProxy(PanelCompositePage page)
        {
            this.page = page;
        }

        #region IPageProxy Members

        /// <summary>
        /// Sets the specified panel to this proxy.
        /// </summary>
        /// <param name="panel">The panel.</param>
        public void SetPanel(IPanelViewModel panel)
        {
            // Adds the panel at the end of the page's collection without changing the selected
            // index.
            this.page.Panels.Add(panel);
        }
        #endregion
    }
}
