using System; 
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Phone.Net.NetworkInformation;
using Windows.Foundation;
using Windows.Storage;
using Newtonsoft.Json;
using Platform.Configuration.Manifest;
using Platform.DataServices;
using Platform.Diagnostics;
using Platform.Globalization;
using Platform.Networking;
using System.Windows;

namespace Platform.Configuration
{
    /// <summary>
    /// Controls the flow and lifetime of configuration files.
    /// </summary>
    public sealed class ConfigurationManager
    {
        // Disable resharper warning: Inconsistent naming: constant name should be PascalCase
        // Rationale: Current naming is followed as per framework constants naming convention
        #pragma warning disable 3003

        /// <summary>
        /// True if we are done loading a configuration file from packaged resources or from isostore cache, else false.
        /// </summary>
        private const string PackageFileLoadedKey      = "package_file_loaded";

        /// <summary>
        /// True if we are done loading a configuration file from packaged resources or from isostore cache, else false.
        /// </summary>
        private const string CacheFileLoadedKey        = "cache_file_loaded";

        /// <summary>
        /// True if we are done loading a configuration file from packaged resources or from isostore cache, else false.
        /// </summary>
        private const string NetworkFileLoadedKey      = "network_file_loaded";

        /// <summary>
        /// Lazy loaded singleton for the ConfigurationManager
        /// </summary>
        private static readonly Lazy<Platform.Configuration.ConfigurationManager> instance = new Lazy<ConfigurationManager>(() => new ConfigurationManager());

        /// <summary>
        /// Stores the token that reflects whether a fresher version of the update file is
        /// available for returning to the client.
        /// </summary>
        private static bool? hasPendingUpdate = null;

        /// <summary>
        /// The newer copy of the configuration file to replace the existing version when
        /// the client calls the ApplyPendingUpdate method. The version will potentially
        ///  be loaded from a network response as opposed to from storage.
        /// </summary>
        internal static DictionaryConfigurationItem pendingRootItem = null;

        /// <summary>
        /// This flag allow the preview of the featured data source independently of the PreviewMode mode.
        /// </summary>
        private bool previewFeaturedDataSource;

        /// <summary>
        /// This flag represents whether app data store embargo is enabled
        /// </summary>
        private bool isEmbargoed;

        #pragma warning restore 3003

        // Log category.
        private static LogCategory classLogger = new LogCategory(typeof(ConfigurationManager));

        /// <summary>
        /// The azure environment key
        /// </summary>
        private const string AzureEnvironmentKey = "PlatformConfigurationAzureEnvironment";

        /// <summary>
        /// The default azure environment name
        /// </summary>
        private const string DefaultAzureEnvironmentName = "update";

        /// <summary>
        /// The partner data feed URL parameter key
        /// </summary>
        private const string PartnerDataFeedUrlKey = "PlatformConfigurationPartnerDataFeedUrl";

        /// <summary>
        /// The cached market string used for editorial content
        /// </summary>
        private static string marketStringForEditorial = string.Empty;

        /// <summary>
        /// The preview mode's previous configuration.
        /// </summary>
        private const string PreviousConfigurationKey = "PlatformConfigurationPreviousMarket";

        /// <summary>
        /// Tracks private object to be used for locks.
        /// </summary>
        private object objectLock = new object();

        /// <summary>
        /// The root configuration item for this application 
        /// </summary>
        internal DictionaryConfigurationItem rootItem;

        /// <summary>
        /// The manifest info loaded from configuration file
        /// </summary>
        private AppManifest manifest;

        /// <summary>
        /// Tracks whether LoadConfigurationFileAsync has succeeded.
        /// </summary>
        private bool loadAsyncCalled;

        /// <summary>
        /// Tracks whether the network status change has already been handled.
        /// </summary>
        private bool networkStatusChangeHandled;

        /// <summary>
        /// Initializes the <see cref="ConfigurationManager"/> class.
        /// </summary>
        private ConfigurationManager()
        {
            DeviceNetworkInformation.NetworkAvailabilityChanged += this.OnNetworkStatusChanged;
        }

        #region Public Properties

        /// <summary>
        /// Gets the current configuration folder name.
        /// </summary>
        public string CurrentConfigurationFolderName { get; private set; }

        /// <summary>
        /// Gets the name of the configuration folder of the current market.
        /// </summary>
        public string CurrentMarketConfigurationFolderName { get; private set; }

        /// <summary>
        /// Gets the name of the configuration folder of the Physical LocationOverride.
        /// </summary>
        public string PhysicalLocationOverrideConfigurationFolderName { get; private set; }

        /// <summary>
        /// To get the physical market info data
        /// </summary>
        public static PhysicalMarketInfoUpdaterDelegate PhysicalMarketInfoUpdater { get; set; }

        /// <summary>
        /// Specifies if the app is using the preview featured data source
        /// </summary>
        public bool PreviewFeaturedDataSource
        {
            get
            {
                return this.previewFeaturedDataSource;
            }

            set
            {
                this.previewFeaturedDataSource = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this app is in embargo mode.
        /// </summary>
        public bool IsEmbargoed
        {
            get
            {
                return this.isEmbargoed;
            }

            set
            {
                this.isEmbargoed = value;
            }
        }

        /// <summary>
        /// Retrieves the applications manifest info.
        /// </summary>
        public static AppManifest Manifest
        {
            get
            {
                if (Instance.manifest == null)
                {
                    throw new PlatformException(PlatformExceptionCode.ConfigurationNotLoaded);
                }

                return Instance.manifest;
            }
        }

        /// <summary>
        /// Gets apps custom configuration dictionary.
        /// </summary>
        public static DictionaryConfigurationItem Custom
        {
            get
            {
                if (Instance.rootItem == null)
                {
                    throw new PlatformException(PlatformExceptionCode.ConfigurationNotLoaded);
                }

                return Instance.rootItem.GetDictionary("Custom");
            }
        }

        /// <summary>
        /// Gets singleton configuration manager instance.
        /// </summary>
        public static ConfigurationManager Instance
        {
            get { return instance.Value; }
        }

        #endregion Public Properties

        #region Internal Properties

        /// <summary>
        /// Gets a value indicating if configuration is initialized.
        /// </summary>
        internal bool IsInitialized
        {
            get { return rootItem != null && manifest != null; }
        }

        /// <summary>
        /// Gets or sets the update token that determines whether a fresher version of the configuration is available.
        /// </summary>
        public static bool HasPendingUpdate
        {
            get
            {
                if (!hasPendingUpdate.HasValue)
                {
                    object stored = null;

                    if (IsolatedStorageSettings.ApplicationSettings.TryGetValue("Platform_ConfigHasPendingUpdate", out stored))
                    {
                        hasPendingUpdate = (bool)stored;
                    }
                    else
                    {
                        hasPendingUpdate = false;
                    }
                }

                return hasPendingUpdate.Value;
            }

            private set
            {
                hasPendingUpdate = value;
                IsolatedStorageSettings.ApplicationSettings["Platform_ConfigHasPendingUpdate"] = value;
                IsolatedStorageSettings.ApplicationSettings[CacheManager.DeleteAllCacheKey] = value;
            }
        }

        #endregion Internal Properties

        #region Internal Methods

        /// <summary>
        /// Applies a pending update to the configuration file (i.e. swaps the local version with the pending root object).
        /// </summary>
        public void ApplyPendingUpdate()
        {
            if (pendingRootItem != null)
            {
                rootItem = pendingRootItem;
                manifest = new AppManifest(rootItem.GetDictionary("Manifest"));
                pendingRootItem = null;
                hasPendingUpdate = false;
            }
        }

        #endregion Internal Methods

        /// <summary>
        /// Returns the currently stored Azure environment value (if any).
        /// </summary>
        public static string AzureEnvironment
        {
            get
            {
                object azureEnvironment;
                if (!IsolatedStorageSettings.ApplicationSettings.TryGetValue(AzureEnvironmentKey, out azureEnvironment))
                {
                    // by default, we expect the environment name to be update
                    azureEnvironment = DefaultAzureEnvironmentName;
                }

                return azureEnvironment as string;
            }
        }

        /// <summary>
        /// Returns or sets the currently stored partner data feed url (if any)
        /// </summary>
        public static string PartnerDataFeedUrl
        {
            get
            {
                object partnerDataFeedUrl;
                if (!IsolatedStorageSettings.ApplicationSettings.TryGetValue(PartnerDataFeedUrlKey, out partnerDataFeedUrl))
                {
                    partnerDataFeedUrl = string.Empty;
                }

                return partnerDataFeedUrl as string;
            }
            set
            {
                if (String.IsNullOrWhiteSpace(value))
                {
                    IsolatedStorageSettings.ApplicationSettings.Remove(PartnerDataFeedUrlKey);
                }
                else
                {
                    IsolatedStorageSettings.ApplicationSettings[PartnerDataFeedUrlKey] = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether location lookup is enabled.
        /// </summary>
        public static bool EnableLocationLookup { get; set; }

        /// <summary>
        /// Parses the activation protocol URI.
        /// </summary>
        /// <param name="host">The host.</param>
        /// <param name="query">The query.</param>
        /// <returns><c>true</c> if the protocol activation was handled, else <c>false</c>.</returns>
        public static bool ParseActivationProtocolUri(string host, string query)
        {
            bool protocolActivation = false;

            if (host.Equals("platform", StringComparison.OrdinalIgnoreCase))
            {
                string queryParameters = query.Substring(query.IndexOf('?') + 1);
                string[] queryArguments = queryParameters.Split('&');

                foreach (string queryArgument in queryArguments)
                {
                    string[] queryParameter = queryArgument.Split('=');
                    if (queryParameter[0].Equals("azureenvironment", StringComparison.OrdinalIgnoreCase))
                    {
                        // ex: ?azureenvironment=test
                        string environment = queryParameter[1].ToLowerInvariant().Trim();
                        if (environment.Equals("test", StringComparison.OrdinalIgnoreCase))
                        {
                            IsolatedStorageSettings.ApplicationSettings[AzureEnvironmentKey] = environment;
                        }
                        else if (string.IsNullOrWhiteSpace(environment) || environment.Equals(DefaultAzureEnvironmentName, StringComparison.OrdinalIgnoreCase))
                        {
                            IsolatedStorageSettings.ApplicationSettings.Remove(AzureEnvironmentKey);
                        }
                        else
                        {
                            classLogger.WriteErrorDelegate(() =>
                            {
                                return string.Format(CultureInfo.InvariantCulture, "Invalid environment specified: {0}", environment);
                            });

                            return false;
                        }
                    }

                    if (queryParameter[0].Equals("partnerdatafeedurl", StringComparison.OrdinalIgnoreCase))
                    {
                        // ex: ?partnerdatafeedurl=<feed url>
                        string partnerDataFeedUrl = queryParameter[1].Trim();
                        if (!string.IsNullOrWhiteSpace(partnerDataFeedUrl))
                        {
                            IsolatedStorageSettings.ApplicationSettings[PartnerDataFeedUrlKey] = partnerDataFeedUrl;
                        }
                        else
                        {
                            IsolatedStorageSettings.ApplicationSettings.Remove(PartnerDataFeedUrlKey);
                        }
                    }
                }

                protocolActivation = true;
            }

            return protocolActivation;
        }

        /// <summary>
        /// Asynchronously Loads platform configuration file
        /// </summary>
        /// <returns>A task that represents the asynchronous operation.</returns>
        /// <exception cref="PlatformException">If invalid configuration.</exception>
        internal async Task LoadAsync()
        {
            if (!this.loadAsyncCalled)
            {
                this.loadAsyncCalled = true;
                classLogger.Write(DiagnosticLogLevel.Info, "Beginning configuration initialization.");

                ConfigurationManager.HasPendingUpdate = false;

                string currentMarket = Marketization.GetCurrentMarket().ToLowerInvariant();
                this.CurrentMarketConfigurationFolderName = currentMarket;
                classLogger.WriteInfoDelegate(() =>
                {
                    return string.Format(CultureInfo.InvariantCulture, "The current market is '{0}'.", currentMarket);
                });

                Task<DictionaryConfigurationItem> rootItemTask = LoadPackagedOrDownloadedConfigurationFileAsync(currentMarket);
                this.rootItem = await rootItemTask;

                if (this.rootItem == null)
                {
                    classLogger.Write(DiagnosticLogLevel.Error, "Configuration could not be loaded.");

                    throw new PlatformException(PlatformExceptionCode.InvalidConfigurationFile);
                }

                this.manifest = new AppManifest(this.rootItem.GetDictionary("Manifest"));

                classLogger.WriteInfoDelegate(() =>
                {
                    return string.Format(CultureInfo.InvariantCulture, "The application is using the configuration for '{0}'.", this.CurrentConfigurationFolderName);
                });

                classLogger.Write(DiagnosticLogLevel.Info, "Finished configuration initialization.");
            }
        }

        /// <summary>
        /// Platform will call this method to load updated configuration file. This is called once per activation.
        /// </summary>
        /// <param name="bypassCache">Whether or not to ignore cached copies and always go to the server.</param>
        public async void LoadUpdatedConfigAndNotify(bool bypassCache)
        {
            if (this.IsInitialized)
            {
                await DownloadServerFilesAsync(bypassCache);
            }     
        }

        /// <summary>
        /// Network status changed event handler
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Details of the event</param>
        private async void OnNetworkStatusChanged(object sender, NetworkNotificationEventArgs e)
        {
            if (NetworkManager.Instance.IsNetworkAvailable && !this.networkStatusChangeHandled && !Marketization.UsePhysicalLocationOnlyForMarket)
            {
                // cache API returns us the formated location which we can directly use for comparison with
                // current market's formatted location.
                var physicalMarketInfo = await Marketization.GetLocationFromServerAsync();
                string formattedLocation = physicalMarketInfo;

                if (!string.IsNullOrWhiteSpace(formattedLocation))
                {
                    lock (this.objectLock)
                    {
                        if (!this.networkStatusChangeHandled)
                        {
                            this.networkStatusChangeHandled = true;
                            DeviceNetworkInformation.NetworkAvailabilityChanged -= this.OnNetworkStatusChanged;

                            string currentMarketLocation = Marketization.GetLocationFromMarket(Marketization.GetCurrentMarket()) ?? string.Empty;
                            if (string.Compare(formattedLocation, currentMarketLocation, StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                classLogger.Write(DiagnosticLogLevel.Info, string.Format("Current market location{0} != actual location{1}", currentMarketLocation, formattedLocation));
                            }
                        }
                    }
                }
            }
        }

        #region Private Methods

        /// <summary>
        /// Configuration has pending features configuration update flag.
        /// </summary>
        public bool HasPendingFeaturesConfigUpdate { get; set; }

        /// <summary>
        /// Data Transforms for features configuration, where it sets the pending features configuration flag as required
        /// </summary>
        private class FeaturesConfigurationValidator : IDataObjectTransformer
        {
            /// <summary>
            /// Data transform for a data source
            /// </summary>
            /// <param name="data">data</param>
            /// <returns>
            /// transformed object
            /// </returns>
            public ResponseData Transform(TransformerData data)
            {
                if (data.Source == InputSource.Network)
                {
                    ConfigurationManager.Instance.HasPendingFeaturesConfigUpdate = true;
                }

                return new ResponseData { DataByteArray = data.ByteArray, ResponseFailed = false };
            }

            public ResponseData TransformData(string data)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Returns the FeaturesConfigurationDataSource from the manifest, using the first anonymous download source, if it exists
        /// </summary>
        private static DataSource FeaturesConfigurationDataSource
        {
            get
            {
                foreach (DataSource ds in ConfigurationManager.Manifest.DataSources)
                {
                    if (ds.Id == "FeaturesConfigurationDataSource")
                    {
                        return ds;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the lower-case market string used for editorial content, or an empty string if none is configured.
        /// </summary>
        /// <returns>The editorial market string.</returns>
        public static string GetMarketStringForEditorial()
        {
            if (string.IsNullOrWhiteSpace(marketStringForEditorial))
            {
                DictionaryConfigurationItem marketParams = Custom.GetDictionary("MarketParams");
                marketStringForEditorial = marketParams.GetString("Editorial");
                if (string.IsNullOrWhiteSpace(marketStringForEditorial))
                {
                    return marketStringForEditorial = string.Empty;
                }

                marketStringForEditorial = marketStringForEditorial.ToLowerInvariant();
            }

            return marketStringForEditorial;
        }

        /// <summary>
        /// Downloads features configuration file and fires an event to notify that the config has been updated.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation</returns>
        public IAsyncAction DownloadFeaturesConfigurationAsync()
        {
            return DownloadFeaturesConfigurationAsync(false);
        }

        /// <summary>
        /// Downloads features configuration file and fires an event to notify that the config has been updated.
        /// </summary>
        /// <param name="bypassCache">If true, bypasses cache and fetch from server</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        internal IAsyncAction DownloadFeaturesConfigurationAsync(bool bypassCache)
        {
            return AsyncInfo.Run(async cancellationToken =>
            {
                await this.DownloadFeaturesSourcesConfigurationAsync(bypassCache);

                if (!string.IsNullOrWhiteSpace(ActiveRegion))
                {
                    await this.DownloadFeaturesNavbarItemsConfigurationAsync(bypassCache);
                }
            });
        }

        /// <summary>
        /// Downloads the features configuration file.
        /// </summary>
        /// <param name="bypassCache">bypasses cache and connects to the server if true</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        private IAsyncAction DownloadFeaturesSourcesConfigurationAsync(bool bypassCache)
        {
            return AsyncInfo.Run(async cancellationToken =>
            {
                if (this.IsInitialized)
                {
                    var urlParameters = new Dictionary<string, string>();

                    classLogger.Write(DiagnosticLogLevel.Info, "Beginning features configuration download.");
                    DataSource ds = ConfigurationManager.FeaturesConfigurationDataSource;
                    if (!string.IsNullOrWhiteSpace(ConfigurationManager.PartnerDataFeedUrl))
                    {
                        // see if we should use the full url override data source
                        ds = ConfigurationManager.Manifest.DataSources.Where(x => x.Id == "FeaturesConfigurationFullUrlDataSource").First();
                        urlParameters["url"] = ConfigurationManager.PartnerDataFeedUrl;
                    }

                    if (ds != null)
                    {
                        if (!ds.Enable)
                        {
                            classLogger.Write(DiagnosticLogLevel.Info, "Features Configuration data source is disabled so DownloadFeaturesConfigurationAsync task will not be executed.");
                            return;
                        }

                        var queryService = new QueryService(ds.Id);

                        try
                        {
                            urlParameters["previewparams"] = "";
                            urlParameters["AppID"] = this.manifest.AppId.ToLowerInvariant();

                            var editorial = ConfigurationManager.GetMarketStringForEditorial();
                            if (string.IsNullOrWhiteSpace(editorial))
                            {
                                return;
                            }

                            urlParameters["Market"] = editorial;                                                                                

                            var queryServiceOptions = new QueryServiceOptions
                            {
                                BypassCache = bypassCache,
                                NetworkTimeoutInSeconds = 30,
                                FailWithException = true,
                                CustomCacheKey = this.CurrentConfigurationFolderName + "-" + "Features",
                                UseCompatDataModel = true,
                                EnableAutoRefresh = false,
                                HonorServerExpiryTime = true
                            };

                            var analyser = new ConfigurationManager.FeaturesConfigurationValidator();

                            await queryService.DownloadDataAsync(urlParameters, null, analyser, queryServiceOptions);
                            classLogger.WriteVerboseDelegate(() =>
                            {
                                return string.Format(CultureInfo.InvariantCulture, "Features Configuration file cached for URL: {0}", queryService.GetUrl(urlParameters));
                            });
                        }
                        catch (PlatformException)
                        {
                            classLogger.WriteInfoDelegate(() =>
                            {
                                return string.Format(CultureInfo.InvariantCulture, "No features config file update available for '{0}'.", this.CurrentConfigurationFolderName);
                            });
                        }
                        catch (TaskCanceledException)
                        {
                            classLogger.WriteInfoDelegate(() =>
                            {
                                return string.Format(CultureInfo.InvariantCulture, "Task canceled for config file update available for '{0}'.", this.CurrentConfigurationFolderName);
                            });
                        }
                    }

                    classLogger.Write(DiagnosticLogLevel.Info, "Finished features configuration download.");
                }
            });
        }

        /// <summary>
        /// Downloads the features configuration file for the navbar. If the region isn't found returns back
        /// the non-region based nav bar items.
        /// </summary>
        /// <param name="bypassCache">bypasses cache and connects to the server if true</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        private IAsyncAction DownloadFeaturesNavbarItemsConfigurationAsync(bool bypassCache)
        {
            return AsyncInfo.Run(async cancellationToken =>
            {
                var region = ConfigurationManager.ActiveRegion;

                if (this.IsInitialized && !string.IsNullOrWhiteSpace(region))
                {
                    var urlParameters = new Dictionary<string, string>();

                    classLogger.Write(DiagnosticLogLevel.Info, "Beginning features configuration download.");
                    DataSource ds = ConfigurationManager.RegionalFeaturesConfigurationDataSource;
                    if (!string.IsNullOrWhiteSpace(ConfigurationManager.PartnerDataFeedUrl))
                    {
                        // see if we should use the full url override data source
                        ds = ConfigurationManager.Manifest.DataSources.Where(x => x.Id == "FeaturesConfigurationFullUrlDataSource").First();
                        urlParameters["url"] = ConfigurationManager.PartnerDataFeedUrl;
                    }

                    if (ds != null)
                    {
                        if (!ds.Enable)
                        {
                            classLogger.Write(DiagnosticLogLevel.Info, "Regional Features Configuration data source is disabled so DownloadFeaturesConfigurationAsync task will not be executed.");
                            return;
                        }

                        var queryService = new QueryService(ds.Id);

                        try
                        {
                            urlParameters["previewparams"] = "";
                            urlParameters["AppID"] = this.manifest.AppId.ToLowerInvariant();

                            var editorial = ConfigurationManager.GetMarketStringForEditorial();
                            if (string.IsNullOrWhiteSpace(editorial))
                            {
                                return;
                            }

                            urlParameters["Market"] = editorial;                                                                                

                            var queryServiceOptions = new QueryServiceOptions
                            {
                                BypassCache = bypassCache,
                                NetworkTimeoutInSeconds = 30,
                                FailWithException = true,
                                CustomCacheKey = this.CurrentConfigurationFolderName + "-" + "NavBarItems" + "-" + region,
                                UseCompatDataModel = true,
                                EnableAutoRefresh = false,
                                HonorServerExpiryTime = true
                            };

                            var analyser = new ConfigurationManager.FeaturesConfigurationValidator();

                            bool cacheSuccess = false;
                            try
                            {
                                urlParameters["region"] = "-" + region;
                                await queryService.DownloadDataAsync(urlParameters, null, analyser, queryServiceOptions);
                                cacheSuccess = true;
                            }
                            catch (PlatformException e)
                            {
                                if (e.ExceptionCode == PlatformExceptionCode.CachedDataAvailable)
                                {
                                    // even though there was an exception, data is already cached.
                                    // so set the flag accordingly.
                                    cacheSuccess = true;
                                }
                                else
                                {
                                    classLogger.WriteInfoDelegate(() =>
                                    {
                                        return string.Format(CultureInfo.InvariantCulture, "No navbar features config file update available for '{0}' falling back to non-region specific.", this.CurrentConfigurationFolderName);
                                    });
                                }
                            }

                            if (!cacheSuccess)
                            {
                                urlParameters["region"] = "";
                                await queryService.DownloadDataAsync(urlParameters, null, analyser, queryServiceOptions);
                            }

                            classLogger.WriteVerboseDelegate(() =>
                            {
                                return string.Format(CultureInfo.InvariantCulture, "Regional Features Configuration file cached for URL: {0}", queryService.GetUrl(urlParameters));
                            });
                        }
                        catch (PlatformException)
                        {
                            classLogger.WriteInfoDelegate(() =>
                            {
                                return string.Format(CultureInfo.InvariantCulture, "No Regional features config file update available for '{0}'.", this.CurrentConfigurationFolderName);
                            });
                        }
                        catch (TaskCanceledException)
                        {
                            classLogger.WriteInfoDelegate(() =>
                            {
                                return string.Format(CultureInfo.InvariantCulture, "Task canceled for Regional features config file update available for '{0}'.", this.CurrentConfigurationFolderName);
                            });
                        }
                    }

                    classLogger.Write(DiagnosticLogLevel.Info, "Finished features configuration download.");
                }
            });
        }

        /// <summary>
        /// Gets the active region stored for the current market.
        /// </summary>
        /// <returns>The active region, or null if none is stored.</returns>
        private static string ActiveRegion
        {
            get
            {
                var currentMarket = Marketization.GetCurrentMarket().ToLowerInvariant();
                var key = "LocalPano" + "_" + currentMarket + "_" + "ActiveRegion";

                object activeRegion = null;
                if (IsolatedStorageSettings.ApplicationSettings.TryGetValue(key, out activeRegion))
                {
                    return activeRegion as string;
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the RegionalFeaturesConfigurationDataSource from the manifest, using the first anonymous download source, if it exists
        /// </summary>
        private static DataSource RegionalFeaturesConfigurationDataSource
        {
            get
            {
                foreach (DataSource ds in ConfigurationManager.Manifest.DataSources)
                {
                    if (ds.Id == "RegionalFeaturesConfigurationDataSource")
                    {
                        return ds;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Download new configuration from the server into the isostore cache.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation</returns>
        internal Task DownloadServerFilesAsync()
        {
            return DownloadServerFilesAsync(false);
        }

        /// <summary>
        /// Download new configuration from the server into the isostore cache.
        /// </summary>
        /// <param name="bypassCache">Indicates whether or not to bypass the cache.</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        internal async Task DownloadServerFilesAsync(bool bypassCache)
        {
            if (IsInitialized)
            {
                //// Platform will also initially load a file and opportunistically try to load another file from network.
                classLogger.Write(DiagnosticLogLevel.Info, "Beginning configuration download.");

                DataSource ds = this.ConfigurationDataSource;
                if (ds != null)
                {
                    if (!ds.Enable)
                    {
                        classLogger.Write(DiagnosticLogLevel.Info, "Configuration data source is disabled so DownloadServerFilesAsync task will not be executed.");
                        return;
                    }

                    //// When the default market is loaded, also download the physical market
                    if (string.Compare(this.CurrentConfigurationFolderName, MarketInfo.DefaultMarket.ValueAsString, StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        await DownloadServerFileAsync(ds, this.CurrentMarketConfigurationFolderName, bypassCache);
                    }

                    //// Now configure based on the market we want to load for this client
                    await DownloadServerFileAsync(ds, this.CurrentConfigurationFolderName, bypassCache);
                }

                classLogger.Write(DiagnosticLogLevel.Info, "Finished configuration download.");
            }
        }

        /// <summary>
        /// General method for downloading a configuration file.
        /// </summary>
        /// <param name="dataSource"> the data source </param>
        /// <param name="configurationFolderName"> the folder name configuration folder name for the source</param>
        /// <param name="bypassCache"> bypasses cache and connects to the server if true</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        private async Task DownloadServerFileAsync(DataSource dataSource, string configurationFolderName, bool bypassCache)
        {
            var queryService = new QueryService(dataSource.Id);
            
            var urlParameters = new Dictionary<string, string>();    

            try
            {
                urlParameters["AppID"] = this.manifest.AppId.ToLowerInvariant();

                // configuration native market input
                urlParameters["Market"] = configurationFolderName.ToLowerInvariant();

                // configuration native environment input
                urlParameters["Environment"] = AzureEnvironment.ToLowerInvariant();

                var queryServiceOptions = new QueryServiceOptions
                            {
                                BypassCache = bypassCache,
                                NetworkTimeoutInSeconds = 30,
                                FailWithException = true,
                                CustomCacheKey = configurationFolderName.ToLowerInvariant(),
                                UseCompatDataModel = true,
                                EnableAutoRefresh = false
                            };

                var analyser = new ConfigurationManager.ConfigurationValidator();

                await queryService.DownloadDataAsync(urlParameters, null, analyser, queryServiceOptions);

                classLogger.WriteVerboseDelegate(() =>
                {
                    return string.Format(CultureInfo.InvariantCulture, "Configuration file cached for URL: {0}", queryService.GetUrl(urlParameters));
                });
            }
            catch (PlatformException)
            {
                classLogger.WriteInfoDelegate(() =>
                {
                    return string.Format(CultureInfo.InvariantCulture, "No configuration file update available for '{0}'.", configurationFolderName);
                });
            }
            catch (TaskCanceledException)
            {
                classLogger.WriteInfoDelegate(() =>
                {
                    return string.Format(CultureInfo.InvariantCulture, "Task canceled configuration file update available for '{0}'.", configurationFolderName);
                });
            }
        }

        /// <summary>
        /// Loads a configuration file. First tries to extract the file from the resources packaged with the application. Failing
        /// that, it tries to load from isostorage cache.
        /// </summary>
        /// <param name="configurationFolderName">A folder name (i.e. 'en-us', or 'row' for instance)</param>
        /// <param name="enableFallback">Whether or not to try to fall back to a lesser configuration file if invariant is not found.</param>
        /// <returns>A Task that represents the asynchronous operation.</returns>
        /// <exception cref="PlatformException">If configuration could not be loaded</exception>
        internal Task<DictionaryConfigurationItem> LoadPackagedOrDownloadedConfigurationFileAsync(string configurationFolderName, bool enableFallback = true)
        {
            return Task.Run(async () =>
            {
                classLogger.Write(DiagnosticLogLevel.Info, string.Format(
                    CultureInfo.InvariantCulture,
                    "Beginning loading packaged or downloaded configuration file for market '{0}'.",
                    configurationFolderName));

                BinaryConfigurationFileItem binaryRootItem = null;

                ICache cache = CacheManager.Instance.GetCacheById(CacheManager.ConfigurationCacheId);
                if (Process.Instance.IsVersionUpdate())
                {
                    await cache.DeleteAllEntries();
                }

                IConfigurationLoader loader = ConfigurationLoaderFactory.GetConfigurationLoader(
                    configurationFolderName,
                    enableFallback ? "row" : string.Empty,
                    cache);

                binaryRootItem = await loader.LoadAsync();
                this.CurrentConfigurationFolderName = loader.MarketLoaded;

                DictionaryConfigurationItem rootItem = null;
                classLogger.ConfigurationDeserializeStart();
                rootItem = (DictionaryConfigurationItem)BinaryConfigurationFileItem.CreateConfigurationItem(binaryRootItem);
                classLogger.ConfigurationDeserializeStop();

                ConfigurationManager.PreviousConfiguration = configurationFolderName;

                classLogger.Write(DiagnosticLogLevel.Info, string.Format(
                    CultureInfo.InvariantCulture,
                    "Finished loading packaged or downloaded configuration file for market '{0}'.",
                    configurationFolderName));

                return rootItem;
            });
        }

        /// <summary>
        /// Returns the ConfigurationDataSource from the manifest, using the first anonymous download source, if it exists
        /// </summary>
        internal DataSource ConfigurationDataSource
        {
            get
            {
                foreach (DataSource ds in ConfigurationManager.Manifest.DataSources)
                {
                    if (ds.Id == "ConfigurationDataSource")
                    {
                        return ds;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Gets or sets the market of the previously loaded configuration.
        /// </summary>
        private static string PreviousConfiguration
        {
            get
            {
                object previousConfiguration;
                if (!IsolatedStorageSettings.ApplicationSettings.TryGetValue(PreviousConfigurationKey, out previousConfiguration))
                {
                    // by default the current market is the previous market
                    previousConfiguration = Marketization.GetCurrentMarket().ToLowerInvariant();
                }

                return previousConfiguration as string;
            }

            set
            {
                IsolatedStorageSettings.ApplicationSettings[PreviousConfigurationKey] = value;
            }
        }

        /// <summary>
        /// Data transform for application configuration. Performs a pending update if required.
        /// </summary>
        private class ConfigurationValidator : IDataObjectTransformer
        {
            /// <summary>
            /// Data transform for a data source
            /// </summary>
            /// <param name="data">data</param>
            /// <returns>
            /// transformed object
            /// </returns>
            public ResponseData TransformData(string data)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Data transform for configuration.
            /// </summary>
            /// <param name="data">TransformerData data</param>
            /// <returns>
            /// transformed object
            /// </returns>
            public ResponseData Transform(TransformerData data)
            {
                if (data.Source == InputSource.Network)
                {
                    BinaryConfigurationFileItem binaryRootItem = BinaryConfigurationFile.Load(data.ByteArray, true);
                    if (binaryRootItem == null)
                    {
                        throw new PlatformException(PlatformExceptionCode.InvalidConfigurationFile);
                    }

                    classLogger.ConfigurationDeserializeStart();
                    pendingRootItem = (DictionaryConfigurationItem)BinaryConfigurationFileItem.CreateConfigurationItem(binaryRootItem);
                    classLogger.ConfigurationDeserializeStop();

                    ConfigurationManager.HasPendingUpdate = true;
                }

                return new ResponseData { DataByteArray = data.ByteArray, ResponseFailed = false };
            }
        }
#endregion Private Methods
    }
}
