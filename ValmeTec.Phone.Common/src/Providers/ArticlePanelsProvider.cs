/*
 * Builds the page metadata for an article view: it gets an ordered list of article ids, makes sure
 * the current article is in that list, and turns each non-empty id into a panel. When a list
 * provider is given, its article list and source string are awaited first; otherwise the list
 * starts empty and the source stays null. Each panel gets its own article provider, resolved from
 * the application container with the region, the disable-actions flag and the source. The
 * collection id becomes the page title.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.ViewModels;
using Microsoft.Practices.Mobile.ContainerModel;

#pragma warning disable 1591
namespace ValmeTec.Phone.Common.Providers
{
    public sealed class ArticlePanelsProvider : ICompositePageMetadataProvider
    {
        private string collectionId;
        private IArticleListProvider articleListProvider;
        private string currentArticleId;
        /// <summary>
        /// Holds the result of the CMS market override, not the raw region argument.
        /// </summary>
        private string region;
        private bool disableActions;

        /// <summary>
        /// With this constructor there is no list provider or collection id, so the page shows only
        /// the current article, actions stay enabled and the title is null.
        /// </summary>
        public ArticlePanelsProvider(string currentArticleId, string region)
        {
            this.currentArticleId = currentArticleId;
            this.region = GlobalizationUtils.GetCMSMarketOverride(region);
        }

        public ArticlePanelsProvider(IArticleListProvider articleListProvider, string collectionId, string currentArticleId, string region, bool disableActions = false)
        {
            this.articleListProvider = articleListProvider;
            this.collectionId = collectionId;
            this.currentArticleId = currentArticleId;
            this.disableActions = disableActions;

            this.region = GlobalizationUtils.GetCMSMarketOverride(region);
        }

        public async Task<CompositePageMetadata> GetMetadataAsync()
        {
            Container container = ApplicationService.Container;

            List<string> articles;
            string source = null;

            if (this.articleListProvider != null)
            {
                articles = await this.articleListProvider.GetArticleList();
                source = await this.articleListProvider.GetSource();
            }
            else
            {
                articles = new List<string>();
            }

            // A list provider may return null, so it is replaced by an empty list before the
            // current article is inserted.
            if (articles == null)
            {
                articles = new List<string>();
            }

            // Make sure currentArticleId is always there
            if (articles.IndexOf(this.currentArticleId) < 0)
            {
                // A missing current article goes to the front, so it becomes the first panel: list
                // [b, c] with current a gives [a, b, c]. If it is already present, it keeps its
                // position.
                articles.Insert(0, this.currentArticleId);
            }

            List<ArticlePanel> panels = new List<ArticlePanel>();
            foreach (string article in articles)
            {
                // Null or empty ids are skipped, including a null current article id that was
                // inserted above.
                if (!String.IsNullOrEmpty(article))
                {
                    // A separate article provider is resolved for every article, each built with
                    // the same region, flag and source.
                    panels.Add(
                        ArticlePanelFactory.CreateArticlePanel(
                            container,
                            container.Resolve<IArticleProvider, string, bool, string>(
                                this.region,
                                this.disableActions,
                                source)
                            , article));
                }
            }

            CompositePageMetadata metadata = new CompositePageMetadata
            {
                Title = this.collectionId,
                Panels = panels
            };

            return metadata;
        }
    }
}
