/*
 * Checks the finance model types against JSON served by the content server and against hand-built
 * values. It covers instrument strings, instrument lists, language fallback, and chart change and
 * market-open logic. A module initializer sets the culture to en-US before any test runs, so
 * numbers and times in the example's output format the same on every machine. Each test builds its
 * own objects, and nothing is shared between tests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using ValmeTec.Phone.FinanceServices.Models;
using Xunit;
using static PhoneTests.TestPhone;

namespace PhoneTests
{
    /// <summary>The finance data contracts (002) read from service JSON, and their logic.</summary>
    public class FinanceModelsTests
    {
        /// <summary>
        /// ModuleInitializer runs once when the assembly loads, before any test. Setting
        /// DefaultThreadCurrentCulture also covers threads the runner starts later.
        /// </summary>
        [ModuleInitializer]
        internal static void UseEnglish()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("en-US");
        }

        [Fact]
        public void ExampleReadsTheWatchListAndChartIntoTheContracts()
        {
            StringWriter output = new StringWriter();
            // The example reads from the served path using the language list de-AT;en-GB and
            // writes into the StringWriter. Its lines are then split and compared in order, with
            // empty lines dropped.
            FinanceModelsExample.Program.Run(Url("/finance/models"), "de-AT;en-GB", output);

            Assert.Equal(new[]
            {
                "stock KSTR: Kestrel (Deutschland), 250.5 (+1.50%), instrument 126.1.KSTR.NAS",
                "stock KSTR: KESTREL INC, 250.5 (+1.50%), instrument 126.1.KSTR.NAS",
                "stock !HBX: HARBOUR 100, 9703.16 (-0.18%), instrument 199.10.!HBX.199.HBX",
                "fund F0000AAA: Weltfonds, NAV 10.5",
                "instruments (2): 126.1.KSTR,199.10.!HBX",
                "  126.1.KSTR.NAS: exchange 126, type 1, symbol KSTR, equity NAS KSTR",
                "  199.10.!HBX.199.HBX: exchange 199, type 10, symbol !HBX, equity 199 HBX",
                "chart !HBX (3 points, close 9720): last 9703.16 at 15:00, change -16.84 (-0.17%), market closed",
            }, output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void InstrumentStringsSplitIntoExchangeTypeAndSymbols()
        {
            // The dotted string splits into exchange, type, symbol, equity exchange and equity
            // symbol. Everything after the fourth dot stays one symbol, so US$$LY6.CE keeps its
            // own dot. RTInstrument joins the first three parts as MCO.FUT.A.
            InstrumentItem full = new InstrumentItem("MCO.FUT.A.NYQ.US$$LY6.CE");
            InstrumentItem shortForm = new InstrumentItem("NCM.EQT.KSTR.NCM.KSTR");
            // RefreshInputInstrument rebuilds InputInstrument from the parts. The result,
            // NCM.EQT.KSTR.NCM, ends at the equity exchange.
            shortForm.RefreshInputInstrument();

            Assert.Equal(new[] { "MCO", "FUT", "A", "NYQ", "US$$LY6.CE", "MCO.FUT.A" },
                new[] { full.RTExchangeId, full.SecurityType, full.RTSymbol, full.EquityExchangeId, full.EquitySymbol, full.RTInstrument });
            Assert.Equal("NCM.EQT.KSTR.NCM", shortForm.InputInstrument);
            // A two-part string has no type part, so SecurityType is null and no exception is
            // thrown.
            Assert.Null(new InstrumentItem("IND.VLI").SecurityType);
        }

        [Fact]
        public void InstrumentListsDropRepeatsAndUnreadableEntries()
        {
            // From text, the empty entry, the repeat and the one-part bad are dropped, leaving 2.
            // From a list, x and the repeat go, leaving 1, with FNHL at index 0.
            InstrumentItemList fromText = new InstrumentItemList("IND.IND.VLI,,IND.IND.VLI,bad,NYQ.EQT.FNHL");
            InstrumentItemList fromList = new InstrumentItemList(new List<string> { "NYQ.EQT.FNHL", "x", "NYQ.EQT.FNHL" });

            Assert.Equal(2, fromText.Count);
            // The order of the joined instruments is not relied on, so the parts are sorted before
            // comparing.
            Assert.Equal(new[] { "IND.IND.VLI", "NYQ.EQT.FNHL" }, fromText.GetAllRealTimeInstruments().Split(',').OrderBy(s => s));
            Assert.Equal((1, 0), (fromList.Count, fromList.IndexOf("NYQ.EQT.FNHL")));
            // An empty string gives an empty list rather than one unreadable entry.
            Assert.Equal(0, new InstrumentItemList("").Count);
        }

        [Fact]
        public void InstrumentListsInsertRemoveAddAndClearLikeAList()
        {
            // Trace: the list starts as FNHL. Inserting VLI at 0 gives VLI, FNHL. RemoveAt(1)
            // drops FNHL, and Add appends KSTR, so ToString gives VLI and KSTR joined by a comma.
            InstrumentItemList list = new InstrumentItemList("NYQ.EQT.FNHL");
            list.Insert(0, new InstrumentItem("IND.IND.VLI"));
            list.RemoveAt(1);
            list.Add(new InstrumentItem("NCM.EQT.KSTR"));

            Assert.Equal("IND.IND.VLI,NCM.EQT.KSTR", list.ToString());
            Assert.Equal(new[] { "IND.IND.VLI", "NCM.EQT.KSTR" }, list.Select(item => item.RTInstrument));
            list.Clear();
            Assert.Empty(list);
        }

        [Fact]
        public void LanguageMatchTriesEachCodeThenItsBaseThenASiblingThenTheDefault()
        {
            LanguageValueCollection names = new LanguageValueCollection
            {
                new LanguageValue { LanguageCode = "en-US", Value = "us", IsDefault = true },
                new LanguageValue { LanguageCode = "fr", Value = "fr" },
                new LanguageValue { LanguageCode = "de-DE", Value = "de" },
            };

            // EN-us matches en-US ignoring case, and fr-CA falls back to its base fr. For
            // it-IT;de-CH, it-IT finds nothing, then de-CH reaches de-DE through the shared base
            // de. ja-JP matches nothing and gets the default.
            Assert.Equal("us", names.GetLanguageMatch("EN-us"));
            Assert.Equal("fr", names.GetLanguageMatch("fr-CA"));
            Assert.Equal("de", names.GetLanguageMatch("it-IT;de-CH"));
            Assert.Equal("us", names.GetLanguageMatch("ja-JP"));
            // With no default entry, a language that matches nothing returns null.
            Assert.Null(new LanguageValueCollection { new LanguageValue { LanguageCode = "fr", Value = "fr" } }.GetLanguageMatch("ja"));
        }

        [Fact]
        public void ChartChangeIsFromYesterdaysCloseAndTheMarketIsOpenUntilTheEndTime()
        {
            ChartData chart = new ChartData
            {
                YesterdayClosePrice = 200,
                EndTime = new DateTime(2000, 1, 1, 2, 0, 0),
                Series = new List<DataPoint> { new DataPoint(60, 190), new DataPoint(30, 210) },
            };
            AppTileChartData open = new AppTileChartData("VLI", chart, ChartGenerationStatus.Created);
            chart.EndTime = new DateTime(2000, 1, 1, 1, 15, 0);
            AppTileChartData closed = new AppTileChartData("VLI", chart, ChartGenerationStatus.Created);
            AppTileChartData empty = new AppTileChartData("VLI", new ChartData(), ChartGenerationStatus.BadData);

            // The series ends at 210 against a close of 200, giving a change of 10 and 10/200 = 5
            // percent.
            Assert.Equal((10.0, 5.0, true), (open.Change.Value, open.ChangePct.Value, open.IsOpen));
            // LastDataPoint comes out as 1:30, thirty minutes before the 2:00 EndTime, matching
            // the last point's first value of 30.
            Assert.Equal(new DateTime(2000, 1, 1, 1, 30, 0), open.LastDataPoint);
            Assert.False(closed.IsOpen);
            // A default chart with BadData status yields no last price and no change, and reports
            // closed.
            Assert.Equal((null, null, false), (empty.LastPrice, empty.Change, empty.IsOpen));
        }

        [Fact]
        public void ChartCopyFixesTheFirstPriceAsCloseAndSharesTheSeries()
        {
            ChartData chart = new ChartData { Series = new List<DataPoint> { new DataPoint(0, 50), new DataPoint(5, 55) } };
            // Copy fixes the first price, 50, as YesterdayClosePrice.
            ChartData copy = chart.Copy();
            chart.Series.Insert(0, new DataPoint(0, 40));

            // Inserting 40 at the front of the series changes the original's close to 40, but the
            // copy keeps 50 even though both hold the same list.
            Assert.Equal(40, chart.YesterdayClosePrice);
            Assert.Equal(50, copy.YesterdayClosePrice);
            Assert.Same(chart.Series, copy.Series);
        }
    }
}
