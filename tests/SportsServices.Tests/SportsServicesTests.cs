/*
 * Checks the sports services end to end against the test content server: the configuration loaded
 * by SportsApp, then a league page requested through the controller.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppEx.Sports.Schemas.Common;
using ValmeTec.Sports.Services;
using ValmeTec.Sports.Services.Models.Common;
using ValmeTec.Sports.Services.TypeDefs.Request;
using Xunit;
using static PhoneTests.SportsApp;

namespace PhoneTests
{
    /// <summary>The sports services as the example calls them, against the test content server.</summary>
    public class SportsServicesTests
    {
        public SportsServicesTests() => Start();

        [Fact]
        public void ConfigurationThenALeaguePageOfThatLeague()
        {
            // GetAllLeagueNames returns the leagues in the configuration's order.
            Assert.Equal(new object[] { "NFL_US", "NBA_US", "Soccer_EnglandPremierLeague" }, SportsConfigurationManager.GetAllLeagueNames());

            SportsResponseData page = Request(new PageQuery("entity", "null", new Dictionary<string, string> { { "entityType", "League" }, { "leagueType", "NFL_US" } }));

            Assert.True(page.IsValid);
            // StartsWith lets the request URL carry further parameters after the page's own query
            // values.
            Assert.StartsWith(TestPhone.Url("/sports/api/LeagueV1.svc/PageData/NFL_US/index.json?appid=sports&entityType=League&leagueType=NFL_US"), page.RequestUrl);
            PageSchema schema = ((EntityPageDataModel)page.DataObject).pageData;
            Assert.Equal(new[] { "Scores", "Standings" }, schema.Clusters.Select(cluster => cluster.Id));
            // Every cluster on the league page comes back with an empty Name.
            Assert.All(schema.Clusters, cluster => Assert.Equal("", cluster.Name));
        }
    }
}
