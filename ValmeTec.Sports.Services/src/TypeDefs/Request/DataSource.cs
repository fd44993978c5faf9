/*
 * Enumerates the backends a request can be routed to: news and slideshow feeds, static, near-live,
 * live and daily sports data, app and league config, Azure league, team, player and match
 * services, CMS and RSS feeds, and endpoint tiers. Only the first member has an explicit value, 0;
 * each later member takes the previous value plus one, so inserting a member anywhere renumbers
 * every member after it.
 */
namespace ValmeTec.Sports.Services.TypeDefs.Request
{
    public enum DataSource
    {
        LeagueSlideShowDataSource= 0,
        NewsBdiSource,
        SportsTodayNewsBdiSource,

        PlayerCannedImagesListDataSource,
        SportsStaticDataSource,
        SportsNearLiveDataSource,
        SportsLiveDataSource,
        
        SportsDataSourceForDailyData,

        SportsAppConfigDataSource,
        SportsLeagueConfigDataSource,

        AzureServiceDataSource,
        AzureAllLeaguesServiceDataSource,
        AzureAllLeaguesServiceLiveDataSource,
        AzureAllLeaguesServiceStaticDataSource,

        AzureLeagueServiceDataSource,
        AzureLeagueServiceDataSourceNoCache,
        AzureLeagueServiceLiveDataSource,
        
        AzureTeamServiceDataSource,
        AzureTeamServiceLiveDataSource,
        
        AzurePlayerServiceDataSource,
        AzurePlayerServiceLiveDataSource,
        
        AzureMatchServiceDataSource,
        AzureMatchServiceLiveDataSource,
        
        AzureConfigServiceDataSource,
        AzureLeagueConfigServiceDataSource,
        AzureAppConfigServiceDataSource,

        AzureSearchGrammarDataSource,

        CountryCheckDataSource,

        CMSFeedDataSource,
        CMSFeedPreviewDataSource,
        HeadlinesService,
        SlideshowClusterService,
        SlideshowClusterPreviewService,

        RSSFeedDataSource,

        /// <summary>
        /// This member is declared apart from the other team sources, so it takes value 34 while
        /// AzureTeamServiceDataSource is 17.
        /// </summary>
        AzureTeamServiceDataSourceNoCache,

        AzureTeamBasicInfoDataSource,
        AzurePlayerBasicInfoDataSource,

        LiveEndpointDataSource,
        NearLiveEndpointDataSource,
        DailyEndpointDataSource,
        WeeklyEndpointDataSource,
        /// <summary>
        /// These two share names with UiScenarioEnum members, but they belong to a different type
        /// and have different numeric values.
        /// </summary>
        GettingStarted,
        NextSteps,

        /// <summary>
        /// As the final member, Unknown has value 43, one past the 43 members before it.
        /// </summary>
        Unknown
    }
}
