/*
 * Runs the sports tile agent through the phone host in this process, after laying the live-tile
 * settings the sports app writes. LiveTileSettings resets the store, pins an NFL league tile and
 * sets each setting, one host command at a time; a second Host call runs the agent, and Tile cuts
 * each tile's printed fields out of its output.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using static PhoneTests.TestPhone;

namespace PhoneTests
{
    /// <summary>The sports agent run on the live-tile settings the sports app writes.</summary>
    public class SportsAgentTests
    {
        /// <summary>
        /// The league parameter, NFL_US, is the key the mappings JSON is matched against.
        /// </summary>
        const string LeagueTile = "/LeaguePage.xaml?entityType=league&league=NFL_US&title=NFL";

        static readonly string[] RunAgent = { "run-agent", "ValmeTec.Phone.SportsAgent" };

        /// <summary>
        /// LeagueLiveTileUrl keeps the {LeagueTilePage} placeholder; with "{}" no league has a
        /// mapped page.
        /// </summary>
        static string[][] LiveTileSettings(bool enabled, string mappings) => new[]
        {
            Reset,
            new[] { "pin", LeagueTile, "NFL" },
            Set("EnableLiveTiles", enabled ? "true" : "false"),
            Set("PrimaryLiveTileTitle", "Sports"),
            Set("PrimaryLiveTileUrl", Url("/sports/primary.xml")),
            Set("LeagueLiveTileUrl", Url("/sports/{LeagueTilePage}")),
            Set("LeagueTileCmsMappings", mappings)
        };

        [Fact]
        public void UpdatesThePrimaryAndTheLeagueTileFromTheirTileXml()
        {
            Host(LiveTileSettings(true, "{\"NFL_US\":\"nfl.xml\"}"));
            string shown = Host(RunAgent);

            // Tile 1 is the primary tile and tile 2 the pinned league; each is cut at the next
            // tile or setting line.
            string primary = Tile(shown, 1);
            string league = Tile(shown, 2);
            Assert.Contains("  Title: Sports", primary);
            Assert.Contains("  BackContent: Primary headline", primary);
            // The check stops after the size, so the rest of the image line may vary.
            Assert.Contains("  WideBackgroundImage: isostore:/Shared/ShellContent/PRIMARY_TILE/WideFront.jpg (691x336, ", primary);
            Assert.Contains("  Title: NFL", league);
            Assert.Contains("  BackContent: Mapped league headline", league);
            Assert.Contains("  BackgroundImage: isostore:/Shared/ShellContent/NFL_US/MediumFront.jpg (336x336, ", league);
            Assert.Contains("  BackBackgroundImage: isostore:/Shared/ShellContent/NFL_US/MediumBack.jpg (336x336, ", league);
        }

        [Fact]
        public void ALeagueWithoutMappingReadsItsOwnPage()
        {
            Host(LiveTileSettings(true, "{}"));
            string shown = Host(RunAgent);

            Assert.Contains("  BackContent: Default league headline", shown);
        }

        [Fact]
        public void LiveTilesOffLeavesTheTilesAlone()
        {
            Host(LiveTileSettings(false, "{}"));
            string shown = Host(RunAgent);

            Assert.Contains("completed", shown);
            // The primary tile keeps no data when live tiles are off.
            Assert.Contains("tile 1: / (no data)", shown);
            Assert.DoesNotContain("BackContent", shown);
        }

        [Fact]
        public void TheAgentWaitsWhileTheSportsAppHoldsTheLiveTileSettings()
        {
            Host(LiveTileSettings(true, "{}"));
            // Holding the mutex under the app's name makes the agent wait for it.
            Mutex appLock = new Mutex(false, "appex.sports.services.mutex.livetile");
            appLock.WaitOne();
            Task<string> run = Task.Run(() => Host(RunAgent));

            // The agent must still be running after a second, then finish once the mutex is
            // released.
            Assert.False(run.Wait(TimeSpan.FromSeconds(1)));
            appLock.ReleaseMutex();
            Assert.Contains("completed", run.Result);
        }
    }
}
