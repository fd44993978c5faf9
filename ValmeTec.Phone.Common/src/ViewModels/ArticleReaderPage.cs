/*
 * Opens an article reader at a chosen article: after the base page's load has appended the
 * provider's panels, it selects the first article panel whose content id matches the id passed at
 * construction.
 */
using ValmeTec.Phone.Common.Providers;
using System;

namespace ValmeTec.Phone.Common.ViewModels
{
    /// <summary>
    /// Provides functionality for ArticlePager.
    /// </summary>
    public class ArticleReaderPage : PanelCompositePage
    {
        private string currentArticleId;

        /// <summary>
        /// Initializes a new instance of the <see cref="ArticleReaderPage" /> class.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="currentArticleId">The identifier of current article.</param>
        public ArticleReaderPage(ICompositePageMetadataProvider provider, string currentArticleId)
            : base(provider)
        {
            this.currentArticleId = currentArticleId;
        }

        protected override void UpdateSelectedPanelIndex()
        {
            // A null article id leaves the selection unchanged.
            if (this.currentArticleId != null && this.Panels != null)
            {
                for (int i = 0; i < this.Panels.Count; i++)
                {
                    // Entries that are not article panels are skipped, but the index still counts
                    // them.
                    ArticlePanel articlePanel = this.Panels[i] as ArticlePanel;
                    if (articlePanel != null)
                    {
                        // Current-culture ignore-case comparison, so an id of "A1" matches "a1".
                        if (this.currentArticleId.Equals(articlePanel.ContentId, StringComparison.CurrentCultureIgnoreCase))
                        {
                            this.SelectedPanelIndex = i;
                            // The first match wins; if none matches, SelectedPanelIndex keeps its
                            // previous value.
                            break;
                        }
                    }
                }
            }
        } 
    }
}
