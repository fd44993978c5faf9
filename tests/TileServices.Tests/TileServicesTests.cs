/*
 * Checks the finance tile helpers. GetTileData parses a quote feed for a tile kind into TileData
 * text fields; a primary tile's feed is an object holding an rtQ quote, and the other kinds use
 * arrays. Formatters sign prices and percentages. GetRealTimeQuotesourceUrl picks a URL template
 * from isolated storage settings by tile kind. The generator factory builds tile faces from
 * TileData, and Texts reads their text back in order. The culture is fixed to en-US at module load
 * because these strings depend on it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BackgroundServices.TileManagement;
using ValmeTec.Phone.TileServices;
using ValmeTec.Phone.TileServices.Generators;
using ValmeTec.Phone.TileServices.Utils;
using Xunit;
using static PhoneTests.TestPhone;

namespace PhoneTests
{
    /// <summary>The finance tile rules of 005 that the finance agent rests on.</summary>
    public class TileServicesTests
    {
        /// <summary>Formatters keep the culture of their first use; the tests read en-US text.</summary>
        [ModuleInitializer]
        internal static void UseEnglish()
        {
            // A module initializer runs before any test; setting the thread default as well keeps
            // formatting the same on threads started later.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("en-US");
        }

        /// <summary>
        /// Walks panels depth-first, collecting each TextBlock's text in child order; images and
        /// other elements add nothing.
        /// </summary>
        static string[] Texts(UIElement element) => element is TextBlock text ? new[] { text.Text }
            : element is Panel panel ? panel.Children.SelectMany(Texts).ToArray() : new string[0];

        [Fact]
        public void PrimaryQuoteOfAnOpenMarketShowsTheTradeTime()
        {
            // Opn 1 marks the market open, so Date shows the trade time Lt with its zone: 14:30:00
            // IST becomes 02:30 PM IST.
            TileData data = TileDataHelper.GetTileData(
                @"{""rtQ"":{""Lp"":1234.5,""Ld"":""05-03-2014"",""Lt"":""14:30:00"",""tz"":""IST"",""Eqsm"":""MONSOON"",""Opn"":1,""Chp"":1.25},""enUrl"":""http%3A%2F%2Fhost%2Fa.jpg""}",
                "MONSOON 50", TileDataHelper.isPrimaryTile);

            // Change holds the formatted last price, so Lp 1234.5 becomes 1,234.50; the primary
            // tile's Ticker stays empty and the image URL stays encoded.
            Assert.Equal(new[] { "MONSOON 50", "1,234.50", "+1.25%", "02:30 PM IST", "", "http%3A%2F%2Fhost%2Fa.jpg" },
                new[] { data.IndexName, data.Change, data.ChangePerc, data.Date, data.Ticker, data.ImageUrl });
        }

        [Fact]
        public void StockQuoteOfAClosedMarketShowsTheTradeDateAndTicker()
        {
            TileData data = TileDataHelper.GetTileData(
                @"[{""Lp"":478.53,""Ld"":""05-03-2014"",""Lt"":""15:58:00"",""tz"":""EST"",""Eqsm"":""FNHL"",""Opn"":0,""Chp"":-1.27}]",
                "Fernhill", "StockDetailsOverview");

            // With Opn 0, Date shows the trade date Ld read day first and printed month first,
            // without leading zeros; Ticker comes from Eqsm.
            Assert.Equal(new[] { "478.53", "-1.27%", "3/5/2014", "FNHL" }, new[] { data.Change, data.ChangePerc, data.Date, data.Ticker });
        }

        [Fact]
        public void FundQuoteShowsItsNavDateAndTheSchemeIdWithoutATicker()
        {
            TileData data = TileDataHelper.GetTileData(@"[{""Nav"":10.5,""Dt"":""10-12-2026"",""Scid"":""F0000AAA""}]", "Fund", TileDataHelper.isMF);

            // A fund shows its Nav, 10.5 giving 10.50, and has no percentage, so ChangePerc is " -
            // " with spaces; Ticker is the scheme id Scid.
            Assert.Equal(new[] { "10.50", " - ", "12/10/2026", "F0000AAA" }, new[] { data.Change, data.ChangePerc, data.Date, data.Ticker });
        }

        [Fact]
        public void EmptyFeedsShowDashes()
        {
            // An empty array and an empty string both fill the fields with "-" and keep the name
            // passed in.
            foreach (TileData data in new[] { TileDataHelper.GetTileData("[]", "HARBOUR", TileDataHelper.isIndex), TileDataHelper.GetTileData("", "HARBOUR", TileDataHelper.isPrimaryTile) })
                Assert.Equal(new[] { "HARBOUR", "-", "-", "-" }, new[] { data.IndexName, data.Change, data.ChangePerc, data.Date });
        }

        [Fact]
        public void FormattersSignPercentagesAndPrices()
        {
            Assert.Equal("+0.62%", Formatters.FormatPercentage(0.62, 2, true));
            Assert.Equal("-0.41%", Formatters.FormatPercentage(-0.41, 2, true));
            // Zero gets no plus sign even with signing on.
            Assert.Equal("0.00%", Formatters.FormatPercentage(0, 2, true));
            Assert.Equal("+48,458.05", Formatters.FormatDoubleToString(48458.05, 2, true));
            // A null value formats as a single dash.
            Assert.Equal("-", Formatters.FormatDoubleToString(null, 2));
        }

        [Fact]
        public void EachTileKindReadsItsOwnUrlTemplateWithTheInstrument()
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            // Each template's {0} receives the instrument; the two feed kinds and the primary tile
            // read separate keys.
            settings["LiveTileData"] = "http://server/primary?i={0}";
            settings["LiveTileRealTime"] = "http://server/realtime?i={0}";
            settings["MF_LiveTileRealTime"] = "http://server/fund?i={0}";
            settings["LiveTileChart"] = "http://server/chart?i={0}";

            Assert.Equal("http://server/primary?i=A", TileDataHelper.GetRealTimeQuotesourceUrl("A", "PrimaryTile"));
            Assert.Equal("http://server/fund?i=B", TileDataHelper.GetRealTimeQuotesourceUrl("B", "MfDetailsOverview"));
            // Index and stock tiles share the LiveTileRealTime template.
            Assert.Equal("http://server/realtime?i=C", TileDataHelper.GetRealTimeQuotesourceUrl("C", "IndexDetailsOverview"));
            Assert.Equal("http://server/realtime?i=D", TileDataHelper.GetRealTimeQuotesourceUrl("D", "StockDetailsOverview"));
        }

        [Fact]
        public void WideFaceShowsTheQuoteOverTheFeedPictureOrFinanceGreen()
        {
            TileData rising = new TileData { IndexName = "VALLEY", Date = "3/5/2014", Change = "48,458.05", ChangePerc = "+0.62%" };
            // The last argument is the picture URL, passed URL-encoded here.
            Grid pictured = (Grid)TileUIGeneratorFactory.GetTileUIGenerator(TileSize.Wide, TileType.Primary, TileTemplateType.Flip, "I", "VALLEY",
                System.Net.WebUtility.UrlEncode(Url("/images/wide.jpg"))).CreateTileUIElement(rising, TileDataHelper.isPrimaryTile);
            // With this picture URL the background is the solid finance green instead of an
            // ImageBrush.
            Grid plain = (Grid)TileUIGeneratorFactory.GetTileUIGenerator(TileSize.Wide, TileType.Primary, TileTemplateType.Flip, "I", "VALLEY",
                Url("/images/missing.jpg")).CreateTileUIElement(rising, TileDataHelper.isPrimaryTile);

            Assert.Equal((691.0, 336.0), (pictured.Width, pictured.Height));
            // A rising change is shown as a separate ▲ followed by the price with a leading space.
            Assert.Equal(new[] { "VALLEY", "3/5/2014", "▲", " 48,458.05", "+0.62%" }, Texts(pictured));
            Assert.IsType<ImageBrush>(pictured.Background);
            Assert.Equal(Color.FromArgb(0xFF, 0x00, 0x8A, 0x00), ((SolidColorBrush)plain.Background).Color);
        }

        [Fact]
        public void MediumFaceNamesAStockByItsTickerAndAnIndexByItsName()
        {
            TileData falling = new TileData { IndexName = "HARBOUR", Ticker = "BRAMBLEDEN.B", Date = "d", Change = "9.00", ChangePerc = "-0.18%" };
            TileData flat = new TileData { IndexName = "HARBOUR", Ticker = "HBX", Date = "d", Change = "9.00", ChangePerc = "0.00%" };

            // A stock's medium face uses its ticker cut to six letters plus "...", so BRAMBLEDEN.B
            // becomes BRAMBL..., and a negative percentage puts ▼ before the change.
            UIElement stock = TileUIGeneratorFactory.GetTileUIGenerator(TileSize.Medium, TileType.Secondary, TileTemplateType.Flip, "I", "Brambleden")
                .CreateTileUIElement(falling, "StockDetailsOverview");
            UIElement index = TileUIGeneratorFactory.GetTileUIGenerator(TileSize.Medium, TileType.Primary, TileTemplateType.Flip, "I", "HARBOUR")
                .CreateTileUIElement(flat, TileDataHelper.isIndex);

            Assert.Equal(new[] { "BRAMBL...", "▼ 9.00", "-0.18%", "d" }, Texts(stock));
            // An index face uses IndexName, and a zero percentage marks the change with =.
            Assert.Equal(new[] { "HARBOUR", "= 9.00", "0.00%", "d" }, Texts(index));
        }
    }
}
