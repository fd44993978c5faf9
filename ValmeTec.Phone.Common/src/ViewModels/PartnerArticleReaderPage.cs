using ValmeTec.Phone.Common.Providers;
using System;

namespace ValmeTec.Phone.Common.ViewModels
{
    /// <summary>
    /// Provides functionality for ArticlePager with partner theme.
    /// </summary>
    public sealed class PartnerArticleReaderPage : ArticleReaderPage
    {
        private IPartnerThemeProvider partnerThemeProvider;
        private PartnerTheme partnerTheme;

        /// <summary>
        /// Gets or sets the partner theme.
        /// </summary>
        /// <value>
        /// The partner theme.
        /// </value>
        public PartnerTheme PartnerTheme
        {
            get { return this.partnerTheme; }
            set { this.SetProperty(ref this.partnerTheme, value, "PartnerTheme"); }
        }

        /// <summary>
        /// Initializes the theme according to the current partner.
        /// </summary>
        private async void InitializeThemeAsync()
        {
            try
            {
                // Loads the theme independently of the panels, so either one can finish first.
                this.PartnerTheme = await this.partnerThemeProvider.GetPartnerThemeAsync();
            }
            catch (Exception exception)
            {
                this.pageLogger.LogInfo(exception.ToString());
                // Any failure falls back to an empty default theme, so the bound theme is set even
                // when loading fails.
                this.PartnerTheme = new PartnerTheme(new System.Collections.Generic.Dictionary<string, string>(), string.Empty); // Default Theme
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PartnerArticleReaderPage" /> class.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="currentArticleId">The current article id.</param>
        /// <param name="partnerThemeProvider">The partner theme provider.</param>
        public PartnerArticleReaderPage(ArticlePanelsProvider provider, string currentArticleId, IPartnerThemeProvider partnerThemeProvider)
            : base(provider, currentArticleId)
        {
            this.partnerThemeProvider = partnerThemeProvider;
            // Called after the base constructor, which has already started loading the panels.
            this.InitializeThemeAsync();
        }

        public override void PageReload()
        {
            base.PageReload();
            // The theme is fetched again on every reload, together with the panels reloaded by the
            // base class.
            this.InitializeThemeAsync();
        }
    }
}
