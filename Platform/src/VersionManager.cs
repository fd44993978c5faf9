/*
 * Runs a throttled check of the app's version against a remote data source. RunVersionUpdateCheck
 * decides whether a check is due, and VersionCheckWorkItemAsync then downloads the version XML
 * through QueryService. VersionXmlDataTransformer parses that XML into a VersionXmlData inside a
 * ResponseData. CheckAndUpdateVersion copies the data source version into DataServiceManager and
 * raises a forced-update UI event when the installed app is older than the published minimum. The
 * singleton's lastVersionCheckTime is the only state carried between checks.
 */
using Platform.Configuration;
using Platform.Diagnostics;
using Platform.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.IsolatedStorage;
using System.Threading.Tasks;
using System.Xml;
using Windows.Networking.Connectivity;
using System.Xml.Linq;

namespace Platform
{
    /// <summary>
    /// Manages queued versioning requests - queues up requests filtering duplicate 
    /// requests and then launches execution when free.
    /// </summary>
    internal class VersionManager
    {
        /// <summary>
        /// Lazy creates the single instance on the first read of Instance.
        /// </summary>
        private static readonly Lazy<VersionManager> instance = new Lazy<VersionManager>(() => new VersionManager());

        /// <summary>
        /// Gets the singleton instance of the VersionManager class used to manage PlatformService operation requests.
        /// </summary>
        public static VersionManager Instance { get { return VersionManager.instance.Value; } }

        private DateTime lastVersionCheckTime;
        private static LogCategory classLogger = new LogCategory(typeof(VersionManager));

        /// <summary>
        /// Initializes a new instance of the VersionManager class.
        /// </summary>
        private VersionManager()
        {
            // MinValue makes the first interval test pass, so the first call checks right away
            // when the feature is enabled.
            this.lastVersionCheckTime = DateTime.MinValue;
        }

        /// <summary>
        /// Version check query trigger
        /// </summary>
        /// <returns></returns>
        public async Task RunVersionUpdateCheck()
        {
            // Both settings are read on every call, so configuration changes take effect on the
            // next check.
            bool informVersionStatus = ConfigurationManager.Custom.GetBool("InformUserUpdatedAppVersion", false);
            int appStoreUpdateIntervalSeconds = ConfigurationManager.Custom.GetInt32("AppStoreUpdateIntervalSeconds", 30);
            var nextWriteTime = lastVersionCheckTime.Add(new TimeSpan(0, 0, appStoreUpdateIntervalSeconds));
            // Both conditions must hold. With the default 30 seconds and a last check at 10:00:00,
            // the next check is due after 10:00:30, so a call at 10:00:20 does nothing. If the
            // flag is false, no check ever runs.
            if (informVersionStatus && nextWriteTime < DateTime.Now)
            {
                try
                {
                    await VersionCheckWorkItemAsync();
                }
                catch (Exception e)
                {
                    // Failures are logged and swallowed, so callers of RunVersionUpdateCheck never
                    // see an exception from the download.
                    classLogger.Write(DiagnosticLogLevel.Error, "Version xml download failed: " + e.Message);
                }

                // The time is recorded after both success and failure, so a failed check also
                // waits a full interval before the next try.
                lastVersionCheckTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Checks whether client app needs to be updated or not
        /// </summary>
        internal VersionUpdateUIType CheckVersionUpdate(string minVersionStr)
        {
            Version minVersion = null;
            Version appVersion = null;
            VersionUpdateUIType versionUpdateUIType = VersionUpdateUIType.None;

            // If either string fails to parse, the result stays None, and no update is forced.
            if (Version.TryParse(DataUtilities.GetAppVersionString(), out appVersion)
                && Version.TryParse(minVersionStr, out minVersion))
            {
                string temp = String.Format("Comparing Versions: Appication[{0}], MinVersion[{1}]", appVersion, minVersion);
                classLogger.Write(DiagnosticLogLevel.Info, temp);

                // System.Version compares component by component, so app 1.2.0 against minimum 1.3
                // gives ForcedUpdate. Equal or newer versions give None.
                if (appVersion.CompareTo(minVersion) < 0)
                {
                    versionUpdateUIType = VersionUpdateUIType.ForcedUpdate;
                }
            }

            return versionUpdateUIType;
        }

        private async Task VersionCheckWorkItemAsync()
        {
            QueryService qservice = new QueryService("VersionCheckDataSource");
            // A disabled source returns quietly, but the caller still records the check time.
            if (!qservice.queryServiceInfo.Enable)
            {
                classLogger.WriteInfoDelegate(() => "Version check data source is disabled so version check task will not be executed.");
                return;
            }

            var parameters = new Dictionary<string, string>();
            // These three values identify which version document the data source returns.
            parameters.Add("AppID", ConfigurationManager.Manifest.AppId.ToLower());
            parameters.Add("Market", ConfigurationManager.Instance.CurrentConfigurationFolderName);
			parameters.Add("Environment", ConfigurationManager.AzureEnvironment.ToLowerInvariant());

            var qOptions = new Platform.DataServices.QueryServiceOptions();
            // Auto-refresh and retries are off, so each due check makes one download attempt.
            qOptions.EnableAutoRefresh = false;
             qOptions.RetryCount = 0;

            IDataTransform versionTransformer = new VersionXmlDataTransformer();

            try
            {
                var responseData = await qservice.DownloadDataAsync(parameters, null, versionTransformer, qOptions);

                // The `as` cast gives null for any other type, and CheckAndUpdateVersion ignores a
                // null response.
                ResponseData response = responseData as ResponseData;
                CheckAndUpdateVersion(response);
            }
            catch (PlatformException e)
            {
                // Only PlatformException is handled here; any other exception goes up to the catch
                // in RunVersionUpdateCheck.
                classLogger.Write(DiagnosticLogLevel.Error, "Version check failed with error : " + e.Message);
            }
        }

        internal void CheckAndUpdateVersion(ResponseData response)
        {
            if (response != null && response.DataObject != null)
            {
                // The hard cast throws InvalidCastException if DataObject holds any other type.
                VersionXmlData versionData = (VersionXmlData)response.DataObject;

                // Updating Version Param for next data call
                if (!String.IsNullOrWhiteSpace(versionData.DataSourceVersion))
                {
                    // Storing VersionParam before it gets changed
                    string temp = DataServiceManager.Instance.VersionParam;

                    // The delete flag is true only when the value changed. For example, old "5"
                    // and new "6" give true, while old "5" and new "5" give false.
                    DataServiceManager.Instance.VersionParam = versionData.DataSourceVersion;
                    // Changing CacheManagerVersion will automatically clean older data source backup data
                    IsolatedStorageSettings.ApplicationSettings[CacheManager.DeleteAllCacheKey] = (temp != DataServiceManager.Instance.VersionParam);
                }
                else
                {
                    // A blank version clears VersionParam and leaves the cache-delete setting as
                    // it was.
                    DataServiceManager.Instance.VersionParam = String.Empty;
                }

                // A missing Min tag yields an empty string, which fails to parse, so no update is
                // forced.
                VersionUpdateUIType versionUpdateUIType = CheckVersionUpdate(versionData.MinVersion);

                if (versionUpdateUIType == VersionUpdateUIType.ForcedUpdate)
                {
                    // The event carries the enum code and uses the store URL as its message.
                    Process.RaisePlatformUIEvent("show_version_update_UI", new PlatformUIEvent() { Code = (int)versionUpdateUIType, Message = versionData.AppStoreUrl });
                }
            }
        }
    }

    /// <summary>
    /// Provides a singleton instance for version helpers.
    /// </summary>
    public sealed class VersionManagerUtil
    {
        /// <summary>
        /// This class holds no state, and Instance is its only member.
        /// </summary>
        private static readonly Lazy<VersionManagerUtil> instance = new Lazy<VersionManagerUtil>(() => new VersionManagerUtil());

        /// <summary>
        /// Gets the singleton instance of the VersionManagerUtil class used.
        /// </summary>
        public static VersionManagerUtil Instance { get { return VersionManagerUtil.instance.Value; } }

        /// <summary>
        /// Initializes a new instance of the VersionManagerUtil class.
        /// </summary>
        private VersionManagerUtil()
        {
        }
    }

    /// <summary>
    /// Version xml data holder
    /// </summary>
    internal class VersionXmlData
    {
        /// <summary>
        /// Min tag value
        /// </summary>
        public string MinVersion { get; set; }

        /// <summary>
        /// AppStoreUrl tag value
        /// </summary>
        public string AppStoreUrl { get; set; }

        /// <summary>
        /// DataSourceVersion tag value
        /// </summary>
        public string DataSourceVersion { get; set; }
    }

    /// <summary>
    /// Turns the raw version XML text into a ResponseData for the query service.
    /// </summary>
    class VersionXmlDataTransformer : IDataTransform
    {
        private static LogCategory classLogger = new LogCategory(typeof(VersionXmlDataTransformer));

        ResponseData IDataTransform.TransformData(string data)
        {
            ResponseData outData = new ResponseData();

            // Null or empty input returns a ResponseData whose DataObject is never set.
            if (!string.IsNullOrEmpty(data))
            {
                try
                {
                    XDocument xDoc = XDocument.Parse(data);
                    XElement root = xDoc.Root;

                    // Tags are read from the root's children, with an empty string as the fallback
                    // for each of the three.
                    var versionData = new VersionXmlData()
                    {
                        MinVersion = root.ElementValueOrDefault("Min", ""),
                        AppStoreUrl = root.ElementValueOrDefault("AppStoreUrl", ""),
                        DataSourceVersion = root.ElementValueOrDefault("DataSourceVersion", "")
                    };

                    outData.DataObject = versionData;
                }
                catch (XmlException e)
                {
                    classLogger.Write(DiagnosticLogLevel.Error, "Version xml parse failed : " + e.Message);
                    // Malformed XML is logged and returns the same unfilled ResponseData, so the
                    // download itself is not treated as failed.
                    return outData;
                }
            }
            return outData;
        }
    }
}
