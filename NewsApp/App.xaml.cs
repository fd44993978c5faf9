/*
 * Construction runs in a fixed order: the base constructor, then the App.xaml load, then capture
 * of the UI dispatcher, and last the container registrations. Each registration stores a factory
 * lambda, so a provider is only built when something resolves it.
 */
namespace ValmeTec.Phone.NewsApp
{
    using System;
    using System.Windows;
    using Microsoft.Practices.Mobile.ContainerModel;
    using ValmeTec.Phone.Common;
    using ValmeTec.Phone.Common.Models;
    using ValmeTec.Phone.Common.Providers;
    using ValmeTec.Phone.Common.Providers.BedrockProviders;
    using ValmeTec.Phone.Common.Providers.Decorators;
    using ValmeTec.Phone.Common.Resources;
    using ValmeTec.Phone.Common.Utils;
    using ValmeTec.Phone.Common.ViewModels;

    /// <summary>
    /// The news app. AppBase starts Platform and the Common layer on the phone's lifetime events
    /// (wired in App.xaml); the app adds its resources and the services of the application
    /// container that the pages and the Common layer resolve: its data providers, settings panels
    /// and tiles.
    /// </summary>
    public partial class App : AppBase
    {
        public App()
            : base(CommonResources.ResourceLanguage, FlowDirection.LeftToRight.ToString())
        {
            // A second call returns at once, because InitializeComponent checks its _contentLoaded
            // flag.
            this.InitializeComponent();

            // Platform runs its UI work on the thread that created the app.
            Platform.Process.SetUIDispatcher();

            RegisterApplicationDependencies(ApplicationService.GetApplicationContainer());
        }

        private static void RegisterApplicationDependencies(Container app)
        {
            app.Register<string>("AppTitle", c => "News");
            app.Register<IAdService>(c => new AdService(new AdProvider(new NetworkInfo("Ads"))));
            // The id and market given at resolve time go straight into a new EntityListProvider
            // for the "MarketCMSTodayFeed3" network entry.
            app.Register<IItemsProvider<EntityModel>, string, string>("Bedrock", (c, id, mkt) => new EntityListProvider(new NetworkInfo("MarketCMSTodayFeed3"), id, mkt));
            app.Register<IItemsProvider<RegionSourceInfoModel>>(c => new RegionListProvider(new NetworkInfo("Regions")));
            // "PartnerList" is resolved inside the factory, so it only has to be registered by the
            // time a source list is resolved. That resolve uses the same market string as the
            // merged provider.
            app.Register<IItemsProvider<SourceModel>, string>((c, mkt) => new MergedSourceListProvider(new NetworkInfo("RSS"),
                c.ResolveNamed<IItemsProvider<SourceModel>, string>("PartnerList", mkt), new SourcesUrlProvider(new NetworkInfo("SourcesUrl"), mkt), mkt));
            app.Register<IItemsProvider<EntityListPanel>, string>("NewsClusterAllEntities", (c, mkt) => new NewsClusterDefinitionsPanelsProvider(
                new EntityListPanelsProvider(new NetworkInfo("MarketCMSTodayFeed3"), mkt), new NewsClusterDefinitionsProvider(new NetworkInfo("NewsClusters"), mkt)));
            // Resolving "MultiNews" for a market builds a chain. "NewsClusterAllEntities" is
            // wrapped by "NewsCluster", which applies the persisted order, and "MultiNews" wraps
            // that in an ad list and a composite page; every link gets the same market.
            app.Register<IItemsProvider<EntityListPanel>, string>("NewsCluster", (c, mkt) => new NewsClusterPersistedOrderProvider(c.ResolveNamed<IItemsProvider<EntityListPanel>, string>("NewsClusterAllEntities", mkt)));
            app.Register<ICompositePageMetadataProvider, string>("MultiNews", (c, mkt) => new EntityPanelsToCompositePageProvider(new AdEntityListProvider(c.ResolveNamed<IItemsProvider<EntityListPanel>, string>("NewsCluster", mkt))));
            // Each resolve makes a new TileManager from the title and URI passed in, plus a
            // packaged asset path fixed for the tile kind.
            app.Register<ITileManager, string, Uri>("PartnerPano", (c, title, uri) => new TileManager(title, uri, new Uri("/Assets/Tiles/Partner.png", UriKind.Relative)));
            app.Register<ITileManager, string, Uri, EntityTypes>("News", (c, title, uri, type) => new TileManager(title, uri, new Uri("/Assets/Tiles/News.png", UriKind.Relative)));
            app.Register<ISettingsPanelsProvider>(c => new CommonSettingsPanelsProvider());
            app.Register<IPermissionsProvider>(c => new PermissionsProvider());
            app.Register<IAboutProvider>(c => new AboutProvider("News"));
        }
    }
}
