/*
 * Looks up market codes for individual features in the MarketParams dictionary of the custom
 * configuration, with each getter passing a fixed key through GetMarketString.
 * GetCMSMarketOverride(string) prefers the caller's market and otherwise falls back to the
 * configured editorial one. SetMarketToNetworkInfo copies a chosen market into a request's URL
 * parameters.
 */
namespace ValmeTec.Phone.Common.Utils
{
    using ValmeTec.Phone.Common.Providers;
    using Platform.Configuration;
    using Platform.Utilities;

    public class GlobalizationUtils
    {
        public static string GetMarketString(string key)
        {
            // The dictionary is used without a null check, so a configuration lacking MarketParams
            // throws here.
            DictionaryConfigurationItem dict = ConfigurationManager.Custom.GetDictionary("MarketParams");
            string result = dict.GetString(key);
            return result;
        }

        public static string GetCMSMarketOverride()
        {
            string result = GetMarketString("Editorial");
            return result;
        }

        public static string GetCMSMarketOverride(string market)
        {
            // A null or empty market falls back to the Editorial entry; any other value, even
            // whitespace, is returned unchanged.
            if (!string.IsNullOrEmpty(market))
            {
                return market;
            }

            return GetCMSMarketOverride();
        }

        public static string GetSourcesFeedMarketOverride()
        {
            string result = GetMarketString("SourcesFeed");
            return result;
        }

        public static string GetAlgoBrowseMarketOverride()
        {
            string result = GetMarketString("AlgoBrowse");
            return result;
        }

        public static string GetAlgoSearchMarketOverride()
        {
            string result = GetMarketString("AlgoSearch");
            return result;
        }

        public static string GetAlgoSourceMarketOverride()
        {
            string result = GetMarketString("AlgoSources");
            return result;
        }

        public static string GetAutosuggestMarketOverride()
        {
            string result = GetMarketString("Autosuggest");
            return result;
        }

        public static string GetLiveTileMarketOverride()
        {
            string result = GetMarketString("LiveTile");
            return result;
        }

        public static void SetMarketToNetworkInfo(NetworkInfo info, string market)
        {
            // Both spellings of the key get the same value, and each assignment adds or replaces
            // its entry.
            info.UrlParams["market"] = market;
            info.UrlParams["Market"] = market;
        }
    }
}
