/*
 * Lets the user search and browse news sources in add or non-add mode, by market region.
 * InitializeDataContext resolves the "SourcesSearch" panel page for the overridden sources market
 * and takes its GroupedSourceListPanels panel as the single view model. The page, the app bar and
 * every handler share that view model. A parsable "mode" query value is required, or
 * initialization throws. Search text and region choices are forwarded to the view model. Selected
 * sources are saved on every navigation away, and in some cases the search page is dropped from
 * the back stack.
 */
using System;
using System.Globalization;
using ValmeTec.Phone.Common;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Settings;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.ViewModels;
using ValmeTec.Phone.Controls.Utils;
using ValmeTec.Phone.Pages.Views;
using Microsoft.Phone.Shell;
using System.Windows;

namespace ValmeTec.Phone.NewsApp.Pages
{
    public partial class SourcesSearch : CommonBasePage
    {
        private ISettingsManager settings;
        private string market;

        /// <summary>
        /// The panel of the resolved page. The handlers below dereference it without null checks,
        /// so the resolved view model must be a PanelPage whose Panel is a GroupedSourceListPanels.
        /// </summary>
        GroupedSourceListPanels SourceListViewModel;

        public SourcesSearch()
        {
            this.InitializeComponent();
        }

        protected override void InitializeDataContext()
        {
            base.InitializeDataContext();
            this.settings = ApplicationService.Container.Resolve<ISettingsManager>();
            // This is the starting market; a region selection replaces it later.
            this.market = GlobalizationUtils.GetSourcesFeedMarketOverride();
            PanelPage panelPage = ApplicationService.Container.ResolveNamed<IPageViewModel, string, string>("SourcesSearch", "Sources", this.market) as PanelPage;
            this.DataContext = panelPage;
            SourceListViewModel = panelPage.Panel as GroupedSourceListPanels;

            this.refreshMenuItemOptout = true;

            this.appBar.DataContext = SourceListViewModel;

            string uriStringMode = null;
            this.NavigationContext.QueryString.TryGetValue("mode", out uriStringMode);

            SearchMode mode;
            // The mode must parse exactly. For example, "add" sets IsAddMode to true, any other
            // SearchMode value sets it to false, and "Add" fails to parse.
            if (Enum.TryParse(uriStringMode, out mode))
            {
                SourceListViewModel.IsAddMode = mode == SearchMode.add;
            }
            else
            {
                // A missing mode fails to parse as well, so the page cannot initialize without it.
                throw new ArgumentException("Pass in the right search mode");
            }
        }

        public override string GetImpressionContext()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}", "/Search");
        }

        public override string GetImpressionType()
        {
            return "Search";
        }

        public override string GetContentViewContentId()
        {
            return string.Empty;
        }

        public override string GetContentViewType()
        {
            return "search";
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            // This runs on every navigation away, back navigations included, and only after the
            // base handler.
            SourceListViewModel.SaveSelectedSources();

            // If user navigates to an RSS exception URL (media/blog channels), the url for the SourcesSearch page shows up as the next back stack url.
            // We don't want to go back to the SourcesSearch page when the user hits back. We want to go back to the previous page (such as News).
            if (e.IsNavigationInitiator && e.NavigationMode == System.Windows.Navigation.NavigationMode.New && SourceListViewModel.RegionListMode != "Full")
            {
                INavigationService navigationService = ApplicationService.Container.Resolve<INavigationService>();
                navigationService.RemoveBackEntry();
            }
        }

        private void AppBar_OnLoaded(object sender, RoutedEventArgs e)
        {
            base.AppBar_OnLoaded(sender, e);
        }

        private void SearchBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Each text change sends the box's whole current text to the PopulateSearchBox
            // command.
            SourceListViewModel.PopulateSearchBox.Execute((sender as System.Windows.Controls.TextBox).Text);
        }

        private void RegionList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            RegionSourceInfoModel regionSelected = RegionList.SelectedItem as RegionSourceInfoModel;
            
            // A null selection, a blank region id, or the current market (compared ignoring case,
            // so "en-US" matches "en-us") leaves everything unchanged.
            if (regionSelected != null && !string.IsNullOrWhiteSpace(regionSelected.RegionId) && !regionSelected.RegionId.Equals(this.market, StringComparison.OrdinalIgnoreCase))
            {
                this.market = regionSelected.RegionId;
                SourceListViewModel.UpdateRegion(this.market);

                // search text has to be updated after region change in order to reset the results
                SourceListViewModel.SearchBoxText = " ";
                SourceListViewModel.SearchBoxText = string.Empty;
            }
        }
    }
}
