/*
 * Builds and holds the app's dependency-injection containers. The static constructor creates a
 * platform container once and fills it with services, view models, panels, page view models and
 * content providers; each registration is a factory that runs only when it is resolved.
 * GetApplicationContainer lazily creates a child container for app-specific registrations. Many
 * platform factories reach into that child container at resolve time, so the app must register
 * names such as "AppTitle" or the forwarded providers there before those types are first resolved.
 * The Container property returns the child once it exists, otherwise the platform container.
 */
using ValmeTec.Phone.Common.Mock;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Providers;
using ValmeTec.Phone.Common.Providers.BdiProviders;
using ValmeTec.Phone.Common.Providers.BedrockProviders;
using ValmeTec.Phone.Common.Providers.RSSProviders;
using ValmeTec.Phone.Common.Settings;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.ViewModels;
using Microsoft.Phone.Controls;
using Microsoft.Practices.Mobile.ContainerModel;
using Container = Microsoft.Practices.Mobile.ContainerModel.Container;
using Platform.Feedback;
using Platform.Instrumentation;
using Platform.Logging;
using System;
using System.ComponentModel;
using System.Windows;
using ValmeTec.Phone.Common.Resources;

namespace ValmeTec.Phone.Common
{
    
    /// <summary>
    /// Easy access to all application services.
    /// </summary>
    public static class ApplicationService
    {
        #region Backing Variables

        /// <summary>
        /// [Internal] Storage for platform service dependencies, defined only once
        /// (the /first/ time the app is executed).
        /// </summary>
        private static Container platform;
        /// <summary>
        /// [Internal] Storage for application dependencies, defined everytime the
        /// app is (re)started and discarded when the app is closed.
        /// </summary>
        private static Container application;

        #endregion

        /// <summary>
        /// Container services for the current application instance only.
        /// </summary>
        public static Container Container
        {
            // Return either application services or else platform services.
            get { return application ?? platform; }
        }

        /// <summary>
        /// Application Instrumentation Service.
        /// Static for now for convenience and legacy reasons.
        /// </summary>
        public static IInstrumentationService InstrumentationService { get; set; }

        /// <summary>
        /// ApplicationService constructor.  Creates platform dependencies.
        /// </summary>
        static ApplicationService()
        {
            // Create top-level container holding only platform dependencies.  These persist
            // between instances of the app ("hot start") and are thrown away when the app
            // is completely closed ("cold start").  Platform dependencies will be defined
            // only one time during the lifetime of the app (on /first/ startup).
            platform = new Container()
            {
                DefaultOwner = Owner.External,
                DefaultReuse = ReuseScope.None,
            };

            // Add all platform dependencies to the container.
            RegisterPlatformDependencies(platform);
        }

        /// <summary>
        /// Determines whether the application is running in design mode.
        /// </summary>
        private static bool IsDesignTime()
        {
            // RootVisual can still be null when the static constructor runs. In that case this
            // returns false and the non-design (network-backed) providers are registered.
            return Application.Current.RootVisual != null && DesignerProperties.GetIsInDesignMode(Application.Current.RootVisual);
        }

        /// <summary>
        /// Map instances of required services to their dependency interfaces.
        /// </summary>
        private static void RegisterPlatformDependencies(Container container)
        {
            // Hierarchy reuse keeps one instance for this container and its child containers, so
            // the application container sees the same navigation service as the platform
            // container.
            container.Register<INavigationService>(c => new NavigationService())
                .ReusedWithin(ReuseScope.Hierarchy);

            container.Register<IMessagingService>(c => new NoOpMessagingService())
                .ReusedWithin(ReuseScope.Hierarchy);

            container.Register<ILauncherService>(c => new ProcessedLauncherService())
                .ReusedWithin(ReuseScope.Hierarchy);

            // The settings manager below depends on this entry, so both are shared single
            // instances in the hierarchy.
            container.Register<AppPermissionSettings>(c => new AppPermissionSettings())
                .ReusedWithin(ReuseScope.Hierarchy);

            // This resolves from the captured platform container rather than from c. The
            // permission settings therefore always come from the platform registration, even when
            // the manager is resolved through the child.
            container.Register<ISettingsManager>(c => new CommonSettingsManager(container.Resolve<AppPermissionSettings>()))
                .ReusedWithin(ReuseScope.Hierarchy);

            container.Register<AppGlobals>(c => new AppGlobals())
                .ReusedWithin(ReuseScope.Hierarchy);

            // The frame is a resolve argument, so the first resolve with a given frame creates the
            // service that is then reused.
            container.Register<IInstrumentationService, PhoneApplicationFrame>((c, p) => new InstrumentationService(p))
                .ReusedWithin(ReuseScope.Hierarchy);

            container.Register<IFeedbackService>(c => new EmailFeedbackService())
                .ReusedWithin(ReuseScope.Hierarchy);

            // "AppTitle" is looked up in the application container only when the progress service
            // is first resolved. Calling GetApplicationContainer here also creates that container
            // if it does not exist yet, so the app must register the title there first.
            container.Register<IProgressService>(c => new ProgressService(ApplicationService.GetApplicationContainer().ResolveNamed<string>("AppTitle")))
                .ReusedWithin(ReuseScope.Hierarchy);

            // These have no ReusedWithin call, so the default scope of None applies. Each resolve
            // creates a new logger for the given type or name.
            container.Register<ILoggingService, Type>((c, type) => new LoggingService(type));
            container.Register<ILoggingService, string>((c, name) => new LoggingService(name));

            // View models take their model as a resolve argument and get a new instance per
            // resolve. Services are pulled from c at creation time.
            container.Register<SourceViewModel, SourceModel>((c, model) => new SourceViewModel(model));
            container.Register<EntityViewModel, EntityModel>((c, model) => new EntityViewModel(model, c.Resolve<INavigationService>(), c.Resolve<ILauncherService>()));
            container.Register<SectionViewModel, SectionModel>((c, model) => new SectionViewModel(model, c.Resolve<INavigationService>()));

            // The two HeroPanel entries differ only in argument type. A bare model is wrapped in a
            // StaticModelProvider so both paths reach the same constructor.
            container.Register<HeroPanel, HeroModel>((c, model) => new HeroPanel(new StaticModelProvider<HeroModel>(model), c.Resolve<INavigationService>(), c.Resolve<IArticleProvider>()));
            container.Register<HeroPanel, IModelProvider<HeroModel>>((c, provider) => new HeroPanel(provider, c.Resolve<INavigationService>(), c.Resolve<IArticleProvider>()));
            container.Register<ArticlePanel, IArticleProvider, string>((c, provider, contentId) => new ArticlePanel(provider, contentId));
            container.Register<SourceListPanel, IItemsProvider<SourceModel>, string>((c, provider, title) => new SourceListPanel(provider, c.Resolve<ISettingsManager>(), title));
            container.Register<EntityListPanel, IItemsProvider<EntityModel>, string>((c, provider, title) => new EntityListPanel(provider, title));
            container.Register<EntityListPanel, IItemsProvider<EntityModel>, string, string>((c, provider, title, id) => new EntityListPanel(provider, c.Resolve<INavigationService>(), title, id));
            container.Register<EntityListPanel, IItemsProvider<EntityModel>, string, string, bool>((c, provider, title, id, prefetch) => new EntityListPanel(provider, c.Resolve<INavigationService>(), title, id, prefetch));
            // The isContextMenuEnabled value is passed by name because the constructor's parameter
            // order differs from this factory's argument order.
            container.Register<GroupedEntityListPanels, IItemsProvider<EntityListPanel>, string, bool, string, bool>((c, provider, title, isAdEnabled, adContext, isContextMenuEnabled) => new GroupedEntityListPanels(provider, title, isAdEnabled, adContext, isContextMenuEnabled: isContextMenuEnabled));
            container.Register<SectionsListPanel, IItemsProvider<SectionModel>, string>((c, provider, title) => new SectionsListPanel(provider, title));
            // The per-region source list comes from the application container, while the group
            // provider is supplied by the caller.
            container.Register<GroupedSourceListPanels, GroupedSourcesListProvider, string>((c, groupProvider, title) => new GroupedSourceListPanels(groupProvider, GetApplicationContainer().Resolve<IItemsProvider<RegionSourceInfoModel>>(), title));
            // Registrations sharing the name "Article" are told apart by their argument count and
            // types. Resolving with (id, mkt) selects this one; adding categoryId selects the next
            // one.
            container.Register<IPageViewModel, string, string>("Article", (c, id, mkt) => new ArticleReaderPage(new ArticlePanelsProvider(id, mkt), id));
            // The category variant first resolves an article list for (categoryId, mkt). That list
            // feeds ArticlePanelsProvider, so the reader can page through the category starting at
            // id.
            container.Register<IPageViewModel, string, string, string>("Article", (c, id, categoryId, mkt) => new ArticleReaderPage(new ArticlePanelsProvider(c.Resolve<IArticleListProvider, string, string>(categoryId, mkt), categoryId, id, mkt), id));
            // Themed pages build the partner theme from the partner provider registered for
            // (sourceId, mkt) near the end of this method.
            container.Register<IPageViewModel, string, string, string>("ThemedArticle", (c, id, sourceId, mkt) => new PartnerArticleReaderPage(new ArticlePanelsProvider(id, mkt), id, new FeaturedPartnerThemeProvider(c.Resolve<IPartnerProvider, string, string>(sourceId, mkt))));
            // With a sourceId this resolves the three-string IArticleListProvider, which maps to
            // PartnerArticleListProvider. Note the argument order there is (sourceId, categoryId,
            // mkt).
            container.Register<IPageViewModel, string, string, string, string>("ThemedArticle", (c, id, categoryId, sourceId, mkt) => new PartnerArticleReaderPage(new ArticlePanelsProvider(c.Resolve<IArticleListProvider, string, string, string>(sourceId, categoryId, mkt), categoryId, id, mkt, true), id, new FeaturedPartnerThemeProvider(c.Resolve<IPartnerProvider, string, string>(sourceId, mkt))));
            container.Register<IPageViewModel, string, string, string>("Slideshow", (c, id, sourceId, mkt) => new PanelPage(new SlideshowPanel(c.Resolve<ISlideshowProvider, string>(mkt), id, sourceId, mkt, c.Resolve<INavigationService>())));
            // The article slideshow variants use the named "ArticleSlideShow" provider instead of
            // the default slideshow provider. The int overload passes a start index into the
            // panel.
            container.Register<IPageViewModel, string, string, string>("ArticleSlideshow", (c, id, sourceId, mkt) => new PanelPage(new SlideshowPanel(c.ResolveNamed<ISlideshowProvider, string>("ArticleSlideShow", mkt), id, sourceId, mkt, c.Resolve<INavigationService>())));
            container.Register<IPageViewModel, string, string, string, int>("ArticleSlideshow", (c, id, sourceId, mkt, startIdx) => new PanelPage(new SlideshowPanel(c.ResolveNamed<ISlideshowProvider, string>("ArticleSlideShow", mkt), id, sourceId, mkt, c.Resolve<INavigationService>(), startIdx)));
            container.Register<IPageViewModel, string, string, string>("Slideshow", (c, id, sourceId, mkt) => new PartnerPanelPage(new SlideshowPanel(c.Resolve<ISlideshowProvider, string>(mkt), id, sourceId, mkt, c.Resolve<INavigationService>()), new FeaturedPartnerThemeProvider(c.Resolve<IPartnerProvider, string, string>(sourceId, mkt))));
            // The settings panels provider is taken from the application container, so the app
            // must register ISettingsPanelsProvider there.
            container.Register<IPageViewModel>("Settings", c => new PanelCompositePage(GetApplicationContainer().Resolve<ISettingsPanelsProvider>(), CommonResources.TitleSettings));
            // The enum name is the registration name of the items provider. For example, a
            // NewsType value named BDITopic resolves the "BDITopic" (id, mkt) entry and yields a
            // BingNewsProvider on the search feed.
            container.Register<IPageViewModel, string, string, NewsType, string>("News", (c, title, id, type, mkt) => new PanelPage(EntityListPanelFactory.CreateEntityListPanel(container, container.ResolveNamed<IItemsProvider<EntityModel>, string, string>(type.ToString(), id, mkt), title), title));
            // With only a market, the enum name selects one of the single-string
            // ICompositePageMetadataProvider entries, "Bedrock" or "BDITopic".
            container.Register<IPageViewModel, string, NewsType, string>("MultiNews", (c, title, type, mkt) => new MultiNewsPage(container.ResolveNamed<ICompositePageMetadataProvider, string>(type.ToString(), mkt), title));
            // The three-string form (title, id, rssNames) matches the "RSSSource" metadata
            // registration.
            container.Register<IPageViewModel, string, NewsType, string, string>("MultiNews", (c, title, type, id, rssNames) => new MultiNewsPage(container.ResolveNamed<ICompositePageMetadataProvider, string, string, string>(type.ToString(), title, id, rssNames), title));
            container.Register<IPageViewModel, string, string>("Partner", (c, sourceId, mkt) => new PartnerPanoPage(new PartnerPageMetadataProvider(c.Resolve<IPartnerProvider, string, string>(sourceId, mkt), mkt)));
            // The split index and the false flag go to PartnerPageMetadataProvider, and sectionId
            // is handed to the page.
            container.Register<IPageViewModel, string, string, int, string>("PartnerMultiNews", (c, sourceId, sectionId, splitIndex, mkt) => new PartnerPanoPage(new PartnerPageMetadataProvider(c.Resolve<IPartnerProvider, string, string>(sourceId, mkt), false, splitIndex, mkt), sectionId));
            // The market-specific GroupedSourcesListProvider comes from the factory registered
            // just below.
            container.Register<IPageViewModel, string, string>("SourcesSearch", (c, title, market) => new PanelPage(GroupedSourceListPanelFactory.CreateGroupedSourceListPanel(container, c.Resolve<GroupedSourcesListProvider, string>(market), title)));
            // This uses the Container property, so the two named cluster providers come from the
            // application container once it exists, and from the platform otherwise.
            container.Register<IPageViewModel, string>("NewsClusterEdit", (c, mkt) => new PanelPage(new NewsClusterEditPanel(Container.ResolveNamed<IItemsProvider<EntityListPanel>, string>("NewsClusterAllEntities", mkt), Container.ResolveNamed<IItemsProvider<EntityListPanel>, string>("NewsCluster", mkt))));
            // The market's source list is resolved from the application container, so
            // IItemsProvider<SourceModel> with a string argument must be registered there.
            container.Register<GroupedSourcesListProvider, string>((c, market) => new GroupedSourcesListProvider(GetApplicationContainer().Resolve<IItemsProvider<SourceModel>, string>(market)));

            // Video providers are created per resolve for the given id in both modes.
            container.Register<IVideoProvider, string>((c, id) => new VideoProvider(id));

            // The choice is made once, when the static constructor runs. Entries in only one
            // branch, such as the named providers, exist only in that mode.
            if (IsDesignTime())
            {
                // Design mode gets sample and mock providers that need no network access. Several
                // argument-taking forms registered in the else branch are absent here.
                container.Register<IArticleProvider>(c => new SampleArticleProvider());
                container.Register<IArticleListProvider, string>((c, categoryId) => new MockArticleListProvider());
                container.Register<ISlideshowProvider>(c => new SampleSlideshowProvider());
                container.Register<IPartnerThemeProvider, PartnerThemeInfo>((c, themeInfo) => new MockPartnerThemeProvider());
                // The mock produces a fixed count of 10 entity items for designer previews.
                container.Register<IItemsProvider<EntityModel>>(c => new MockItemsProvider<EntityModel>(10));
                container.Register<IPermissionsProvider>(c => new MockPermissionsProvider());
                container.Register<IAboutProvider>(c => new MockAboutProvider());
                container.Register<IAdProvider>(c => new MockAdProvider());
            }
            else
            {
                // The overloads let callers supply any prefix of (mkt, disableActions, source),
                // and each one maps to the matching ArticleProvider constructor.
                container.Register<IArticleProvider>(c => new ArticleProvider());
                container.Register<IArticleProvider, string>((c, mkt) => new ArticleProvider(mkt));
                container.Register<IArticleProvider, string, bool>((c, mkt, disableActions) => new ArticleProvider(mkt, disableActions));
                container.Register<IArticleProvider, string, bool, string>((c, mkt, disableActions, source) => new ArticleProvider(mkt, disableActions, source));
                // Forms without a NetworkInfo use the "MarketCMSTodayFeed3" endpoint. Forms that
                // take a NetworkInfo let the caller choose the endpoint.
                container.Register<IArticleListProvider, string>((c, categoryId) => new ArticleListProvider(new NetworkInfo("MarketCMSTodayFeed3"), categoryId));
                container.Register<IArticleListProvider, string, string>((c, categoryId, mkt) => new ArticleListProvider(new NetworkInfo("MarketCMSTodayFeed3"), categoryId, mkt));
                container.Register<IArticleListProvider, NetworkInfo, string>((c, info, categoryId) => new ArticleListProvider(info, categoryId));
                container.Register<IArticleListProvider, NetworkInfo, string, string>((c, info, categoryId, mkt) => new ArticleListProvider(info, categoryId, mkt));
                container.Register<ISlideshowProvider>(c => new SlideshowProvider());
                container.Register<ISlideshowProvider, string>((c, mkt) => new SlideshowProvider(mkt));
                // This name keeps article slideshows apart from the unnamed default
                // ISlideshowProvider entries.
                container.Register<ISlideshowProvider>("ArticleSlideShow", c => new ArticleSlideshowProvider());
                container.Register<ISlideshowProvider, string>("ArticleSlideShow", (c, mkt) => new ArticleSlideshowProvider(mkt));
                // These "Bedrock" entries only forward to the application container under the same
                // name and arguments. The concrete provider is therefore whatever the app
                // registers there.
                container.Register<IItemsProvider<EntityModel>, string>("Bedrock", (c, id) => ApplicationService.GetApplicationContainer().ResolveNamed<IItemsProvider<EntityModel>, string>("Bedrock", id));
                container.Register<IItemsProvider<EntityModel>, string, string>("Bedrock", (c, id, mkt) => ApplicationService.GetApplicationContainer().ResolveNamed<IItemsProvider<EntityModel>, string, string>("Bedrock", id, mkt));
                container.Register<IPartnerThemeProvider, PartnerThemeInfo>((c, themeInfo) => new PartnerThemeProvider(themeInfo));

                // "BDITopic" queries the search endpoint, while "BDISource" queries the category
                // browse endpoint. Both wrap the result in a BingNewsProvider.
                container.Register<IItemsProvider<EntityModel>, string>("BDITopic", (c, id) => new BingNewsProvider(new NetworkInfo("NewsSearch_2.0"), id));
                container.Register<IItemsProvider<EntityModel>, string, string>("BDITopic", (c, id, mkt) => new BingNewsProvider(new NetworkInfo("NewsSearch_2.0"), id, mkt));
                container.Register<IItemsProvider<EntityModel>, string>("BDISource", (c, id) => new BingNewsProvider(new NetworkInfo("NewsBrowseForCategory_2.0"), id));
                container.Register<IItemsProvider<EntityModel>, string, string>("BDISource", (c, id, mkt) => new BingNewsProvider(new NetworkInfo("NewsBrowseForCategory_2.0"), id, mkt));

                // RSS items take only an id. The page metadata for RSS takes title, id and the RSS
                // names string.
                container.Register<IItemsProvider<EntityModel>, string>("RSSSource", (c, id) => new RSSNewsProvider(new NetworkInfo("RSSFeed"), id));
                container.Register<ICompositePageMetadataProvider, string, string, string>("RSSSource", (c, title, id, rssNames) => new RSSPageMetadataProvider(title, id, rssNames));
                // These metadata entries forward to the application container. "Bedrock" maps to
                // its "MultiNews" registration, and "BDITopic" maps to the same name there.
                container.Register<ICompositePageMetadataProvider, string>("Bedrock", (c, mkt) => GetApplicationContainer().ResolveNamed<ICompositePageMetadataProvider, string>("MultiNews", mkt));
                container.Register<ICompositePageMetadataProvider, string>("BDITopic", (c, mkt) => GetApplicationContainer().ResolveNamed<ICompositePageMetadataProvider>("BDITopic"));
                container.Register<ICompositePageMetadataProvider>("Bedrock", c => GetApplicationContainer().ResolveNamed<ICompositePageMetadataProvider>("MultiNews"));
                container.Register<ICompositePageMetadataProvider>("BDITopic", c => GetApplicationContainer().ResolveNamed<ICompositePageMetadataProvider>("BDITopic"));

                // The news cluster panel providers are also supplied by the application container,
                // keyed by market.
                container.Register<IItemsProvider<EntityListPanel>, string>("NewsCluster", (c, mkt) => GetApplicationContainer().ResolveNamed<IItemsProvider<EntityListPanel>, string>("NewsCluster", mkt));
                container.Register<IItemsProvider<EntityListPanel>, string>("NewsClusterAllEntities", (c, mkt) => GetApplicationContainer().ResolveNamed<IItemsProvider<EntityListPanel>, string>("NewsClusterAllEntities", mkt));

                // Permissions and About content are forwarded unnamed to the application
                // container, so the app supplies the real implementations.
                container.Register<IPermissionsProvider>(_ => GetApplicationContainer().Resolve<IPermissionsProvider>());
                container.Register<IAboutProvider>(_ => GetApplicationContainer().Resolve<IAboutProvider>());

                // The partner article list wraps the partner provider for (sourceId, mkt) and
                // filters by categoryId.
                container.Register<IArticleListProvider, string, string, string>((c, sourceId, categoryId, mkt) => new PartnerArticleListProvider(c.Resolve<IPartnerProvider, string, string>(sourceId, mkt), categoryId, mkt));
                // Each partner provider is built from the market's "PartnerList" source list,
                // registered on the next line, and selects the entry for sourceId.
                container.Register<IPartnerProvider, string, string>((c, sourceId, mkt) => new PartnerProvider(c.ResolveNamed<IItemsProvider<SourceModel>, string>("PartnerList", mkt), sourceId));
                // The partner list is fetched from the "FeaturesConfigurationDataSource" endpoint
                // for the given market.
                container.Register<IItemsProvider<SourceModel>, string>("PartnerList", (c, mkt) => new PartnerListProvider(new NetworkInfo("FeaturesConfigurationDataSource"), mkt));
            }
        }

        /// <summary>
        /// Create and/or retrieve service dependencies.
        /// </summary>
        public static Container GetApplicationContainer()
        {
            // Create a new container defining only application dependencies configured
            // to inherit defined platform dependencies from the parent container.
            return application ?? (application = CreateApplicationContainer());
        }

        /// <summary>
        /// Create a container defining application dependencies configured
        /// to inherit defined platform dependencies from the parent container.
        /// </summary>
        private static Container CreateApplicationContainer()
        {
            // The child first looks up its own registrations and then falls back to the platform
            // registrations. Hierarchy-reused platform instances are shared with it.
            Container container = platform.CreateChildContainer();

            // These defaults match the platform container's: the container does not dispose what
            // it creates, and unscoped registrations produce a new instance per resolve.
            container.DefaultOwner = Owner.External;
            container.DefaultReuse = ReuseScope.None;

            // The result is stored by GetApplicationContainer, so each later call and the
            // Container property return this same child.
            return container;
        }

    }

}
