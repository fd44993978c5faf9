/*
 * Tests the sports services' followed leagues and teams and their settings directly in this
 * process after SportsApp.Start, plus one run through separate host processes in which the example
 * writes the settings the agent then reads. The favourites tests call ForgetFavourites first and
 * then expect the default leagues.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using ValmeTec.Sports.Services;
using ValmeTec.Sports.Services.Storage;
using Xunit;
using static PhoneTests.SportsApp;
using static PhoneTests.TestPhone;

namespace PhoneTests
{
    /// <summary>Followed leagues and teams, and the settings the sports app keeps for itself and the tile agent.</summary>
    public class FavouritesAndSettingsTests
    {
        /// <summary>
        /// Each test begins with the sports services started.
        /// </summary>
        public FavouritesAndSettingsTests() => Start();

        [Fact]
        public void LeaguesStartFromTheDefaultsAndTheLastCannotBeRemoved()
        {
            ForgetFavourites();
            bool removed;

            // The defaults are NBA_US and NFL_US; removing NBA_US succeeds, while removing NFL_US,
            // then the only league, fails and leaves it followed.
            Assert.Equal(new object[] { "NBA_US", "NFL_US" }, RoamingData.GetUserLeagueNames());
            // The league collection takes an empty league argument.
            Assert.True(SportsEntityManager.TryRemoveFromCollection("MyLeagues", "", "NBA_US", out removed));
            Assert.False(SportsEntityManager.TryRemoveFromCollection("MyLeagues", "", "NFL_US", out removed));
            Assert.Equal(new object[] { "NFL_US" }, RoamingData.GetUserLeagueNames());
        }

        [Fact]
        public void TeamsAreFollowedByLeagueAndIdInTheNamedCollection()
        {
            ForgetFavourites();
            bool done;

            // A team is followed by league and id: team 12 exists under NFL_US but not under
            // NBA_US.
            Assert.True(SportsEntityManager.TryAddToCollection("MyTeams", "NFL_US", "12", out done));
            Assert.True(SportsEntityManager.TryCheckEntityExistsInCollection("MyTeams", "NFL_US", "12", out done));
            Assert.False(SportsEntityManager.TryCheckEntityExistsInCollection("MyTeams", "NBA_US", "12", out done));
            // The collection name is matched with case, so "myteams" is refused.
            Assert.False(SportsEntityManager.TryAddToCollection("myteams", "NFL_US", "13", out done));
            Assert.Equal("MyTeams", SportsEntityManager.GetSportsEntityCollectionNameFromEntityName("Team"));
            Assert.True(SportsEntityManager.TryRemoveFromCollection("MyTeams", "NFL_US", "12", out done));
            Assert.False(SportsEntityManager.TryCheckEntityExistsInCollection("MyTeams", "NFL_US", "12", out done));
        }

        [Fact]
        public void SettingsAreReadBackFromTheStoreOrTheConfiguredDefaults()
        {
            SettingsManager settings = SettingsManager.Instance;
            // Assigning the configured mappings stores them in the application settings as a
            // Dictionary under LeagueTileCmsMappings, mapping NFL_US to nfl.xml, the form the
            // agent tests also use.
            settings.LeagueTileCmsMappings = SportsConfigurationManager.GetLeagueTileCmsMappings();

            Assert.Equal("nfl.xml", ((Dictionary<string, string>)IsolatedStorageSettings.ApplicationSettings["LeagueTileCmsMappings"])["NFL_US"]);
            // With no stored value the middle tier server comes from the configured default, the
            // content server's /sports/api.
            Assert.Equal(Url("/sports/api"), settings.GetMiddleTierServer());
            Assert.Equal(new[] { "Local" }, settings.TryGetEnvironmentsList());
        }

        [Fact]
        public void TheSportsAgentUsesTheLiveTileSettingsTheExampleWrote()
        {
            // Each command runs in a host process of its own sharing one store, so the agent reads
            // what the example wrote.
            string shown = HostProcesses(
                Reset,
                new[] { "pin", "/LeaguePage.xaml?entityType=league&league=NFL_US&title=NFL", "NFL" },
                new[] { "run-example", "SportsExample" },
                new[] { "run-agent", "ValmeTec.Phone.SportsAgent" });

            Assert.Contains("league page: " + Url("/sports/api/LeagueV1.svc/PageData/NFL_US/index.json"), shown);
            Assert.Contains("search \"seahawks schedule\": TeamSchedule Team Seattle Seahawks", shown);
            Assert.Contains("remove team NFL_US 1: True", shown);
            Assert.Contains("setting PrimaryLiveTileUrl: " + Url("/sports/primary.xml"), shown);
            // The agent completes and fills both the primary tile and the mapped league tile.
            Assert.Contains("agent ValmeTec.Phone.SportsAgent.ScheduledAgent: completed", shown);
            Assert.Contains("  BackContent: Primary headline", shown);
            Assert.Contains("  BackContent: Mapped league headline", shown);
        }
    }
}
