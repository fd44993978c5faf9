/*
 * Enumerates the UI scenarios a query can represent, grouped loosely by area: configuration,
 * search, schedules, standings, news, player and team pages, entity and scoreboard pages, match
 * box scores, tournaments, sport listings and onboarding. MyTeams is fixed at 0 and every later
 * member counts up by one in declaration order. Adding a member anywhere but just before None
 * therefore shifts the value of every member after it.
 */
namespace ValmeTec.Sports.Services.TypeDefs.Request
{
    public enum UiScenarioEnum
    {
        MyTeams = 0,
        ListCluster,
        MixedListCluster,

        AppConfig,
        LeagueConfig,

        AppSearch,

        CMSQuery,

        TodaySchedule,

        LeagueBasicInfo,
        LeagueEntitiesGrammarFlavors,
        LeagueLeadingPlayers,
        LeagueLeadingTeamStats,
        LeagueSchedule,
        LeagueStandings,
        DivisionStandings,
        LeagueStandingsCluster,
        LeagueRankings,

        NewsQuery,
        LeagueNews,
        TodayNewsQuery,
        TeamNews,

        PlayerBio,
        PlayerCannedImages,
        PlayerGameLogs,
        PlayerStatComparison,
        PlayerStats,

        TeamLeaders,
        /// <summary>
        /// The V2 members here and below are distinct values from their originals and are not
        /// always declared next to them.
        /// </summary>
        TeamLeadersV2,
        TeamRoster,
        TeamSchedule,
        TeamSeasonSummary,
        TeamScheduleSeasonSummary,
        TeamStats,

        LeagueSlideShow,

        LeagueTeamsECV,

        LeagueLeadingPlayersV2,

        LeagueScheduleTable,

        LeaderBoard,
        LeaguePlayersECV,

        DriverStandingsTable,
        TeamStandingsTable,
        TableRoster,

        CountryCheckQuery,

        RaceResultTable,

        RSSFeedQuery,

        GetGameCodes,

        LeaderBoardTourInfo,

        TeamBasicInfo,
        PlayerBasicInfo,

        ECVLeagueSchedule,

        // Entities / Scoreboards
        EntityPageData, 
        ScoreboardPageData,

        TeamConferenceStandings,

        ECVLeagueScheduleBasicInfo,

        GroupStandings,        

        //Match boxscore
        MatchBoxScore,

        CricketMatchBoxScore,

        LeagueCalendar,  

        TournamentData,

        TournamentSchedule,

        /// <summary>
        /// LeadingPlayers is a separate member from LeagueLeadingPlayers and
        /// LeagueLeadingPlayersV2.
        /// </summary>
        LeadingPlayers,

        MatchTeamStats,

        MatchOverview,

        LiveScores,

        LeagueDetailedResults,

        LeagueGlossary,

        AllSports,

        TopLeagues,

        AllSportsOfflineFre,

        /// <summary>
        /// Matches a DataSource member by name only; the two enums have different values.
        /// </summary>
        GettingStarted,

        NextSteps,

        CategoryNews,

        /// <summary>
        /// None is the last member, so new members placed after it would break that ordering.
        /// </summary>
        None

    }
}
