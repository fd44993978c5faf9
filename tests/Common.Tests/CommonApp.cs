using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Practices.Mobile.ContainerModel;
using Platform.Configuration;
using Platform.Instrumentation;
using ValmeTec.Phone.Common;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Providers;
using ValmeTec.Phone.Common.Providers.BedrockProviders;
using ValmeTec.Phone.Common.Providers.Decorators;
using ValmeTec.Phone.Common.ViewModels;
using Xunit;

namespace PhoneTests
{
    /// <summary>
    /// 009 started as the news app starts it: Platform with a packaged configuration whose data
    /// sources point at the content server (tests/data/common), and the registrations the app makes
    /// in the application container before any view model exists.
    /// </summary>
    public static class CommonApp
    {
        static readonly Lazy<Container> started = new Lazy<Container>(Start);

        /// <summary>The application container, once Platform and 009 are started.</summary>
        public static Container Container => started.Value;

        static Container Start()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            if (Application.Current == null)
                new Application();
            MakeConfiguration.MakeZip(Path.Combine(AppContext.BaseDirectory, "data", "common", "configuration"),
                Path.Combine(AppContext.BaseDirectory, "Configuration", "Configuration.zip"), TestPhone.Url(""));
            Platform.Process.Instance.OnInitialize().AsTask().Wait();

            Container app = ApplicationService.GetApplicationContainer();
            app.Register<string>("AppTitle", c => "News");
            app.Register<IAdService>(c => new AdService(new AdProvider(new NetworkInfo("Ads"))));
            app.Register<IItemsProvider<EntityModel>, string, string>("Bedrock", (c, id, mkt) => new EntityListProvider(new NetworkInfo("MarketCMSTodayFeed3"), id, mkt));
            app.Register<IItemsProvider<RegionSourceInfoModel>>(c => new RegionListProvider(new NetworkInfo("Regions")));
            app.Register<IItemsProvider<SourceModel>, string>((c, mkt) => new MergedSourceListProvider(new NetworkInfo("RSS"),
                c.ResolveNamed<IItemsProvider<SourceModel>, string>("PartnerList", mkt), new SourcesUrlProvider(new NetworkInfo("SourcesUrl"), mkt), mkt));
            app.Register<IItemsProvider<EntityListPanel>, string>("NewsClusterAllEntities", (c, mkt) => new NewsClusterDefinitionsPanelsProvider(
                new EntityListPanelsProvider(new NetworkInfo("MarketCMSTodayFeed3"), mkt), new NewsClusterDefinitionsProvider(new NetworkInfo("NewsClusters"), mkt)));
            app.Register<IItemsProvider<EntityListPanel>, string>("NewsCluster", (c, mkt) => new NewsClusterPersistedOrderProvider(c.ResolveNamed<IItemsProvider<EntityListPanel>, string>("NewsClusterAllEntities", mkt)));
            app.Register<ICompositePageMetadataProvider, string>("MultiNews", (c, mkt) => new EntityPanelsToCompositePageProvider(c.ResolveNamed<IItemsProvider<EntityListPanel>, string>("NewsCluster", mkt)));
            app.Register<ITileManager, string, Uri>("PartnerPano", (c, title, uri) => new TileManager(title, uri, new Uri("/Assets/Tiles/Partner.png", UriKind.Relative)));
            PhoneApplicationFrame frame = new PhoneApplicationFrame();
            ApplicationService.InstrumentationService = app.Resolve<IInstrumentationService, PhoneApplicationFrame>(frame);
            Application.Current.RootVisual = frame;
            return app;
        }

        /// <summary>The page the app's frame shows.</summary>
        public static string CurrentPage => ((PhoneApplicationFrame)Application.Current.RootVisual).Source.OriginalString;

        /// <summary>Waits until the panel has left Loading (its loads run without being awaited).</summary>
        public static PanelState Settled(PanelBase panel)
        {
            WaitFor(() => panel.State != PanelState.Loading);
            return panel.State;
        }

        /// <summary>Waits until the page has left Loading.</summary>
        public static PageState Settled(PageBase page)
        {
            WaitFor(() => page.State != PageState.Loading);
            return page.State;
        }

        /// <summary>A setting as the phone keeps it (null when there is none).</summary>
        public static object Setting(string key) =>
            System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Contains(key) ? System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings[key] : null;

        public static void WaitFor(Func<bool> done)
        {
            for (int waited = 0; !done() && waited < 200; waited++)
                Thread.Sleep(50);
        }
    }
}
