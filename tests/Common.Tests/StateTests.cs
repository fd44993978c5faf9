/*
 * Resolves pages and panels from the app's container and waits until they settle on NoResults,
 * Error, OfflineError or Ready. The network is switched off through TestPhone.Host commands and
 * switched back on in a finally block, so a failed assertion does not leave later tests offline.
 * The last test holds back a composite page's metadata with a TaskCompletionSource, so it can
 * resume the page while it is still loading.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ValmeTec.Phone.Common;
using ValmeTec.Phone.Common.Providers;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.ViewModels;
using Xunit;

namespace PhoneTests
{
    /// <summary>Page and panel states: loading, ready, no results, error and offline, and what brings them back.</summary>
    public class StateTests
    {
        static EntityListPanel TopicPanel(string topic, out PanelPage page)
        {
            // Resolves the named "News" page with the topic given for both string arguments, then
            // takes the page's panel as an EntityListPanel.
            page = (PanelPage)CommonApp.Container.ResolveNamed<IPageViewModel, string, string, NewsType, string>("News", topic, topic, NewsType.BDITopic, "en-us");
            return (EntityListPanel)page.Panel;
        }

        /// <summary>The settings page's panels, held back until the test releases them; counts the loads asked for.</summary>
        sealed class HeldSettingsProvider : ICompositePageMetadataProvider
        {
            /// <summary>
            /// Wraps the real settings panels provider, so the panels that come out are the app's
            /// own.
            /// </summary>
            readonly ICompositePageMetadataProvider settings = CommonApp.Container.Resolve<ISettingsPanelsProvider>();
            /// <summary>
            /// RunContinuationsAsynchronously keeps SetResult in Release from running the awaiting
            /// GetMetadataAsync inline on the test's thread.
            /// </summary>
            readonly TaskCompletionSource<bool> released = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            public int Loads { get; private set; }

            public void Release() => released.SetResult(true);

            public async Task<CompositePageMetadata> GetMetadataAsync()
            {
                // Counted before the wait, so a second request made while the first is held shows
                // in Loads at once.
                Loads++;
                await released.Task;
                return await settings.GetMetadataAsync();
            }
        }

        [Fact]
        public void TopicWithoutHeadlinesShowsNoResults()
        {
            // The panel passes Ready on its way from Loading to NoResults.
            var panel = TopicPanel("quiet day", out _);
            CommonApp.WaitFor(() => panel.State == PanelState.NoResults);
            Assert.Equal(PanelState.NoResults, panel.State);
        }

        [Fact]
        public void ListThatFailsShowsAnError()
        {
            Assert.Equal(PanelState.Error, CommonApp.Settled(TopicPanel("no such topic", out _)));
        }

        [Fact]
        public void OfflineListReloadsWhenTheNetworkComesBack()
        {
            CommonApp.Container.Resolve<INavigationService>().Navigate("/ValmeTec.Phone.Pages;component/Views/News.xaml?name=harbour");
            PanelPage page;
            // The network is off before the panel is resolved, so its first load fails as offline.
            TestPhone.Host(new[] { "network", "off" });
            try
            {
                EntityListPanel panel = TopicPanel("harbour", out page);
                Assert.Equal(PanelState.OfflineError, CommonApp.Settled(panel));
                // The navigation service passes the connection on to the page it shows, and the page to its panel.
                CommonApp.Container.Resolve<INavigationService>().SetCurrent(page);
            }
            finally
            {
                // Turning the network back on is what the page is expected to react to with a
                // reload.
                TestPhone.Host(new[] { "network", "on" });
            }

            // Reads whichever panel the page holds now instead of reusing the panel from before
            // the reload.
            var reloaded = (EntityListPanel)page.Panel;
            CommonApp.WaitFor(() => reloaded.State == PanelState.Ready);
            Assert.Equal(PanelState.Ready, reloaded.State);
            Assert.Equal(2, reloaded.Items.Count);
        }

        [Fact]
        public void PageThatFailsOfflineLoadsAgainOnResume()
        {
            MultiNewsPage page;
            TestPhone.Host(new[] { "network", "off" });
            try
            {
                page = (MultiNewsPage)CommonApp.Container.ResolveNamed<IPageViewModel, string, NewsType, string>("MultiNews", null, NewsType.Bedrock, "en-us");
                // With no network the page as a whole settles on OfflineError, not only a panel.
                Assert.Equal(PageState.OfflineError, CommonApp.Settled(page));
            }
            finally
            {
                TestPhone.Host(new[] { "network", "on" });
            }

            ((INavigationTarget)page).OnResume();
            // Resuming with the network back loads the page again, and it ends with panels.
            Assert.Equal(PageState.Ready, CommonApp.Settled(page));
            Assert.NotEmpty(page.Panels);
        }

        [Fact]
        public void CompositePageResumedWhileItLoadsShowsEachPanelOnce()
        {
            var provider = new HeldSettingsProvider();
            var page = new PanelCompositePage(provider, "settings");
            // Still Loading, because the provider holds the metadata until Release.
            Assert.Equal(PageState.Loading, page.State);

            // The app comes back (the host's activate) before the page's panels have come.
            ((INavigationTarget)page).OnResume();
            // The resume during the load asked for no second load: the count is still the
            // constructor's one.
            Assert.Equal(1, provider.Loads);
            provider.Release();

            Assert.Equal(PageState.Ready, CommonApp.Settled(page));
            // The settings panels appear once each and in this order; two loads would have listed
            // them twice.
            Assert.Equal(new[] { typeof(PermissionsSettingsPanel), typeof(AboutSettingsPanel) }, page.Panels.Select(panel => panel.GetType()));
        }
    }
}
