using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppEx.Sports.Schemas.Common;
using Microsoft.SpeechService.Client.AppSearch;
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
            Assert.Equal(new object[] { "NFL_US", "NBA_US", "Soccer_EnglandPremierLeague" }, SportsConfigurationManager.GetAllLeagueNames());

            SportsResponseData page = Request(new PageQuery("entity", "null", new Dictionary<string, string> { { "entityType", "League" }, { "leagueType", "NFL_US" } }));

            Assert.True(page.IsValid);
            Assert.StartsWith(TestPhone.Url("/sports/api/LeagueV1.svc/PageData/NFL_US/index.json?appid=sports&entityType=League&leagueType=NFL_US"), page.RequestUrl);
            PageSchema schema = ((EntityPageDataModel)page.DataObject).pageData;
            Assert.Equal(new[] { "Scores", "Standings" }, schema.Clusters.Select(cluster => cluster.Id));
            Assert.All(schema.Clusters, cluster => Assert.Equal("", cluster.Name));
        }

        static readonly Lazy<AppSearchProvider> searchReady = new Lazy<AppSearchProvider>(() =>
        {
            AppSearchProvider search = new AppSearchProvider();
            Assert.True(search.InitializeAsync(0).AsTask().Result);
            Func<string, string, bool> found = (text, type) => (search.AutoCompleteEntitiesAsync(text, type).AsTask().Result as List<LookupResult>)?.Count == 1;
            for (int wait = 0; wait < 100 && !(found("bournemouth", AppSearchProvider.EntityTypeTeam) && found("wilson", AppSearchProvider.EntityTypePlayer)); wait++)
                System.Threading.Thread.Sleep(100);
            return search;
        });

        /// <summary>
        /// The tests' one provider, with its grammar and all team and player rosters loaded (every provider
        /// fills the same search dataset).
        /// </summary>
        internal static AppSearchProvider SearchReady() => searchReady.Value;
    }
}
