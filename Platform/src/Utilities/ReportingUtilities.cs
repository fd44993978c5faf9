using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization.Json;
using Platform.Configuration;
using Platform.Globalization;
using Windows.Networking.Connectivity;

namespace Platform.Utilities
{
    /// <summary>
    /// Platform specific information for crash reporting.
    /// </summary>
    public static class ReportingUtilities
    {
        /// <summary>
        /// Gets the system info for reporting purposes such as aggregated crash dumps and Dr. Watson reports.
        /// </summary>
        /// <param name="appString">This will be filled with the FullAppInfo.</param>
        /// <param name="systemInfo">This will be filled with the platform system information.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Invalid parameter", Justification = "THIS CODE IS EXTERNAL. UGH!")]
        public static void GetSystemInfo(out string appString, out string systemInfo)
        {
            // Each field stays empty when its lookup fails, so a report string is always produced.
            var machineName = string.Empty;
            string domainName = string.Empty;
            string systemLanguage = string.Empty;
            string systemTopLanguage = string.Empty;
            string currentMarket = string.Empty;
            string marketLocation = string.Empty;

            // retrieve the FullAppInfo.
            appString = GetFullAppInfo();

            // Retrieve the system information.
            systemInfo = string.Empty;
            // systemInfo is set before the host lookup, so the architecture is kept even when that
            // lookup throws.
            try
            {
                systemInfo = "Arm";
                // Takes the first host name; an empty list throws, is swallowed, and leaves
                // machineName empty.
                machineName = NetworkInformation.GetHostNames()[0].DisplayName;
            }
            catch (System.Exception)
            {
            }

            // The market lookups share one try, so a failure leaves that value and the ones after
            // it empty.
            try
            {
                systemLanguage = Marketization.GetQualifiedLanguageString();
                systemTopLanguage = Marketization.GetTopSystemLanguageString();
                currentMarket = Marketization.GetCurrentMarket();
                marketLocation = Marketization.GetMarketLocation();
            }
            catch (System.Exception)
            {
            }

            // Fields are joined with "<br>", e.g. "Architecture: Arm<br>Machine Name: ...".
            systemInfo = string.Format(CultureInfo.InvariantCulture, s_systemInfoFormat, systemInfo, machineName, domainName, systemLanguage, systemTopLanguage, currentMarket, marketLocation);
        }

        /// <summary>
        /// Excaps a string for insertion into Xml via text-escaping.
        /// </summary>
        /// <param name="xmlString">The string to escape.</param>
        /// <returns>The escaped string.</returns>
        public static string XmlEscape(string xmlString)
        {
            // List of Character Escape Sequences Defined in the XML 1.0
            // Specification
            // &amp;    &     ampersand
            // &lt;     <     less than
            // &gt;     >     greater than
            // &quot;   "     double quotation mark
            // &apos;   '     apostrophe mark

            // Need to Escape & then Text w/Escaped Text Listed In Increasing
            // order of Size
            return xmlString.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
        }

        /// <summary>
        /// Returns the FullAppInfo _ sequence.
        /// </summary>
        /// <returns>Unique string for this particular application and version and alpha build name.</returns>
        private static string GetFullAppInfo()
        {
            var appId = string.Empty;
            try
            {
                // Any exception from the manifest leaves appId empty so the fallback below
                // applies.
                appId = Platform.Configuration.ConfigurationManager.Manifest.BingAppId;
            }
            catch (Exception)
            {
            }

            if (string.IsNullOrEmpty(appId))
            {
                // specify at least the prefix.
                appId = "PhoneApp";
            }

            string appVersion = AppPackageManifest.Version;
            string archName = "arm";
            string productId = AppPackageManifest.ProductID.ToString();

            return string.Format("{0}.{1}_{2}_{3}__{4}", ApplicationFolder, appId, appVersion, archName, productId);
        }
        #region Strings

        /// <summary>
        /// The Wsd Data Format.
        /// </summary>
        private static string s_systemInfoFormat = "Architecture: {0}<br>Machine Name: {1}<br>Domain Name: {2}<br>QualifiedLanguage: {3}<br>TopSystemLang: {4}<br>CurrentMarket: {5}<br>MarketLocation: {6}";

        [SuppressMessage("Microsoft.Design", "CA1802:UseLiteralsWhereAppropriate", Justification = "Code Is Ported from older location.")]
        private static readonly string ApplicationFolder = "Contoso";

        #endregion
    }
}
