/*
 * Turns quote JSON into the text fields of a TileData and builds the URLs that quotes and chart
 * images are fetched from. GetTileData reads one of three JSON shapes chosen by resultantType:
 * primary tile (one object, normally with a nested "rtQ"), MF (first array element with Nav and Dt
 * fields) and all others (first array element with Lp, Ld and Lt fields).
 * GetRealTimeQuotesourceUrl fills the static URL templates from application settings. ImageUrl
 * reads LiveTileChart, which is only filled here by GetRealTimeQuotesourceUrl.
 */
using System;
using System.IO.IsolatedStorage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Phone.Shell;
using System.Windows.Resources;
using System.Windows;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Globalization;
using ValmeTec.Phone.TileServices.Utils;
using System.Security;

namespace ValmeTec.Phone.TileServices
{
    public class TileDataHelper
    {
        /// <summary>
        /// Format strings into which string.Format puts the instrument; read from the application
        /// setting of the same name by GetRealTimeQuotesourceUrl.
        /// </summary>
        public static string LiveTileRealTime;
        public static string MF_LiveTileRealTime;
        public static string LiveTileChart;
        public static string LiveTileData;
        /// <summary>
        /// Values that resultantType is compared against, ignoring case.
        /// </summary>
        public static string isPrimaryTile = "PrimaryTile";
        public static string isMF = "MfDetailsOverview";
        public static string isIndex = "IndexDetailsOverview";

        /// <summary>
        /// Builds tile text from a quote: ChangePerc, Change (the formatted last price), Ticker,
        /// ImageUrl, IndexName and Date, which is a short date when the market is closed or the
        /// item is a fund, and a time with zone when it is open. Null or empty JSON, or an empty
        /// array, gives shortName with "-" in Change, ChangePerc and Date.
        /// </summary>
        [SecuritySafeCritical]
        public static TileData GetTileData(string tileJson, string shortName, string resultantType)
        {
            var html = new TileData();
            var isJsonNull = false;
            if (!String.IsNullOrEmpty(tileJson))
            {
                var isMfLive = resultantType.Equals(isMF, StringComparison.OrdinalIgnoreCase);
                var isPrimaryTileLive = resultantType.Equals(isPrimaryTile, StringComparison.OrdinalIgnoreCase);
                JObject quote = null;
                if (!isPrimaryTileLive)
                {
                    // Non-primary JSON is an array and only its first element is used; an empty
                    // array leaves quote null and takes the dash fallback.
                    var json = JArray.Parse(tileJson);
                    if (json.Count > 0)
                        quote = JObject.Parse(json[0].ToString());
                }
                else
                {
                    quote = JObject.Parse(tileJson);
                }

                if (quote != null)
                {
                    double? tileLastPrice = null;
                    string tileLastTradeDate = null;
                    string tileLastTradeTime = null;
                    string tileTimeZone = null;
                    string tileInstrumentname = null;
                    int IsMarketOpen = 0;
                    string tileChangePerc = null;
                    // A primary tile without "rtQ" is not MF, so it falls to the last branch and
                    // reads the same fields from the top level.
                    if (isPrimaryTileLive && quote["rtQ"] != null)
                    {
                        tileLastPrice = (double?)quote["rtQ"]["Lp"];
                        tileLastTradeDate = (string)quote["rtQ"]["Ld"];
                        tileLastTradeTime = (string)quote["rtQ"]["Lt"];
                        tileTimeZone = (string)quote["rtQ"]["tz"];
                        tileInstrumentname = (string)quote["rtQ"]["Eqsm"];
                        IsMarketOpen = (int)quote["rtQ"]["Opn"];
                        tileChangePerc = Formatters.FormatPercentage((double?)quote["rtQ"]["Chp"], 2, true);
                    }
                    else if (isMfLive)
                    {
                        tileLastPrice = (double?)quote["Nav"];
                        tileLastTradeDate = (string)quote["Dt"];
                        // Funds have no trade time or zone, and IsMarketOpen stays 0, so they
                        // always show a date.
                        tileLastTradeTime = "-";
                        tileTimeZone = "";
                        // Uses "Tkr" when present, otherwise "Scid".
                        tileInstrumentname = quote["Tkr"] != null ? (string)quote["Tkr"] : (string)quote["Scid"];
                        tileChangePerc = Formatters.FormatPercentage((double?)quote["Chp"], 2, true);
                    }
                    else
                    {
                        tileLastPrice = (double?)quote["Lp"];
                        tileLastTradeDate = (string)quote["Ld"];
                        tileLastTradeTime = (string)quote["Lt"];
                        tileTimeZone = (string)quote["tz"];
                        tileInstrumentname = (string)quote["Eqsm"];
                        IsMarketOpen = (int)quote["Opn"];
                        tileChangePerc = Formatters.FormatPercentage((double?)quote["Chp"], 2, true);
                    }
                    html.ChangePerc = tileChangePerc;
                    // Change holds the last price, not a change: 1234.5 gives "1,234.50" under
                    // en-US, and null gives "-".
                    html.Change = Formatters.FormatDoubleToString(tileLastPrice, 2, false);
                    html.Ticker = "";
                    // The primary tile shows no ticker; all others show the instrument name.
                    if (!isPrimaryTileLive)
                        html.Ticker = tileInstrumentname;
                    html.ImageUrl = quote["enUrl"] != null ? (string)quote["enUrl"] : null;
                    html.IndexName = shortName;
                    // Closed market (Opn not 1) or fund: show the last trade date; otherwise show
                    // the last trade time.
                    if (isMfLive || IsMarketOpen != 1)
                    {
                        if (!string.IsNullOrEmpty(tileLastTradeDate))
                        {
                            // ParseExact throws FormatException unless the date is exactly in
                            // day-month-four-digit-year form with dashes; it is then shown in the
                            // current culture's short date pattern.
                            DateTime TileLastDt = DateTime.ParseExact(tileLastTradeDate, "dd-MM-yyyy", System.Globalization.CultureInfo.CurrentCulture).Date;
                            html.Date = TileLastDt.ToString("d", CultureInfo.CurrentCulture);
                        }
                        else
                        {
                            html.Date = "-";
                        }
                    }
                    else if (IsMarketOpen == 1)
                    {
                        if (!string.IsNullOrEmpty(tileLastTradeTime))
                        {
                            // Parsed with the current culture and shown on a 12-hour clock:
                            // "14:30" becomes "02:30 PM" followed by a space and the zone.
                            DateTime LastTradedDate = System.DateTime.Parse(tileLastTradeTime);
                            html.Date = LastTradedDate.ToString("hh:mm tt", CultureInfo.CurrentCulture) + " " + tileTimeZone;
                        }
                        else
                        {
                            html.Date = "-";
                        }
                    }
                }
                else
                {
                    isJsonNull = true;
                }
            }
            // Also catches the empty-array case flagged by isJsonNull.
            if (isJsonNull||string.IsNullOrEmpty(tileJson))
            {
                html.IndexName = shortName;
                html.Change = html.ChangePerc = html.Date = "-";
            }
            return html;
        }

        /// <summary>
        /// Returns the quote URL for an instrument: the MF template for MF, LiveTileData for the
        /// primary tile, LiveTileRealTime for everything else.
        /// </summary>
        public static string GetRealTimeQuotesourceUrl(string fullInstrument, string resultantType)
        {
            IsolatedStorageSettings userSettings = IsolatedStorageSettings.ApplicationSettings;
            // All four templates are reloaded only when one of the first three is null;
            // LiveTileData being null alone does not trigger a reload.
            if (LiveTileRealTime == null || MF_LiveTileRealTime == null || LiveTileChart == null)
            {
                // TryGetValue leaves the field null when the key is absent.
                userSettings.TryGetValue("LiveTileRealTime", out LiveTileRealTime);
                userSettings.TryGetValue("MF_LiveTileRealTime", out MF_LiveTileRealTime);
                userSettings.TryGetValue("LiveTileChart", out LiveTileChart);
                userSettings.TryGetValue("LiveTileData", out LiveTileData);
            }
            if (resultantType.Equals(isMF, StringComparison.OrdinalIgnoreCase))
                return string.Format(MF_LiveTileRealTime, fullInstrument);
            else if (resultantType.Equals(isPrimaryTile, StringComparison.OrdinalIgnoreCase))
                return string.Format(LiveTileData, fullInstrument);
            else
                return string.Format(LiveTileRealTime, fullInstrument);
        }

        public static string ImageUrl(string fullInstrument)
        {
            return string.Format(LiveTileChart, fullInstrument);
        }
    }
}
