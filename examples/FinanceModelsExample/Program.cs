// The short example for the finance data contracts (002), whose client is absent: it reads the
// finance service's watch-list and chart JSON into the contracts and prints what their logic
// makes of it: instrument keys and lists, names in the reader's languages, chart change and state.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using ValmeTec.Phone.FinanceServices.Models;

namespace FinanceModelsExample
{
    public static class Program
    {
        /// <summary>
        /// This returns 2 when there are too few or too many arguments and 0 after a run.
        /// Exceptions from Run are not caught.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2)
            {
                Console.Error.WriteLine("usage: FinanceModelsExample BASE_URL [LANGUAGES]   (LANGUAGES: codes by priority, e.g. \"fr-CA;en-US\")");
                return 2;
            }
            // Trailing slashes are trimmed so the appended "/watchlist.json" does not produce a
            // double slash.
            Run(args[0].TrimEnd('/'), args.Length > 1 ? args[1] : "en-US", Console.Out);
            return 0;
        }

        public static void Run(string baseUrl, string languages, TextWriter output)
        {
            WatchListData watchList = Read<WatchListData>(baseUrl + "/watchlist.json");
            // A missing array is treated as empty.
            foreach (StockData stock in watchList.Stks ?? new StockData[0])
            {
                stock.LanguageCode = languages;
                output.WriteLine("stock {0}: {1}, {2} ({3:+0.00;-0.00}%), instrument {4}", stock.Symbol,
                    stock.CompanyNameInLanguages?.GetLanguageMatch(stock.LanguageCode) ?? stock.CompanyName, stock.LastPrice, stock.ChangePercent, stock.FullInstrument);
            }
            foreach (MFFundTileData fund in watchList.MFs ?? new MFFundTileData[0])
            {
                fund.LanguageCode = languages;
                output.WriteLine("fund {0}: {1}, NAV {2}", fund.Tkr ?? fund.Scid, fund.Fn, fund.Nav);
            }

            // The instruments are comma-joined in watch-list order. An empty list passes "".
            InstrumentItemList instruments = new InstrumentItemList(string.Join(",", (watchList.Stks ?? new StockData[0]).Select(stock => stock.FullInstrument)));
            output.WriteLine("instruments ({0}): {1}", instruments.Count, instruments.GetAllRealTimeInstruments());
            foreach (InstrumentItem item in instruments)
                output.WriteLine("  {0}: exchange {1}, type {2}, symbol {3}, equity {4} {5}", item.InputInstrument,
                    item.RTExchangeId, item.SecurityType, item.RTSymbol, item.EquityExchangeId, item.EquitySymbol);

            ChartData chart = Read<ChartData>(baseUrl + "/chart.json");
            AppTileChartData tile = new AppTileChartData(chart.Ticker, chart.Copy(), ChartGenerationStatus.Created);
            output.WriteLine("chart {0} ({1} points, close {2}): last {3} at {4:HH:mm}, change {5:+0.00;-0.00} ({6:+0.00;-0.00}%), {7}",
                tile.IndexName, chart.Series.Count, chart.YesterdayClosePrice, tile.LastPrice, tile.LastDataPoint,
                tile.Change, tile.ChangePct, tile.IsOpen ? "market open" : "market closed");
        }

        /// <summary>
        /// A new client is created and disposed on each call. The call blocks on .Result, so a
        /// failed request surfaces as an AggregateException.
        /// </summary>
        static T Read<T>(string url)
        {
            using (HttpClient client = new HttpClient())
            using (Stream json = client.GetStreamAsync(url).Result)
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(json);
        }
    }
}
