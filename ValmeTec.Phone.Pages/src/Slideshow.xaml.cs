/*
 * Runs a slideshow in one of three modes chosen from the query string. An "article" context
 * resolves "ArticleSlideshow" with a start index. Otherwise, a non-blank sourceId gives a themed
 * "Slideshow", and no sourceId gives a plain one. The root frame turns black while the page is
 * shown and gets its earlier background back when the page is left. A content view is logged once,
 * when items first load, and again on each item change. Both logs draw on one shared attributes
 * dictionary, which is filled during initialization in themed mode.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

using ValmeTec.Phone.Common;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.ViewModels;
using ValmeTec.Phone.Controls;
using ValmeTec.Phone.Controls.Utils;
using Microsoft.Phone.Controls;

using Microsoft.Phone.Shell;
using System.Windows.Media;

namespace ValmeTec.Phone.Pages.Views
{
    public partial class Slideshow : CommonBasePage
    {
        /// <summary>
        /// Shared instrumentation attributes. Themed mode adds contentId, sourceId and market; the
        /// first load adds ItemsInSlideshow. Per-item logs work on copies.
        /// </summary>
        private Dictionary<string, string> attributes = new Dictionary<string, string>();
        private string contentId;
        private string sourceId;
        private string context;

        /// <summary>
        /// In themed mode this becomes "Slideshow &lt;sourceId&gt;". For example, sourceId "abc"
        /// gives "Slideshow abc".
        /// </summary>
        private string instrumentationContentId = "Slideshow";
        private Brush appBackgroundBrush = null;

        public Slideshow()
        {
            this.InitializeComponent();
            this.ProgressIndicator.Text = string.Empty;
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Restores the background saved on arrival. If none was saved, it falls back to the
            // PhoneBackgroundBrush resource, which must be a SolidColorBrush for the cast to
            // succeed.
            AppBase.RootFrame.Background = this.appBackgroundBrush != null ? this.appBackgroundBrush : (SolidColorBrush)this.Resources["PhoneBackgroundBrush"];

            base.OnNavigatedFrom(e);
        }
		
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The background is saved before it is replaced. Saving it afterwards would capture
            // black and leave the app black after leaving the page.
            this.appBackgroundBrush = AppBase.RootFrame.Background;
            AppBase.RootFrame.Background = new SolidColorBrush(Colors.Black);

            base.OnNavigatedTo(e);
        }

        protected override void InitializeDataContext()
        {
            base.InitializeDataContext();
            // These values are overwritten by TryGetValue, which sets null for missing keys, so
            // later checks use IsNullOrWhiteSpace.
            this.contentId = string.Empty;
            this.sourceId = string.Empty;
            this.context = string.Empty;
            string mkt = null;
            string startIndex = string.Empty;

            this.NavigationContext.QueryString.TryGetValue("contentId", out this.contentId);
            this.NavigationContext.QueryString.TryGetValue("sourceId", out this.sourceId);
            this.NavigationContext.QueryString.TryGetValue("mkt", out mkt);
            this.NavigationContext.QueryString.TryGetValue("context", out this.context);
            this.NavigationContext.QueryString.TryGetValue("startIdx", out startIndex);

            // The context match ignores case, so "Article" also selects the article slideshow.
            if (!string.IsNullOrWhiteSpace(this.context) && this.context.Equals("article", StringComparison.OrdinalIgnoreCase))
            {
                // The start index stays 0 when startIdx is blank or fails to parse. For example,
                // "3" gives 3 and "x" gives 0.
                int startIdx = 0;
                if (!string.IsNullOrWhiteSpace(startIndex))
                {
                    int.TryParse(startIndex, out startIdx);
                }

                this.DataContext = ApplicationService.Container.ResolveNamed<IPageViewModel, string, string, string, int>("ArticleSlideshow", this.contentId, this.sourceId, mkt, startIdx);
                // Returning here means article mode adds no attributes and keeps the plain
                // "Slideshow" instrumentation id.
                return;
            }

            if (!string.IsNullOrWhiteSpace(this.sourceId))
            {
                this.DataContext = ApplicationService.Container.ResolveNamed<IPageViewModel, string, string, string>("Slideshow", this.contentId, this.sourceId, mkt);
                // A null contentId or market is stored as an empty string. sourceId is known to be
                // non-blank on this branch.
                this.attributes.Add("contentId", (this.contentId ?? string.Empty).ToString());
                this.attributes.Add("sourceId", this.sourceId.ToString());
                this.attributes.Add("market", (mkt ?? string.Empty).ToString());
                this.instrumentationContentId = string.Format(CultureInfo.InvariantCulture, "{0} {1}", this.instrumentationContentId, this.sourceId);
            }
            else
            {
                // A null or whitespace-only sourceId reaches the view model as an explicit null.
                this.DataContext = ApplicationService.Container.ResolveNamed<IPageViewModel, string, string, string>("Slideshow", this.contentId, null, mkt);
            }
        }

        private void AppBar_OnLoaded(object sender, RoutedEventArgs e)
        {
            base.AppBar_OnLoaded(sender, e);
        }

        private void SlideshowXamlElement_LoadedItems(object sender, ValmeTec.Phone.Controls.Utils.EventArgs<System.Collections.IList> e)
        {
            // Only the first load with data is logged. Later loads find ItemsInSlideshow already
            // present, which also keeps Add from throwing on a duplicate key.
            if (!this.attributes.ContainsKey("ItemsInSlideshow") && e.Data != null)
            {
                this.attributes.Add("ItemsInSlideshow", e.Data.Count.ToString());
                LogContentView(this.instrumentationContentId, this.attributes);
            }
        }

        private void SlideshowXamlElement_CurrentItemChanged(object sender, ValmeTec.Phone.Controls.Utils.EventArgs<int> e)
        {
            // For example, "Slideshow abc" viewing item 2 is logged as "Slideshow abc[2]".
            string currentInstrumentationContentId = string.Format(CultureInfo.InvariantCulture, "{0}[{1}]", this.instrumentationContentId, e.Data.ToString());
            // Copying the dictionary keeps ItemBeingViewed out of the shared one, so the next item
            // change can add the key again without a duplicate.
            Dictionary<string, string> attributes = new Dictionary<string, string>(this.attributes);
            attributes.Add("ItemBeingViewed", e.Data.ToString());
            LogContentView(currentInstrumentationContentId, attributes);
        }

        private void AppBar_StateChanged(object sender, Microsoft.Phone.Shell.ApplicationBarStateChangedEventArgs e)
        {
            // The theme's bar color shows while the menu is open; otherwise the bar stays black to
            // match the frame.
            this.ApplicationBar.BackgroundColor = e.IsMenuVisible ? (Color)Application.Current.Resources["ApplicationBarBackgroundColor"] : Colors.Black;
        }

        /// <summary>
        /// context is checked before sourceId, so an article slideshow that also carries a sourceId
        /// is labeled as an article.
        /// </summary>
        public override string GetImpressionContext()
        {
            if (!string.IsNullOrWhiteSpace(this.context))
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}", "/Slideshow Article");
            }
            else if (!string.IsNullOrWhiteSpace(this.sourceId))
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}", "/Slideshow Themed");
            }

            return string.Format(CultureInfo.InvariantCulture, "{0}", "/Slideshow");
        }

        public override string GetImpressionType()
        {
            return "Slideshow";
        }

        /// <summary>
        /// Falls back to "NONE" when contentId is missing or blank.
        /// </summary>
        public override string GetContentViewContentId()
        {
            if (!String.IsNullOrWhiteSpace(this.contentId))
            {
                return this.contentId;
            }

            return "NONE";
        }

        public override string GetContentViewType()
        {
            return "slideshow";
        }
    }
}
