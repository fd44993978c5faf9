/*
 * Shows a featured partner's page for the sourceId and market in the query string, through the
 * "Partner" view model. The app bar is minimized when it has no buttons. sourceId also serves as
 * the content-view id, with "NONE" as the fallback.
 */
using System;
using System.Globalization;
using Windows.System;
using ValmeTec.Phone.Common;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.ViewModels;
using ValmeTec.Phone.Controls;
using ValmeTec.Phone.Controls.Utils;
using Microsoft.Phone.Shell;
using System.Windows;

namespace ValmeTec.Phone.Pages.Views
{
    public partial class PartnerPano : CommonBasePage
    {
        private string sourceId;

        public PartnerPano()
        {
            InitializeComponent();
        }

        protected override void InitializeDataContext()
        {
            base.InitializeDataContext();

            string mkt = null;
            // A missing sourceId leaves the field null, which the view model receives as is and
            // GetContentViewContentId turns into "NONE".
            this.NavigationContext.QueryString.TryGetValue("sourceId", out this.sourceId);
            this.NavigationContext.QueryString.TryGetValue("mkt", out mkt);
            this.DataContext = ApplicationService.Container.ResolveNamed<IPageViewModel, string, string>("Partner", this.sourceId, mkt);
        }

        private void AppBar_OnLoaded(object sender, RoutedEventArgs e)
        {
            // This checks the page's ApplicationBar and sets its mode before the base handler
            // runs.
            if (this.ApplicationBar.Buttons.Count == 0)
            {
                this.ApplicationBar.Mode = ApplicationBarMode.Minimized;
            }

            base.AppBar_OnLoaded(sender, e);
        }

        public override string GetImpressionContext()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}", "/Featured Partner");
        }

        public override string GetImpressionType()
        {
            return "PartnerPano";
        }

        public override string GetContentViewContentId()
        {
            if (!String.IsNullOrWhiteSpace(this.sourceId))
            {
                return this.sourceId;
            }

            return "NONE";
        }

        public override string GetContentViewType()
        {
            return "partner pano";
        }
    }
}
