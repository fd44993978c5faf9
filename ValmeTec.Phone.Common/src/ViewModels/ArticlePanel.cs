using System;
using System.ComponentModel;
using System.Threading.Tasks;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.Providers;
using ValmeTec.Phone.Controls;
using Microsoft.Practices.Mobile.ContainerModel;
using Container = Microsoft.Practices.Mobile.ContainerModel.Container;

namespace ValmeTec.Phone.Common.ViewModels
{
    /// <summary>
    /// Container extension that builds an article panel for one content id.
    /// </summary>
    public static class ArticlePanelFactory
    {
        public static ArticlePanel CreateArticlePanel(this Container container, IArticleProvider articleProvider, string contentId)
        {
            return container.Resolve<ArticlePanel, IArticleProvider, string>(articleProvider, contentId);
        }
    }

    /// <summary>
    /// Panel that holds one article and fetches it only while realized, so off-screen panels keep
    /// no article in memory.
    /// </summary>
    public class ArticlePanel : PanelBase, IVirtualized
    {
        private IArticleProvider articleProvider;
        private Article article;

        public event EventHandler LoadedArticle;

        /// <summary>
        /// Gets or sets a value indicating whether this panel is virtualized and therefore not fetching or displaying items.
        /// </summary>
        public bool IsVirtualized { get; set; }

        /// <summary>
        /// Gets the content id.
        /// </summary>
        public string ContentId { get; private set; }

        /// <summary>
        /// Gets or sets the article to display.
        /// </summary>
        public Article Article
        {
            get { return this.article; }
            set { SetProperty(ref article, value, "Article"); }
        }

        public ArticlePanel(IArticleProvider articleProvider, string contentId)
            : base(true)
        {
            // Panels start virtualized, and nothing is loaded until Realize is called.
            this.IsVirtualized = true;
            this.articleProvider = articleProvider;
            this.ContentId = contentId;
        }

        public override void PanelLoad()
        {
            this.NetworkPanelLoadWrapper(() =>
            {
                return this.GetArticle();
            });
        }

        public override void PanelRefresh()
        {
            // A virtualized panel has no article to refresh, so a refresh is skipped rather than
            // fetching content that would not be shown.
            if (!this.IsVirtualized)
            {
                this.NetworkPanelRefreshWrapper(() =>
                {
                    return this.GetArticle(NetworkOptions.BypassCache);
                });
            }
        }

        /// <summary>
        /// GetArticle grabs an Article from the provider.
        /// </summary>
        /// <param name='networkOptions'>The network options to use when making the web request</param>
        protected async Task GetArticle(NetworkOptions networkOptions = NetworkOptions.None)
        {
            // Fetch items from provider
            this.Article = await this.articleProvider.GetArticle(this.ContentId, networkOptions);

            // Raised after every successful fetch, for both load and refresh; it is not raised if
            // GetArticle throws.
            OnLoadedArticle(this, new EventArgs());
        }

        private void OnLoadedArticle(object sender, EventArgs e)
        {
            if (this.LoadedArticle != null)
            {
                this.LoadedArticle(sender, EventArgs.Empty);
            }
        }

        public void Realize()
        {
            // The load is started before the flag is cleared; a refresh that runs before the flag
            // clears is skipped.
            this.PanelLoad();
            this.IsVirtualized = false;
        }

        public void Virtualize()
        {
            // Clear article and make it eligible for GC.
            if (this.Article != null)
            {
                // Cleared before being dropped so any view still bound to the old article releases
                // its content.
                this.Article.Clear();
                this.Article = null;
            }

            this.IsVirtualized = true;
        }

        /// <summary>
        /// Causes the underlying <see cref="IArticleProvider"/> to fetch this new article's content from the network into cache.
        /// </summary>
        /// <returns>A task that may or may not resolve when the prefetch is completed.</returns>
        public Task Prefetch()
        {
            // Goes straight to the provider whether or not the panel is virtualized, and does not
            // set Article.
            return this.articleProvider.PrefetchArticle(this.ContentId, NetworkOptions.None);
        }
    }
}
