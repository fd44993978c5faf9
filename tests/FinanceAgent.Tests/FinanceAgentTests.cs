/*
 * Runs the finance background agent through the host and checks the tiles it leaves. Each test
 * sets up the app's settings with URL templates for tile, quote and fund data, and can add the
 * home-page indices, pin detail pages, run the agent and then print the tiles. The primary tile is
 * tile 1 and the pins follow in the order given, so Tile(shown, 2) is the first pin. The tests
 * cover a full run, a run without live-tile permission, a run without GlobSettings or with a
 * missing quote, and an offline run.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static PhoneTests.TestPhone;

namespace PhoneTests
{
    /// <summary>The finance agent run by the phone's scheduler (the host).</summary>
    public class FinanceAgentTests
    {
        const string Agent = "ValmeTec.Phone.FinanceBackgroundAgent";
        /// <summary>
        /// The entity values of these detail pages become the folder names of their tiles' images
        /// in the asserts.
        /// </summary>
        const string Index = "/Views/IndexDetails.xaml?name=HARBOUR%20100&entity=199.10.HBX&dest=IndexDetails&panel=Overview&decodedentity=199.10.HBX&indexShortName=HARBOUR";
        const string Stock = "/Views/StockDetails.xaml?name=FERNHILL%20CORP&entity=126.1.FNHL.NAS&dest=StockDetails&panel=Overview&decodedentity=126.1.FNHL.NAS";
        const string Fund = "/Views/MfDetails.xaml?name=LAKESIDE%20500%20INDEX%20FUND&entity=F00000LKSFX&dest=MfDetails&panel=Overview&decodedentity=F00000LKSFX";
        /// <summary>
        /// HARBOUR's fullInstrument matches the entity of the pinned index page.
        /// </summary>
        const string GlobSettings = @"{""currentMarket"":""en-GB"",""HomePageIndices"":[
            {""symbol"":""DJI"",""fullInstrument"":""126.10.!DJI.126.$INDU"",""LocalizedShortName"":""DOW""},
            {""symbol"":""HBX"",""fullInstrument"":""199.10.HBX"",""LocalizedShortName"":""HARBOUR""}]}";

        static string[] Pin(string uri) => new[] { "pin", uri };
        static readonly string[] RunAgent = { "run-agent", Agent };

        /// <summary>The finance app's settings (each tile kind has a URL template of its own), then more commands.</summary>
        static string[][] FinanceApp(bool permission, params string[][] then) => new[]
        {
            Reset,
            Set("LiveTilePermission", permission.ToString()),
            Set("LocAppTitle", "Markets"),
            Set("LiveTileData", Url("/finance/tile/{0}.json")),
            Set("LiveTileRealTime", Url("/finance/quote/{0}.json")),
            Set("MF_LiveTileRealTime", Url("/finance/fund/{0}.json")),
        }.Concat(then).ToArray();

        /// <summary>
        /// A "set" command whose fourth element is an assembly-qualified type name for the stored
        /// JSON value.
        /// </summary>
        static readonly string[] HomePageIndices = { "set", "GlobSettings", GlobSettings, "ValmeTec.Phone.TileServices.GlobSettings, ValmeTec.Phone.TileServices" };

        /// <summary>
        /// Builds a regex for one image line of a tile. The folder is escaped because entity ids
        /// hold dots. For example, ("BackgroundImage", "199.10.HBX", "Secondary_Mediumback",
        /// "336x336") matches "  BackgroundImage:
        /// isostore:/Shared/ShellContent/199.10.HBX/-12_Secondary_Mediumback.jpg (336x336, 4096
        /// bytes)".
        /// </summary>
        static string Image(string property, string folder, string name, string size) =>
            $@"  {property}: isostore:/Shared/ShellContent/{Regex.Escape(folder)}/-?\d+_{name}\.jpg \({size}, \d+ bytes\)";

        [Fact]
        public void PrimaryTileShowsTheHomePageIndicesAndPinnedTilesTheirQuotes()
        {
            string shown = Host(FinanceApp(true, HomePageIndices, Pin(Index), Pin(Stock), Pin(Fund), RunAgent));

            // The printed agent name is cased "Valmetec", so it is matched as printed rather than
            // through the Agent constant.
            Assert.Contains("agent Valmetec.Phone.FinanceBackgroundAgent.ScheduledAgent: completed", shown);
            string primary = Tile(shown, 1);
            Assert.Contains("  Title: Markets", primary);
            // The primary tile gets four generated images: wide faces at 691x336 and medium faces
            // at 336x336, front and back.
            Assert.Matches(Image("WideBackgroundImage", "PRIMARY_TILE", "Primary_Widefront", "691x336"), primary);
            Assert.Matches(Image("BackgroundImage", "PRIMARY_TILE", "Primary_Mediumfront", "336x336"), primary);
            Assert.Matches(Image("WideBackBackgroundImage", "PRIMARY_TILE", "Primary_Wideback", "691x336"), primary);
            Assert.Matches(Image("BackBackgroundImage", "PRIMARY_TILE", "Primary_Mediumback", "336x336"), primary);

            Assert.Contains("  Title: HARBOUR 100", Tile(shown, 2));
            Assert.Matches(Image("BackgroundImage", "199.10.HBX", "Secondary_Mediumback", "336x336"), Tile(shown, 2));
            Assert.Contains("  Title: Fernhill Corp", Tile(shown, 3));
            Assert.Matches(Image("BackgroundImage", "126.1.FNHL.NAS", "Secondary_Mediumback", "336x336"), Tile(shown, 3));
            // "LAKESIDE 500 INDEX FUND" is shown title-cased and cut to its first 14 characters,
            // "Lakeside 500 I", followed by "...".
            Assert.Contains("  Title: Lakeside 500 I...", Tile(shown, 4));
            Assert.Matches(Image("BackgroundImage", "F00000LKSFX", "Secondary_Mediumback", "336x336"), Tile(shown, 4));
        }

        [Fact]
        public void WithoutPermissionEveryTileIsResetToItsStaticArt()
        {
            // Permission false with the same setup as a full run, to show that art replaces every
            // live image.
            string shown = Host(FinanceApp(false, HomePageIndices, Pin(Index), Pin(Fund), RunAgent));

            Assert.Contains("completed", shown);
            // No "isostore:" anywhere in the output means no tile kept a generated image.
            Assert.DoesNotContain("isostore:", shown);
            Assert.Contains("  Title: Markets", Tile(shown, 1));
            Assert.Contains("  WideBackgroundImage: /Assets/Logos/Finance_FlipCycle_Large.png", Tile(shown, 1));
            Assert.Contains("  BackgroundImage: /Assets/Logos/Index_Stock_FlipCycle_Medium.png", Tile(shown, 2));
            Assert.Contains("  Title: HARBOUR 100", Tile(shown, 2));
            Assert.Contains("  BackgroundImage: /Assets/Logos/Fund_FlipCycle_Medium.png", Tile(shown, 3));
        }

        [Fact]
        public void WithoutGlobSettingsTheDefaultIndicesAreShownAndMissingQuotesKeepTheArt()
        {
            // The default title and indices replace the app's; the default back index (CCO) and
            // the pinned stock have no quote on the server.
            const string missing = "/Views/StockDetails.xaml?name=KESTREL&entity=126.1.KSTR.NAS&dest=StockDetails&panel=Overview&decodedentity=126.1.KSTR.NAS";
            // No HomePageIndices command, so GlobSettings is absent from the store.
            string shown = Host(FinanceApp(true, Pin(missing), RunAgent));

            Assert.Contains("completed", shown);
            string primary = Tile(shown, 1);
            Assert.Contains("  Title: Finance", primary);
            Assert.Matches(Image("WideBackgroundImage", "PRIMARY_TILE", "Primary_Widefront", "691x336"), primary);
            Assert.Matches(Image("BackgroundImage", "PRIMARY_TILE", "Primary_Mediumfront", "336x336"), primary);
            // The back faces keep their static art because the default back index has no quote.
            Assert.Contains("  WideBackBackgroundImage: /Assets/Logos/Finance_FlipCycle_Large.png", primary);
            Assert.Contains("  BackBackgroundImage: /Assets/Logos/Finance_FlipCycle_Medium.png", primary);
            // "BackgroundImage" is also part of the other image property names, so this rules out
            // every image line on the pinned stock's tile.
            Assert.DoesNotContain("BackgroundImage", Tile(shown, 2));
        }

        [Fact]
        public void WithoutNetworkTheRunCompletesAndThePrimaryTileKeepsItsArt()
        {
            // "offline" heads the same command as run-agent, so that run is made without a
            // network.
            string shown = HostProcesses(FinanceApp(true, HomePageIndices, new[] { "offline" }.Concat(RunAgent).ToArray()));

            Assert.Contains("agent Valmetec.Phone.FinanceBackgroundAgent.ScheduledAgent: completed", shown);
            // The primary tile's medium face still shows the static art after the offline run.
            Assert.Contains("  BackgroundImage: /Assets/Logos/Finance_FlipCycle_Medium.png", Tile(shown, 1));
        }
    }
}
