/*
 * Drives the news cluster start page, its cluster editor and a partner page through the shared app
 * container, then checks the settings they keep. Each test first calls ForgetChoices for the
 * cluster, deleted-cluster and source entity types, and the two editor tests call it again at the
 * end, so choices made in one test don't change what another compares. Pages are resolved by name
 * with their arguments and polled until they leave Loading before anything is asserted, because
 * their loads are not awaited.
 */
using System;
using System.Linq;
using Microsoft.Phone.Shell;
using ValmeTec.Phone.Common.Settings;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.ViewModels;
using Xunit;

namespace PhoneTests
{
    /// <summary>
    /// The start page's news clusters in the order the market defines, as the user edits it; and
    /// favourites and Start tiles, kept under their settings keys.
    /// </summary>
    public class NewsClusterTests
    {
        /// <summary>
        /// Writes an empty key and a null value for each of the three entity types; the tests that
        /// follow expect to start from the market's defined cluster order and an empty source list.
        /// </summary>
        static void ForgetChoices()
        {
            ISettingsManager settings = CommonApp.Container.Resolve<ISettingsManager>();
            foreach (EntityTypes type in new[] { EntityTypes.newsCluster, EntityTypes.deletedNewsCluster, EntityTypes.source })
                settings.SetEntityValue(type, "", null);
        }

        /// <summary>
        /// Resolves the MultiNews page for the en-us market with the Bedrock news type, and
        /// selected names the cluster to open on. The wait gives up after 200 polls of 50 ms, about
        /// ten seconds, and a page still in Loading then fails the Ready assertion.
        /// </summary>
        static MultiNewsPage StartPage(string selected)
        {
            var page = (MultiNewsPage)CommonApp.Container.ResolveNamed<IPageViewModel, string, NewsType, string>("MultiNews", selected, NewsType.Bedrock, "en-us");
            Assert.Equal(PageState.Ready, CommonApp.Settled(page));
            return page;
        }

        [Fact]
        public void StartPageShowsTheDefinedClustersOfTheMarket()
        {
            ForgetChoices();

            // World comes before Sports in the market's order, so selecting Sports gives a
            // selected index of 1.
            MultiNewsPage page = StartPage("Sports");

            // Hidden clusters and clusters of other kinds are left out; the titles are the definitions'.
            Assert.Equal(new[] { "World", "Sports" }, page.Panels.Cast<EntityListPanel>().Select(panel => panel.Title));
            Assert.Equal(1, page.SelectedPanelIndex);
            var world = (EntityListPanel)page.Panels[0];
            // The panel is realized and then settled, and its items are read only after it has
            // left Loading.
            world.Realize();
            Assert.Equal(PanelState.Ready, CommonApp.Settled(world));
            // Its three headlines and the ad the ads feed has for World.
            Assert.Equal(4, world.Items.Count);
        }

        [Fact]
        public void AClusterRemovedIsKeptAsDeletedAndLeftOffTheStartPage()
        {
            ForgetChoices();
            // The editor panel sits inside a PanelPage resolved for the market. Because the
            // choices were just forgotten, SelectedItems starts as the two defined clusters.
            var edit = (NewsClusterEditPanel)((PanelPage)CommonApp.Container.ResolveNamed<IPageViewModel, string>("NewsClusterEdit", "en-us")).Panel;
            Assert.Equal(PanelState.Ready, CommonApp.Settled(edit));
            Assert.Equal(new[] { "World", "Sports" }, edit.SelectedItems.Select(group => group.Title));

            EntityGroup world = edit.SelectedItems[0];
            edit.SelectedItems.Remove(world);
            // Each setting holds one name here, so the kept list equals "Sports" and the deleted
            // list equals "World" exactly.
            edit.PersistItems();
            Assert.Equal("Sports", CommonApp.Setting("newsClusterList"));
            Assert.Equal("World", CommonApp.Setting("deletedNewsClusterList"));
            // A start page resolved after the save reads the kept list and shows only Sports.
            Assert.Equal(new[] { "Sports" }, StartPage(null).Panels.Cast<EntityListPanel>().Select(panel => panel.Title));
            ForgetChoices();
        }

        [Fact]
        public void AClusterEditorRefreshedSavesEachClusterOnce()
        {
            ForgetChoices();
            var edit = (NewsClusterEditPanel)((PanelPage)CommonApp.Container.ResolveNamed<IPageViewModel, string>("NewsClusterEdit", "en-us")).Panel;
            Assert.Equal(PanelState.Ready, CommonApp.Settled(edit));
            // The first list instance is kept so that the wait can tell when the refresh has put a
            // new one in its place.
            var loaded = edit.SelectedItems;
            edit.PanelRefresh();
            // PanelRefresh is not awaited, so the test polls until SelectedItems is no longer the
            // instance that was loaded first.
            CommonApp.WaitFor(() => edit.SelectedItems != loaded);

            edit.SelectedItems.Remove(edit.SelectedItems[0]);
            edit.PersistItems();
            // After the refresh each setting must still name its cluster exactly once, so a
            // cluster written twice would not equal these strings.
            Assert.Equal("Sports", CommonApp.Setting("newsClusterList"));
            Assert.Equal("World", CommonApp.Setting("deletedNewsClusterList"));
            ForgetChoices();
        }

        [Fact]
        public void PartnerFavouriteAndTileAreKeptUnderTheirKeys()
        {
            ForgetChoices();
            var page = (PartnerPanoPage)CommonApp.Container.ResolveNamed<IPageViewModel, string, string>("Partner", "testwire", "en-us");
            // The page is settled without checking its state. The test then waits until AddCommand
            // can run before it uses any command.
            CommonApp.Settled(page);
            CommonApp.WaitFor(() => page.AddCommand.CanExecute(null));
            // The navigation address the pinned tile must carry, built from the partner page, the
            // source id and the market.
            const string tileUri = "/ValmeTec.Phone.Pages;component/Views/PartnerPano.xaml?sourceId=testwire&mkt=en-us";

            page.AddCommand.Execute(null);
            Assert.Equal("$$testwire", CommonApp.Setting("sourceList"));
            Assert.True(page.DeleteCommand.CanExecute(null));
            page.DeleteCommand.Execute(null);
            // Deleting leaves an empty string under the key rather than removing it, because
            // Setting returns null only when the key is absent.
            Assert.Equal("", CommonApp.Setting("sourceList"));

            // Pinning also makes the partner a favourite; the tile opens the partner's page.
            page.PinCommand.Execute(null);
            // Single fails if pinning created no tile with this address or more than one.
            ShellTile tile = ShellTile.ActiveTiles.Single(t => t.NavigationUri.OriginalString == tileUri);
            Assert.Equal("$$testwire", CommonApp.Setting("sourceList"));
            Assert.True(page.UnPinCommand.CanExecute(null));
            // DeleteCommand is run here, not UnPinCommand. It removes the tile as well, and after
            // that PinCommand is offered again.
            page.DeleteCommand.Execute(null);
            Assert.DoesNotContain(ShellTile.ActiveTiles, t => t.NavigationUri.OriginalString == tileUri);
            Assert.True(page.PinCommand.CanExecute(null));
        }
    }
}
