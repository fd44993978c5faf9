namespace Platform.Globalization
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO.IsolatedStorage;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Runtime.InteropServices.WindowsRuntime;
    using System.Threading;
    using System.Threading.Tasks;
    using global::Platform;
    using Platform.Configuration;
    using Platform.Configuration.Manifest;
    using Platform.Diagnostics;
    using Windows.Foundation;

    /// <summary>
    /// Provide marketization, it can work under both python-generated market list and AppEx server.
    /// </summary>
    public sealed class Marketization
    {
        /// <summary>
        /// These keys name isolated-storage entries; renaming them makes any stored values
        /// unreachable.
        /// </summary>
        private const string languageLocationAndMarketKey = "Platform_LanguageAndMarketString";
        private const string languageLocationKey = "Platform_LanguageLocationString";
        private const string lastLocationLookupTimeStampKey = "Platform_LastLocationLookup";
        private const string locationLookupKey = "Platform_LocationLookup";
        private const string locationLookupUrl = "http://appex.bing.com/appex?a=iso";
        private static Lazy<SupportedMarkets> supportedMarketsLazy;
        private static MarketInfo currentMarketInfo = null;
        private static string homeGeographicRegionCode = null;
        private static string language = null;
        private static LogCategory classLogger = new LogCategory(typeof(Marketization));

        static Marketization()
        {
            // The supported-market list is built only on first use, not when the class is
            // initialised.
            supportedMarketsLazy = new Lazy<SupportedMarkets>();
            homeGeographicRegionCode = GlobalizationPreferences.HomeGeographicRegion;
            // This reads the first preferred language once at type initialisation; an empty
            // language list throws there.
            language = GlobalizationPreferences.Languages[0];
        }

        /// <summary>
        /// Gets or sets a value indicating whether to disable primary language fallback.
        /// </summary>
        public static bool DisablePrimaryLanguageOverride { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to use physical location only for market determination.
        /// </summary>
        public static bool UsePhysicalLocationOnlyForMarket { get; set; }

        /// <summary>
        /// Gets the market list by language, supported language should be in canonical format, e.g. zh-CN.
        /// </summary>
        /// <param name="language">language of the market, e.g. en-US, zh-CN.</param>
        /// <returns>the market list of given language.</returns>
        public static List<string> GetMarketListByLanguage(string language)
        {
            // Null yields an empty list rather than an exception.
            if (language != null)
            {
                IList<string> marketsForLanguageOnly = Marketization.GetMarketsForLanguageOnly(language);
                return marketsForLanguageOnly.ToList();
            }

            return new List<string>();
        }

        /// <summary>
        /// Gets the market list supported by given location, location should be a supported ios code in canonical format, e.g. US.
        /// </summary>
        /// <param name="location">the location code, e.g. US, DE.</param>
        /// <returns>the market list of the given location.</returns>
        public static IEnumerable<string> GetMarketListByLocation(string location)
        {
            if (location != null)
            {
                return supportedMarketsLazy.Value.LookupByLocation(location);
            }

            return new List<string>();
        }

        /// <summary>
        /// Gets the market list supported by given language.
        /// </summary>
        /// <param name="language">the language for the query.</param>
        /// <returns>the market list supported by given language.</returns>
        internal static IList<string> GetMarketsForLanguageOnly(string language)
        {
            return supportedMarketsLazy.Value.LookupByLanguage(language);
        }

        /// <summary>
        /// Gets the list of region supported by the current primary language, excluding current region.
        /// Ensure at least one entry exists in the list. The candidate list for ensure one exist is
        /// specified home geographic region code (which should be current location code).
        /// </summary>
        /// <returns>the market list supported by given language.</returns>
        public static IList<GeographicRegion> GetRegionsList()
        {
            string language = GetQualifiedLanguage().LanguageTag;
            var currentRegion = GetCurrentMarketInfo().GeographicRegion;
            // Markets that fail to parse give DefaultMarket, whose null region throws on
            // CodeTwoLetter here.
            List<GeographicRegion> regionsList = GetMarketListByLanguage(language).Select(market => MarketInfo.Parse(market).GeographicRegion).Where(region => region.CodeTwoLetter != currentRegion.CodeTwoLetter).ToList();
            // Guarantees at least one entry, even when the language has no other supported
            // regions.
            if (!regionsList.Any())
            {
                // use home geo region to generate an entry
                string ios = homeGeographicRegionCode.ToUpperInvariant();
                regionsList.Add(new GeographicRegion(ios));
            }

            return regionsList;
        }

        /// <summary>
        /// Gets current physical location market string.
        /// </summary>
        /// <returns>current physical location market string</returns>
        /// <remarks>
        /// New market design doesn't need the location, but to avoid to make complicated changes
        /// to serach component, we choose the lazy approach here, namely, just return the current 
        /// market if that's not a default one. This means the current market is all we need which 
        /// is an invariant for our new market design.
        /// </remarks>
        public static string GetMarketLocation()
        {
            // Runs on the raw field, so calling this before the current market is set or derived
            // throws on null.
            if (MarketInfo.IsDefaultMarket(currentMarketInfo))
            {
                return string.Empty;
            }

            return currentMarketInfo.GeographicRegion.CodeTwoLetter;
        }

        /// <summary>
        /// Extract language from a well-formed market string.
        /// </summary>
        /// <param name="market">a well-formed format language-tag string.</param>
        /// <returns>The two-digit code of location</returns>
        internal static string GetLocationFromMarket(string market)
        {
            classLogger.Write(DiagnosticLogLevel.Info, "Beginning GetLocationFromMarket.");

            // split the market and get the location.
            int locationSeparator = market.LastIndexOf('-');
            // A market without a hyphen has no location part; callers must handle null.
            if (locationSeparator < 0)
            {
                classLogger.WriteWarningDelegate(() => string.Format(CultureInfo.InvariantCulture, "GetLocationFromMarket: No location in market '{0}'.", market));
                return null;
            }

            // Steps past the hyphen so that it is not included in the location.
            ++locationSeparator;

            string location = market.Substring(locationSeparator).ToUpperInvariant();
            classLogger.Write(DiagnosticLogLevel.Info, "Finished GetLocationFromMarket.");

            return location;
        }

        /// <summary>
        /// Gets a value indicating whether this market has been updated and app need to re-init.
        /// </summary>
        public static bool HasPendingUpdate { get; set; }

        /// <summary>
        /// Marketization component replay the selection from localsettings upon launch, and push the cached
        /// market into as currentMarket.
        /// </summary>
        public static void SetCurrentMarket(string value)
        {
            // Unparseable input stores DefaultMarket, which GetCurrentMarketInfo then returns as
            // it stands instead of deriving a market.
            currentMarketInfo = MarketInfo.Parse(value);
        }

        /// <summary>
        /// Gets the user selected market.
        /// </summary>
        /// <returns>user selected origin.</returns>
        public static string GetCurrentMarket()
        {
            return GetCurrentMarketInfo().ValueAsString;
        }

        public static MarketInfo GetDominantMarketForLocation()
        {
            string location = homeGeographicRegionCode;
            var language = GetTopSystemLanguageString().ToUpperInvariant();

            IEnumerable<string> markets = supportedMarketsLazy.Value.LookupByLocation(location);
            if (null != markets && markets.Any())
            {
                // Matches a market equal to the whole system language or beginning with it plus a
                // hyphen; "EN-US" matches "en-US" but not "en-GB".
                string dominantMarket = markets.Where((market) => market.Equals(language, StringComparison.OrdinalIgnoreCase) || market.ToUpperInvariant().StartsWith(language + "-", StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (dominantMarket != null)
                {
                    return MarketInfo.Parse(dominantMarket);
                }

                // When no market fits the language, the first market listed for the location wins,
                // so list order matters.
                return MarketInfo.Parse(markets.First());
            }

            return MarketInfo.DefaultMarket;
        }

        /// <summary>
        /// Get Current Market String
        /// </summary>
        /// <returns>current marketinfo object</returns>
        public static MarketInfo GetCurrentMarketInfo()
        {
            classLogger.Write(DiagnosticLogLevel.Info, "Beginning get current marketInfo.");
            // Only the first call derives a market; later calls return the cached value until
            // SetCurrentMarket changes it.
            if (currentMarketInfo != null)
            {
                classLogger.GetCurrentMarketInfoStop();
                return currentMarketInfo;
            }

            var language = new Language(GlobalizationPreferences.Languages[0]);
            var location = new GeographicRegion(GlobalizationPreferences.HomeGeographicRegion);
            var derivedMarketInfo = DeriveDefaultMarket(language, location);
            // Reference comparison: only the singleton itself triggers the en-US retry, not
            // another instance that formats as "row".
            if (derivedMarketInfo == MarketInfo.DefaultMarket)
            {
                language = new Language("en-US");
                derivedMarketInfo =  DeriveDefaultMarket(language, location);
            }

            currentMarketInfo = derivedMarketInfo;
            classLogger.GetCurrentMarketInfoStop();
            return derivedMarketInfo;
        }

        /// <summary>
        /// Derives the default market from the provided language and location.
        /// </summary>
        /// <param name="language">target language</param>
        /// <param name="location">target location</param>
        /// <returns>The default market object if matching exactly to the language/region provided. 
        /// Otherwise the method fallbacks to first language match or the global market.</returns>
        public static MarketInfo DeriveDefaultMarket(Language language, GeographicRegion location)
        {
            var matchingMarket = new MarketInfo(language, location);
            MarketInfo marketInfo;

            // Check for CN variant specifically. There's a specific rule that applies to these, and we need to move
            // markets that are potentially in the incorrect vareint for this location, which wouldn't caught by the 
            // logic from the `if` statement below.
            bool isChineseVariantSpecialCase = false;
            // && binds tighter than ||, so this is (zh-hant and CN) or (zh-hans and TW, MO or HK).
            if (language.LanguageTag.Equals("zh-hant", StringComparison.OrdinalIgnoreCase) &&
                location.CodeTwoLetter.Equals("cn", StringComparison.OrdinalIgnoreCase) ||
                language.LanguageTag.Equals("zh-hans", StringComparison.OrdinalIgnoreCase) &&
                (location.CodeTwoLetter.Equals("tw", StringComparison.OrdinalIgnoreCase) ||
                 location.CodeTwoLetter.Equals("mo", StringComparison.OrdinalIgnoreCase) ||
                 location.CodeTwoLetter.Equals("hk", StringComparison.OrdinalIgnoreCase)))
            {
                isChineseVariantSpecialCase = true;
            }

            // Check for market preferences based on AppEx logic
            var matchingLocationMarkets = GetMarketListByLocation(location.CodeTwoLetter);
            // An exact language-and-location match is accepted only when the pair is not a
            // mismatched Chinese script, which is always sent to the language fallback.
            if (!isChineseVariantSpecialCase && matchingLocationMarkets.Any(market => market.Equals(matchingMarket.ValueAsString, StringComparison.OrdinalIgnoreCase)))
            {
                marketInfo = matchingMarket;
            }
            else
            {
                var matchingLanguageMarkets = GetMarketListByLanguage(language.LanguageTag);
                // The first market listed for the language becomes the fallback, so list order
                // decides the result.
                string firstMatchingMarketByLanguage = matchingLanguageMarkets.FirstOrDefault();
                if (firstMatchingMarketByLanguage == null)
                {
                    marketInfo = MarketInfo.DefaultMarket;
                }
                else
                {
                    marketInfo = MarketInfo.Parse(firstMatchingMarketByLanguage);
                }
            }

            return marketInfo;
        }

        /// <summary>
        /// Returns top language from GlobalizationPreferences.Languages
        /// </summary>
        /// <returns>top language from system</returns>
        internal static string GetTopSystemLanguageString()
        {
            var systemDefaultLanguage = GlobalizationPreferences.Languages.First();

            return systemDefaultLanguage;
        }

        /// <summary>
        /// Gets qualified system language string, e.g. zh-HK.
        /// </summary>
        /// <returns>qualified system language string</returns>
        public static string GetQualifiedLanguageString()
        {
            // Returns DisplayName, the whole culture name; GetRegionsList looks markets up by
            // LanguageTag instead.
            return GetQualifiedLanguage().DisplayName;
        }

        public static Language GetQualifiedLanguage()
        {
            var uiLanguage = new Language(Thread.CurrentThread.CurrentUICulture.Name);
            return uiLanguage;
        }

        /// <summary>
        /// Gets the location of current device using IP address lookup service and stores the value in isolated storage.
        /// A stored location that is less than one day old is returned without querying the service.
        /// </summary>
        /// <returns>location.</returns>
        public static IAsyncOperation<string> GetLocationFromServerAsync()
        {
            return AsyncInfo.Run<string>(async cancellationToken =>
            {
                classLogger.Write(DiagnosticLogLevel.Info, "Beginning location lookup.");

                string locationName = null;
                DateTime lastLookup;
                // The stamp is written with DateTime.UtcNow.ToString() and read back with
                // TryParse, both using the current culture, so a culture change can make it
                // unreadable and force a fresh lookup.
                if (IsolatedStorageSettings.ApplicationSettings.TryGetValue(lastLocationLookupTimeStampKey, out string lastLocationLookupTimeStamp) &&
                    DateTime.TryParse(lastLocationLookupTimeStamp, out lastLookup) && lastLookup.AddDays(1) >= DateTime.UtcNow)
                {
                    // Found stored location and it hasn't passed the expiration date, return it. Otherwise, go query the service.
                    IsolatedStorageSettings.ApplicationSettings.TryGetValue(locationLookupKey, out locationName);
                    classLogger.WriteVerboseDelegate(() => string.Format(CultureInfo.InvariantCulture,
                        "Current time is {0} (UTC). Last location lookup happened at {1} (UTC). Next location lookup will happen after {2} (UTC). The stored location is '{3}'.",
                        DateTime.UtcNow.ToString(), lastLookup.ToString(), lastLookup.AddDays(1).ToString(), locationName ?? string.Empty));
                }

                // No stored location, or the stored location has expired. Query the service.
                if (string.IsNullOrWhiteSpace(locationName))
                {
                    classLogger.WriteNetworkDownloadStart(locationLookupUrl);
                    try
                    {
                        using (var httpClient = new HttpClient())
                        {
                            // A timeout surfaces as TaskCanceledException, which is caught below.
                            httpClient.Timeout = new TimeSpan(0, 0, 5); // 5 seconds timeout for job.
                            HttpResponseMessage response = await httpClient.GetAsync(locationLookupUrl, cancellationToken);
                            if (response == null)
                            {
                                classLogger.Write(DiagnosticLogLevel.Warning, "Failed to retrieve location. No response.");
                            }
                            else if (response.IsSuccessStatusCode)
                            {
                                locationName = await response.Content.ReadAsStringAsync();
                                if (string.IsNullOrWhiteSpace(locationName))
                                {
                                    classLogger.WriteWarningDelegate(() => string.Format(CultureInfo.InvariantCulture, "No location retrieved. Reason: {0}", response.ReasonPhrase));
                                }
                                else
                                {
                                    locationName = locationName.Trim();
                                    // Stored lower-cased, so a cached result differs in case from
                                    // a fresh one returned in the same call.
                                    IsolatedStorageSettings.ApplicationSettings[locationLookupKey] = locationName.ToLowerInvariant();
                                    // Written only after a non-empty reply, so failed lookups
                                    // never refresh the one-day window.
                                    IsolatedStorageSettings.ApplicationSettings[lastLocationLookupTimeStampKey] = DateTime.UtcNow.ToString();
                                    classLogger.WriteVerboseDelegate(() => string.Format(CultureInfo.InvariantCulture,
                                        "Location lookup returned '{0}' at {1} (UTC).", locationName, IsolatedStorageSettings.ApplicationSettings[lastLocationLookupTimeStampKey]));
                                }
                            }
                            else
                            {
                                classLogger.WriteWarningDelegate(() => string.Format(CultureInfo.InvariantCulture, "Failed to retrieve location. Reason: {0}", response.ReasonPhrase));
                            }
                        }
                    }
                    catch (WebException e)
                    {
                        classLogger.WriteExceptionDelegate(() => string.Format(CultureInfo.InvariantCulture, "Location lookup failed. WebException: {0}", e.Message));
                    }
                    catch (HttpRequestException e)
                    {
                        classLogger.WriteExceptionDelegate(() => string.Format(CultureInfo.InvariantCulture, "Location lookup failed. HttpRequestException: {0}", e.Message));
                    }
                    catch (TaskCanceledException e)
                    {
                      classLogger.WriteExceptionDelegate(() => string.Format(CultureInfo.InvariantCulture, "Location lookup failed. TaskCanceledException: {0}", e.Message));
                    }

                    // Reached on success and after the caught exceptions; other exception types
                    // skip it and propagate.
                    classLogger.WriteNetworkDownloadStop(locationLookupUrl);
                }

                classLogger.Write(DiagnosticLogLevel.Info, "Finished location lookup.");
                // May be null when there is no cache, the request fails or the reply is empty.
                return locationName;
            });
        }

        internal static bool IsFeatureEnabled(string featureId)
        {
            foreach (Feature f in ConfigurationManager.Manifest.Features)
            {
                // Feature ids match without regard to case; the first match decides, and an
                // unknown id means disabled.
                if (String.Compare(f.Id, featureId, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return (f.IsEnabled);
                }
            }

            return false;
        }

        /// <summary>
        /// Overrides the target language + market in the globalization component. This operation 
        /// will override the primary language and is generally not suggested to call. 
        /// </summary>
        /// <remarks>
        /// Note this should not be used by Windows Phone apps or the global one-off factory code
        /// as it will not load factories based on the override language correctly. 
        /// </remarks>
        /// <param name="language">language to use</param>
        /// <param name="locations">markets to use with that language</param>
        public static void OverrideLanguageMarket(string language, string locations)
        {
            var marketsTemp = supportedMarketsLazy.Value;
            // Changes the shared instance behind the Lazy, so every later lookup sees the
            // override.
            supportedMarketsLazy.Value.OverrideLanguageMarket(language, locations);
        }
    }
}
