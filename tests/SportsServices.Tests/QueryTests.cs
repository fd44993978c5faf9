/*
 * Checks how PageQuery and EndpointQuery turn their arguments into a UiScenario, a league and one
 * backend request. The backend request is read as a dictionary through Values. A PageQuery routes
 * on the page type and the entity type, id and league to a service path. An EndpointQuery takes
 * its path as given, fills the ms-client placeholders from the stored favourites and the app
 * version, and maps its refresh frequency to a data source. Tests that route badly expect IsValid
 * to be false, not an exception.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppEx.Sports.SportsEnums;
using ValmeTec.Sports.Services;
using ValmeTec.Sports.Services.TypeDefs.Request;
using Xunit;
using static PhoneTests.SportsApp;

namespace PhoneTests
{
    /// <summary>PageQuery and EndpointQuery: which pages they accept and the request they build.</summary>
    public class QueryTests
    {
        /// <summary>
        /// Starts the shared app before each test; the startup work itself happens once per
        /// process.
        /// </summary>
        public QueryTests() => Start();

        /// <summary>
        /// Reads the first backend query as a dictionary, so the tests can check its endpoint and
        /// requestParams entries.
        /// </summary>
        static IDictionary<string, string> Values(IUiQuery query) => query.BackendQueryList[0].ToDictionary();

        [Fact]
        public void PageQueriesRouteEntitiesAndTheScoreboard()
        {
            // The page type is given as "Entity" here and "entity" below, and both forms route.
            PageQuery team = new PageQuery("Entity", "null", new Dictionary<string, string> { { "entityId", "12" }, { "entityType", "Team" }, { "leagueType", "NFL_US" } });
            PageQuery scoreboard = new PageQuery("scoreboard", "top", new Dictionary<string, string>());
            PageQuery league = new PageQuery("entity", "null", new Dictionary<string, string> { { "entityType", "league" }, { "leagueType", "NFL_US" } });

            Assert.True(team.IsValid);
            Assert.Equal(UiScenarioEnum.EntityPageData, team.UiScenario);
            Assert.Equal(League.NFL_US, team.LeagueName);
            Assert.Equal("TeamV1.svc/PageData/NFL_US/12/", Values(team)["endpoint"]);
            // Each page value becomes a &key=value pair, for example entityId 12 gives
            // &entityId=12.
            Assert.Equal("&entityId=12&entityType=Team&leagueType=NFL_US", Values(team)["requestParams"]);
            // Team pages read from the near-live endpoint data source.
            Assert.Equal(DataSource.NearLiveEndpointDataSource, team.BackendQueryList[0].DataSourceName);
            // A league entity routes to the league service path with no entity id segment.
            Assert.Equal("LeagueV1.svc/PageData/NFL_US/", Values(league)["endpoint"]);
            Assert.Equal(UiScenarioEnum.ScoreboardPageData, scoreboard.UiScenario);
            Assert.Equal(League.AllSports, scoreboard.LeagueName);
            // The scoreboard puts its second argument, "top", in the path and uses the AllSports
            // league.
            Assert.Equal("AppConfigV1.svc/PageData/top/", Values(scoreboard)["endpoint"]);
        }

        [Fact]
        public void PageQueriesThatCannotBeRoutedAreInvalid()
        {
            // Null page arguments give an invalid query instead of throwing.
            Assert.False(new PageQuery("entity", null, null).IsValid);
            Assert.False(new PageQuery("entity", "null", new Dictionary<string, string> { { "entityType", "League" }, { "leagueType", "XFL_US" } }).IsValid);
            Assert.False(new PageQuery("entity", "null", new Dictionary<string, string> { { "entityType", "Today" }, { "leagueType", "NFL_US" } }).IsValid);
            // Without entity values no backend query is built, so BackendQueryList is null;
            // callers must check IsValid before indexing it.
            Assert.Null(new PageQuery("entity", "null", new Dictionary<string, string>()).BackendQueryList);
        }

        [Fact]
        public void EndpointQueriesFillTheClientPlaceholders()
        {
            ForgetFavourites();
            bool added;
            // Following team 12 gives the favTeams placeholder a value to fill in.
            SportsEntityManager.TryAddToCollection("MyTeams", "NFL_US", "12", out added);
            EndpointQuery query = new EndpointQuery(new Dictionary<string, string>
            {
                { "endpoint", "LeagueV1.svc/Schedule/{ms-client:userLeagues}" },
                { "requestParams", "&v={ms-client:version}&teams=ms-client:favTeams" },
                { "date", "2026-12-1" },
                { "scenario", "12" },
                { "league", "nfl_us" },
                { "refreshFrequency", "Weekly" }
            });

            Assert.True(query.IsValid);
            // {ms-client:userLeagues} becomes the comma-joined league list NBA_US,NFL_US, and a
            // trailing slash is added.
            Assert.Equal("LeagueV1.svc/Schedule/NBA_US,NFL_US/", query.Endpoint);
            // The version placeholder becomes 1 and favTeams becomes the league-id pair NFL_US-12
            // even without braces; the date is appended as &time=.
            Assert.Equal("&v=1&teams=NFL_US-12&time=2026-12-1", query.RequestParams);
            // The scenario string "12" is read as a numeric UiScenarioEnum value, which is
            // LeagueSchedule.
            Assert.Equal(UiScenarioEnum.LeagueSchedule, query.UiScenario);
            // The lower-case league "nfl_us" still parses to League.NFL_US.
            Assert.Equal(League.NFL_US, query.LeagueName);
            // The refresh frequency "Weekly" selects the weekly endpoint data source.
            Assert.Equal(DataSource.WeeklyEndpointDataSource, query.BackendQueryList[0].DataSourceName);
        }

        [Fact]
        public void EndpointQueriesWithoutEndpointOrWithUnknownFrequencyAreInvalid()
        {
            Assert.False(new EndpointQuery(new Dictionary<string, string> { { "league", "NFL_US" } }).IsValid);
            // A refresh frequency that maps to no data source makes the query invalid, even with
            // an endpoint present.
            Assert.False(new EndpointQuery(new Dictionary<string, string> { { "endpoint", "x" }, { "refreshFrequency", "unknown" } }).IsValid);
        }
    }
}
