/*
 * Drives the sources search panel through the shared app container and checks its grouping,
 * regions, search filtering, the sourceList setting it saves, and the removal of a Start tile for
 * a source dropped on save. SourcesPanel clears the source choices first unless told to keep them,
 * which lets a test reopen the panel over what it just saved. One test switches the host's network
 * off and turns it back on in a finally block, so later tests run online.
 */
using System;
using System.Linq;
using Microsoft.Phone.Shell;
using ValmeTec.Phone.Common;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Settings;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.ViewModels;
using Xunit;

namespace PhoneTests
{
    /// <summary>Sources search: the market's sources merged with its partners, grouped by category; regions; choosing and saving sources, and unpinning those left out.</summary>
    public class SourcesTests
    {
        static GroupedSourceListPanels SourcesPanel(bool keepSettings = false)
        {
            // keepSettings is true only when the panel is reopened after a save, where the saved
            // source must come back already selected.
            if (!keepSettings)
                CommonApp.Container.Resolve<ISettingsManager>().SetEntityValue(EntityTypes.source, "", null);
            var page = (PanelPage)CommonApp.Container.ResolveNamed<IPageViewModel, string, string>("SourcesSearch", "Sources", "en-us");
            var panel = (GroupedSourceListPanels)page.Panel;
            Assert.Equal(PanelState.Ready, CommonApp.Settled(panel));
            return panel;
        }

        [Fact]
        public void SourcesSearchGroupsTheSourcesFeaturedFirst()
        {
            GroupedSourceListPanels panel = SourcesPanel();

            // The featured group comes first, then the category groups in this order.
            Assert.Equal(new[] { "featured", "World", "Local" }, panel.FilteredSources.Select(group => group.Title));
            // The partner's source takes the partner's identity; a hidden source is left out.
            SourceViewModel featured = panel.FilteredSources[0].Single();
            Assert.Equal(("Coast Daily", "testwire", SourceType.Featured), (featured.DisplayName, featured.Source.Id, featured.Source.Type));
            Assert.Equal(TestPhone.Url("/images/sources/coast.png"), featured.Source.Logo);
            SourceViewModel metro = panel.FilteredSources[2].Single(source => source.DisplayName == "Metro News");
            Assert.Equal(("Metro News", "site:metro.example", SourceType.BDI), (metro.DisplayName, metro.Source.Id, metro.Source.Type));
            Assert.Equal(new[] { "United States", "United Kingdom" }, panel.RegionList.Select(region => region.RegionName));
            Assert.Equal(0, panel.CurrentRegionIndex);
        }

        [Fact]
        public void AChosenSourceHiddenBySearchIsStillSaved()
        {
            GroupedSourceListPanels panel = SourcesPanel();

            // METRO finds Metro News, so the search ignores case.
            panel.UpdateFilteredResults("METRO");
            panel.SelectedSources.Add(panel.FilteredSources[0].Single());
            panel.UpdateFilteredResults("nothing like it");
            Assert.True(panel.IsEmptySearchResultsSet);
            // The last search matched nothing and emptied the filtered groups, yet the chosen
            // source is still saved. Saving therefore draws on SelectedSources rather than on what
            // is shown.
            panel.SaveSelectedSources();

            Assert.Equal("site:metro.example", CommonApp.Setting("sourceList"));
        }

        [Fact]
        public void TypingInTheSearchWhileOfflineLeavesTheOfflinePanel()
        {
            // Host sends the network off command to the phone host. The finally block turns the
            // network on again even when an assertion fails.
            TestPhone.Host(new[] { "network", "off" });
            try
            {
                var panel = (GroupedSourceListPanels)((PanelPage)CommonApp.Container.ResolveNamed<IPageViewModel, string, string>("SourcesSearch", "Sources", "en-us")).Panel;
                Assert.Equal(PanelState.OfflineError, CommonApp.Settled(panel));

                panel.UpdateFilteredResults("metro");
                // State is read at once without waiting, so typing must not move the panel out of
                // OfflineError even briefly.
                Assert.Equal(PanelState.OfflineError, panel.State);
            }
            finally
            {
                TestPhone.Host(new[] { "network", "on" });
            }
        }

        [Fact]
        public void SourceLeftOutOnSavingLosesItsStartTile()
        {
            GroupedSourceListPanels panel = SourcesPanel();
            SourceViewModel radio = panel.FilteredSources[2].Single(source => source.DisplayName == "Harbour Radio");
            // The radio source is checked to be RSS before use, and its QueryString serves as the
            // tile's navigation address.
            Assert.Equal(SourceType.RSS, radio.Type);
            panel.SelectedSources.Add(radio);
            panel.SaveSelectedSources();
            // Pinned as the sources list pins a source.
            new TileManager(radio.DisplayName, new Uri(radio.QueryString, UriKind.RelativeOrAbsolute), new Uri("Assets/Logos/Source_110.png", UriKind.Relative), new Uri("Assets/Logos/Source_202.png", UriKind.Relative)).PinPage();
            Assert.Contains(ShellTile.ActiveTiles, tile => tile.NavigationUri.OriginalString == radio.QueryString);

            // Reopening keeps the saved choice, so SelectedSources holds just the radio source and
            // Single succeeds.
            panel = SourcesPanel(keepSettings: true);
            panel.SelectedSources.Remove(panel.SelectedSources.Single());
            // Removing the only chosen source and saving must leave an empty sourceList and must
            // also unpin its tile.
            panel.SaveSelectedSources();

            Assert.Equal("", CommonApp.Setting("sourceList"));
            Assert.DoesNotContain(ShellTile.ActiveTiles, tile => tile.NavigationUri.OriginalString == radio.QueryString);
        }
    }
}
