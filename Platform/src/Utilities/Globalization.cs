using System.Globalization;

using Platform.Diagnostics;
using Platform.Globalization;

namespace Platform.Utilities
{
    /// <summary>
    /// Provides Assorted Globalization/Localization/Marketization helpers. 
    /// IMPORTANT:  Use Process.MarketInfo for Code that may run in the background
    /// so that changes to culture/market will raise public events.
    /// Use Marketization directly only when the Market is static (ie, don't 
    /// support dynamic market changes in the app).
    /// </summary>
    public static class Globalization
    {
        /// <summary>
        /// The class LogCategory.
        /// </summary>
        private static LogCategory classLogger = new LogCategory(typeof(Configuration.ConfigurationManager));

        #region Marketization Helpers

        /// <summary>
        /// Gets the market location returned by GPS.
        /// </summary>
        /// <returns>The Market.</returns>
        public static string GetMarketLocation()
        {
            return Marketization.GetMarketLocation();
        }

        /// <summary>
        /// Gets the current market (ie, UserProfile.Market.get()).
        /// </summary>
        /// <returns>The Market.</returns>
        public static string GetCurrentMarket()
        {
            // Delegates to Marketization; see the class remarks on when to use Process.MarketInfo
            // instead.
            return Marketization.GetCurrentMarket();
        }

        /// <summary>
        /// Returns a bool that indicates wether or not the feature (indicated by id) is enabled for the current market, language reduction combination.
        /// </summary>
        /// <param name="featureId">The id of the feature to determine.</param>
        /// <returns>true if the feature is enabled and false otherwise.</returns>
        public static bool IsFeatureEnabled(string featureId)
        {
            return Marketization.IsFeatureEnabled(featureId);
        }

        /// <summary>
        /// Returns a string representation of the information contained in the CultureInfo object for the current market.
        /// </summary>
        /// <returns> A String representation of the information contained in the CultureInfo object for the current market.</returns>
        public static string GetCurrentCultureInfoString()
        {
            CultureInfo cultureInfo;
            try
            {
                // The market string is used as a culture name; one the runtime does not know falls
                // back to the thread's current culture instead of throwing.
                cultureInfo = new CultureInfo(Globalization.GetCurrentMarket());
            }
            catch (CultureNotFoundException)
            {
                cultureInfo = CultureInfo.CurrentCulture;
            }

            return cultureInfo.ToString();
        }

        /// <summary>
        /// Sets the UI language.
        /// </summary>
        internal static void SetUiLanguage()
        {
            MarketInfo mi = Marketization.GetCurrentMarketInfo();

            // Does nothing when there is no market info or the override is disabled, leaving the
            // existing cultures in place.
            if (mi != null && !Marketization.DisablePrimaryLanguageOverride)
            {
                // Stays empty when neither the market value nor its language gives a name, and
                // then nothing is changed.
                string newCultureName = string.Empty;

                // The market value itself is preferred when it is a valid locale; otherwise the
                // market's language tag is used.
                if (GlobalizationPreferences.IsValidLocale(mi.ValueAsString))
                {
                    newCultureName = mi.ValueAsString;
                }
                else if (mi.Language != null)
                {
                    newCultureName = mi.Language.LanguageTag;
                }

                if (!string.IsNullOrEmpty(newCultureName))
                {
                    // Create the CultureInfo object
                    CultureInfo newCulture = null;
                    try
                    {
                        newCulture = new CultureInfo(newCultureName);
                    }
                    catch (System.Exception ex)
                    {
                        classLogger.Write(DiagnosticLogLevel.Warning, string.Format(CultureInfo.InvariantCulture, "SetCurrentMarket exception:{0}", ex.ToString()));
                        // On failure the cultures are left as they were and no event is raised.
                        return;
                    }

                    // Set this thread culture
                    System.Threading.Thread.CurrentThread.CurrentCulture = newCulture;
                    // Both culture and UI culture are set so number formatting and resource lookup
                    // agree.
                    System.Threading.Thread.CurrentThread.CurrentUICulture = newCulture;

                    // Set the default culture for all new threads (dispatcher as well)
                    CultureInfo.DefaultThreadCurrentCulture = newCulture;
                    CultureInfo.DefaultThreadCurrentUICulture = newCulture;

                    // Sends an event to all UI elements letting them know the culture was set
                    Process.RaisePlatformUIEvent("cultureChanged", new PlatformUIEvent());
                }
            }
        }
        #endregion
    }
}
