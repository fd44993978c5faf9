/*
 * Shows a partner's multi-news section chosen by id, sectionId, splitIndex and market from the
 * query string, through the "PartnerMultiNews" view model. The page itself is the app bar's
 * binding source, and the bar is minimized when it has no buttons. Pivot header size changes
 * trigger a fresh measure of the enclosing header control.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Controls.Primitives;

using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.ViewModels;
using ValmeTec.Phone.Controls;
using ValmeTec.Phone.Controls.Utils;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Controls.Primitives;
using Microsoft.Phone.Shell;
using ValmeTec.Phone.Common;

namespace ValmeTec.Phone.Pages.Views
{
    public partial class PartnerMultiNews : CommonBasePage
    {
        private string id = string.Empty;
        private string sectionId = string.Empty;
        private int splitIndex;

        public PartnerMultiNews()
        {
            InitializeComponent();
        }

        protected override void InitializeDataContext()
        {
            base.InitializeDataContext();

            string splitIndex = string.Empty;
            string mkt = null;
            // A missing key sets the field to null, overriding its string.Empty initializer.
            // GetContentViewContentId handles that with IsNullOrWhiteSpace.
            this.NavigationContext.QueryString.TryGetValue("id", out this.id);
            this.NavigationContext.QueryString.TryGetValue("sectionId", out this.sectionId);
            this.NavigationContext.QueryString.TryGetValue("splitIndex", out splitIndex);
            this.NavigationContext.QueryString.TryGetValue("mkt", out mkt);
            // splitIndex must be present and numeric. For example, "2" gives 2, while a missing or
            // non-numeric value makes int.Parse throw and stops the page from initializing.
            this.splitIndex = int.Parse(splitIndex);

            this.DataContext = ApplicationService.Container.ResolveNamed<IPageViewModel, string, string, int, string>("PartnerMultiNews", this.id, this.sectionId, this.splitIndex, mkt);

            this.initializeAppbar();
        }

        private async void initializeAppbar()
        {
            this.appBar.DataContext = this;
        }

        /// <summary>
        /// Climbs the visual tree from the sender to the first PivotHeadersControl and invalidates
        /// its measure so the headers lay out again. The loop stops at that control, or where the
        /// parent is null or not a FrameworkElement.
        /// </summary>
        private void OnHeaderSizeChanged(object sender, EventArgs e)
        {
            var element = sender as FrameworkElement;
            while (element != null)
            {
                if (element is PivotHeadersControl)
                {
                    element.InvalidateMeasure();
                    return;
                }

                element = VisualTreeHelper.GetParent(element) as FrameworkElement;
            }
        }

        public override string GetImpressionContext()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}", "/Featured Partner Multi");
        }

        public override string GetImpressionType()
        {
            return "PartnerMultiNewsPage";
        }

        /// <summary>
        /// Uses id as the content id, or "NONE" when it is missing or blank.
        /// </summary>
        public override string GetContentViewContentId()
        {
            if (!String.IsNullOrWhiteSpace(this.id))
            {
                return this.id;
            }

            return "NONE";
        }

        public override string GetContentViewType()
        {
            return "partner multi news";
        }

        private void AppBar_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The bar is minimized when it has no buttons, before the base handler runs.
            if (this.appBar.ApplicationBar.Buttons.Count == 0)
            {
                this.appBar.ApplicationBar.Mode = ApplicationBarMode.Minimized;
            }

            base.AppBar_OnLoaded(sender, e);
        }
    }
}
