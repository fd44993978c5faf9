using ValmeTec.Phone.Common.Providers;
using System;

namespace ValmeTec.Phone.Common.ViewModels
{
    /// <summary>
    /// Provides functionality for panel page with partner theme.
    /// </summary>
    public sealed class PartnerPanelPage : PanelPage
    {
        private IPartnerThemeProvider partnerProvider;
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
                // The theme is loaded without waiting, so PartnerTheme stays null until this
                // assignment or the fallback runs.
                this.PartnerTheme = await this.partnerProvider.GetPartnerThemeAsync();
            }
            catch (Exception exception)
            {
                this.pageLogger.LogInfo(exception.ToString());
                // Any failure produces an empty default theme, so bindings always get a non-null
                // theme after loading ends.
                this.PartnerTheme = new PartnerTheme(new System.Collections.Generic.Dictionary<string, string>(), string.Empty); // Default Theme
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PartnerPanelPage" /> class.
        /// </summary>
        /// <param name="panel">The panel.</param>
        /// <param name="provider">The theme provider.</param>
        public PartnerPanelPage(IPanelViewModel panel, IPartnerThemeProvider provider)
            : this(panel, null, provider)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PartnerPanelPage" /> class.
        /// </summary>
        /// <param name="panel">The panel.</param>
        /// <param name="title">The title.</param>
        /// <param name="provider">The theme provider.</param>
        public PartnerPanelPage(IPanelViewModel panel, string title, IPartnerThemeProvider provider)
            : base(panel, title)
        {
            this.partnerProvider = provider;
            // Starts after the base constructor has realized the panel, and the constructor
            // returns without waiting for the theme.
            this.InitializeThemeAsync();
        }

        public override void PageReload()
        {
            base.PageReload();
            this.InitializeThemeAsync();
        }
    }
}
