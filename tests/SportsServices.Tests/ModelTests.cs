/*
 * Checks which data model each scenario string turns a league response into, and what those models
 * hold. Each test gets its app setup through SportsApp.Start and sends queries through
 * SportsApp.Request. Endpoint builds an EndpointQuery from a path, a scenario and a league, which
 * defaults to NFL_US. The assertions read IsValid and DataObject from the returned response. Tests
 * that read followed leagues or teams call ForgetFavourites first, so collections stored by
 * another test cannot change the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppEx.Sports.Schemas.Sdi;
using Microsoft.AppEx.Sports.Schemas.TypeDefs;
using ValmeTec.Sports.Services;
using ValmeTec.Sports.Services.Models.Common;
using ValmeTec.Sports.Services.TypeDefs;
using ValmeTec.Sports.Services.TypeDefs.Request;
using Xunit;
using static PhoneTests.SportsApp;
using NewsPageDataModel = ValmeTec.Phone.SportsServices.Models.Common.NewsPageDataModel;

namespace PhoneTests
{
    /// <summary>The data model each UI scenario gets, and what each model takes from its league's response.</summary>
    public class ModelTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so Start runs before every test, but its Lazy
        /// does the packaging and startup only once and throws if the all-sports configuration did
        /// not load.
        /// </summary>
        public ModelTests() => Start();

        [Fact]
        public void EachUiScenarioGetsItsDataModel()
        {
            // The same leaders endpoint gives a ListControlDataModel here and a
            // MixedListControlDataModel on the next line, so only the scenario string picks the
            // model type.
            Assert.IsType<ListControlDataModel>(Request(Endpoint("LeagueV1.svc/Leaders/NFL_US", "ListCluster")).DataObject);
            MixedListControlDataModel leaders = Assert.IsType<MixedListControlDataModel>(Request(Endpoint("LeagueV1.svc/Leaders/NFL_US", "MixedListCluster")).DataObject);
            Assert.IsType<LeagueScheduleDataModel>(Request(Endpoint("LeagueV1.svc/Schedule/NFL_US", "LeagueSchedule")).DataObject);
            Assert.IsType<NewsPageDataModel>(Request(Endpoint("LeagueV1.svc/News/NFL_US", "TeamNews")).DataObject);
            // The scenario "None" leaves the response as the raw SdiResponse, with no model built
            // from it.
            Assert.IsType<SdiResponse>(Request(Endpoint("LeagueV1.svc/News/NFL_US", "None")).DataObject);

            Assert.True(leaders.IsValid);
            // Data is cast to LeadingEntitiesType, and the test server's NFL leaders content holds
            // two entities.
            Assert.Equal(2, ((LeadingEntitiesType)leaders.Data).Entities.Count);
        }

        [Fact]
        public void AResponseOfAnotherLeagueOrKindGivesAnInvalidModel()
        {
            // The third argument asks for NBA_US while the path serves NFL_US data, and that
            // league mismatch alone makes the response invalid.
            Assert.False(Request(Endpoint("LeagueV1.svc/Leaders/NFL_US", "ListCluster", "NBA_US")).IsValid);
            // A leaders response read with the schedule scenario is invalid rather than throwing.
            Assert.False(Request(Endpoint("LeagueV1.svc/Leaders/NFL_US", "LeagueSchedule")).IsValid);
            // A path the server does not serve also comes back as an invalid response, not an
            // exception.
            Assert.False(Request(Endpoint("LeagueV1.svc/Missing/NFL_US", "LeagueSchedule")).IsValid);
        }

        [Fact]
        public void ScheduleKeepsTheShowableGamesAndMarksWhoLeads()
        {
            LeagueScheduleDataModel week = (LeagueScheduleDataModel)Request(Endpoint("LeagueV1.svc/Schedule/NFL_US", "LeagueSchedule")).DataObject;
            LeagueScheduleDataModel cancelled = (LeagueScheduleDataModel)Request(Endpoint("LeagueV1.svc/Schedule/NBA_US", "LeagueSchedule", "NBA_US")).DataObject;

            // WeekSchedule keeps only the games the model can show, here codes a and b, in that
            // order.
            Assert.Equal(new[] { "a", "b" }, week.WeekSchedule.Select(game => game.GameCode));
            Assert.True(week.WeekSchedule[0].HomeTeamLeading);
            // In the second game neither the home flag nor the visiting flag is set.
            Assert.False(week.WeekSchedule[1].HomeTeamLeading || week.WeekSchedule[1].VisitingTeamLeading);
            Assert.Equal("FOX", week.WeekSchedule[0].ChannelInfo);
            // Each game carries the league of its query.
            Assert.Equal("NFL_US", week.WeekSchedule[0].League);
            Assert.Equal(SettingsManagerFastRefresh, week.NextRefreshInterval);
            Assert.True(cancelled.IsValid);
            Assert.True(cancelled.NoGameToday);
        }

        /// <summary>
        /// This is a property, so each read fetches SettingsManager's current fast interval instead
        /// of a value copied when the class loaded.
        /// </summary>
        static int SettingsManagerFastRefresh => ValmeTec.Sports.Services.Storage.SettingsManager.FastRefreshInterval;

        [Fact]
        public void NewsTaggedNewsServesEveryLeague()
        {
            NewsPageDataModel news = (NewsPageDataModel)Request(Endpoint("LeagueV1.svc/News/NFL_US", "LeagueNews")).DataObject;

            var article = Assert.Single(news.newsList);
            Assert.Equal("Big win", article.Headline);
            Assert.Equal("en-gb", article.Region);
            Assert.True(article.IsExternalUrl);
            Assert.Null(article.ImageLowRes);
            // CategoryId is URL-encoded, and after decoding it contains the JSON key and value
            // pair that ties the article to its league.
            Assert.Contains("{\"Key\":\"league\",\"Value\":\"NFL_US\"}", System.Net.WebUtility.UrlDecode(article.CategoryId));
        }

        [Fact]
        public void ScoreboardShowsTheUsersLeaguesInTheirOrder()
        {
            // With no followed leagues stored, the scoreboard's clusters come back as NBA_US then
            // NFL_US.
            ForgetFavourites();

            EntityPageDataModel scoreboard = (EntityPageDataModel)Request(new PageQuery("scoreboard", "top", new Dictionary<string, string>())).DataObject;

            Assert.Equal(new[] { "NBA_US", "NFL_US" }, scoreboard.pageData.Clusters.Select(cluster => cluster.Id));
            Assert.Equal(3, scoreboard.HashCode);
        }

        [Fact]
        public void MyTeamsShowsTheRecordAndRankOfEachFollowedTeam()
        {
            ForgetFavourites();
            bool added;
            // Two teams are followed, but only team 12 gives an entity below, so a followed team
            // without data is left out.
            SportsEntityManager.TryAddToCollection("MyTeams", "NFL_US", "12", out added);
            SportsEntityManager.TryAddToCollection("MyTeams", "NFL_US", "99", out added);
            IList<object> followed;
            // The query takes the collection as it is read back from roaming storage, not the ids
            // passed to TryAddToCollection.
            ValmeTec.Sports.Services.Storage.RoamingDataManager.Instance.TryReadCollection("MyTeams", out followed);

            MyTeamsDataModel myTeams = (MyTeamsDataModel)Request(new MyTeamsQuery(followed)).DataObject;

            MyTeamEntity seahawks = (MyTeamEntity)Assert.Single(myTeams.MyTeamsEntities);
            Assert.Equal("Seattle Seahawks", seahawks.FullTeamName);
            Assert.Equal("10-3-1", seahawks.TeamRecord);
            Assert.Equal("2nd - NFC West", seahawks.DivisionRankString);
            Assert.Equal("W", seahawks.StreakKind);
            // The large team image URL is built from the league and team id under the test
            // server's static path.
            Assert.Equal(TestPhone.Url("/sports/static/NFL_US/Team/Large/12.png"), seahawks.TeamImg.SrcUrl);
            // A query with an empty followed list is invalid.
            Assert.False(new MyTeamsQuery(new List<object>()).IsValid);
        }
    }
}
