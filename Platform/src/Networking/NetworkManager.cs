using System;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using GeoIdGetter;
using Microsoft.Phone.Net.NetworkInformation;
using Platform.Configuration;
using Platform.Diagnostics;
using Newtonsoft.Json;

namespace Platform.Networking
{
    /// <summary>
    /// Networking information.
    /// </summary>
    public sealed class NetworkManager
    {
        /// <summary>
        /// Lazy creation means the first access to Instance runs UpdateNetworkStatus and subscribes
        /// to OS availability changes. The subscription lasts for the process lifetime.
        /// </summary>
        private static Lazy<NetworkManager> instance = new Lazy<NetworkManager>(() => { return new NetworkManager(); });
        private static LogCategory classLogger = new LogCategory(typeof(NetworkManager));
        private bool? updateOnlyOnWifi = null;
        public static event EventHandler<NetworkNotificationEventArgs> NetworkStatusChanged;

        private NetworkManager()
        {
            UpdateNetworkStatus();
            DeviceNetworkInformation.NetworkAvailabilityChanged += OnNetworkStatusChanged;
        }

        public static NetworkManager Instance
        {
            get
            {
                return instance.Value;
            }
        }

        /// <summary>
        /// Whether the most recent update of the network status completed successfully.
        /// </summary>
        public bool LastUpdateSuccessful { get; private set; }

        /// <summary>
        /// A boolean flag to indicate if the device network connection is available.
        /// </summary>
        public bool IsNetworkAvailable
        {
            get
            {
                // Needs three things: no embargo, an available network, and, if the Wi-Fi-only
                // preference is set, a Wi-Fi connection. For example, cellular with
                // UpdateOnlyOnWifi true reports unavailable.
                return !ConfigurationManager.Instance.IsEmbargoed &&
                        (NetworkConnectivityLevel == NetworkConnectivityLevel.InternetAccess) && (!UpdateOnlyOnWifi || IsWifi);
            }
        }

        /// <summary>
        /// A NetworkConnectivityLevel indicating the level of network access available to the device.
        /// </summary>
        public NetworkConnectivityLevel NetworkConnectivityLevel { get; private set; }
        
        /// <summary>
        /// A NetworkCostSuggestion indicating the expected cost of the network access available to the device.
        /// </summary>
        public NetworkCostSuggestion NetworkCostSuggestion { get; private set; }

        /// <summary>
        /// A setting indicating to update on wifi connection only
        /// </summary>
        public bool UpdateOnlyOnWifi
        {
            get
            {
                // Read once and cached. The stored user setting takes priority over the
                // PermissionSettings configuration default, which is false. A stored value that is
                // not a bool throws on the cast.
                if (updateOnlyOnWifi == null)
                {
                    object settingValue = null;
                    if(IsolatedStorageSettings.ApplicationSettings.TryGetValue("UpdateOnlyOnWiFi", out settingValue))
                    {
                        updateOnlyOnWifi = (bool) settingValue;
                    }
                    else
                    {
                        updateOnlyOnWifi = ConfigurationManager.Custom.GetDictionary("PermissionSettings")
                                                                        .GetBool("UpdateOnlyOnWiFi", false);
                    }
                }
                return updateOnlyOnWifi.Value;
            }
            set
            {
                // Only changes the in-memory value; nothing is written back to
                // IsolatedStorageSettings.
                updateOnlyOnWifi = value;
            }
        }

        /// <summary>
        /// A flag to calculate if the network is roaming
        /// </summary>
        public bool IsRoaming { get; private set; }

        /// <summary>
        /// A flag to calculate if the device is connected to a cellular network
        /// </summary>
        public bool IsCellular { get; private set; }

        /// <summary>
        /// A flag to calculate if the device is connected to a wifi network
        /// </summary>
        public bool IsWifi { get; private set; }

        public void UpdateWifiSetting(bool updateOnWifiOnly)
        {
            UpdateOnlyOnWifi = updateOnWifiOnly;
            // Refreshes status and raises NetworkStatusChanged with null sender and args, so
            // listeners must accept nulls.
            OnNetworkStatusChanged(null, null);
        }

        /// <summary>
        /// Updates the network status.
        /// </summary>
        public void UpdateNetworkStatus()
        {
            classLogger.Write(DiagnosticLogLevel.Info, "Beginning network status update.");

            // Reset to true at the start; only the catch below turns it false.
            LastUpdateSuccessful = true;
            try
            {
                // Set the network state to none first
                NetworkConnectivityLevel = NetworkConnectivityLevel.None;

                // Set the network state.
                NetworkConnectivityLevel = GetNetworkConnectivityLevel();

                //Set the roaming state
                IsRoaming = DeviceNetworkInformation.IsCellularDataRoamingEnabled;
                // These platform flags report whether cellular data, Wi-Fi and data roaming are
                // enabled in settings, not whether the device is currently connected through them.
                IsCellular = DeviceNetworkInformation.IsCellularDataEnabled;
                IsWifi = DeviceNetworkInformation.IsWiFiEnabled;

                LastUpdateSuccessful = true;
            
                // Roaming counts as high cost only when Wi-Fi is off. Any Wi-Fi case is Standard.
                if (IsRoaming && !IsWifi)
                {
                    NetworkCostSuggestion = NetworkCostSuggestion.HighCost;
                }
                else
                {
                    NetworkCostSuggestion = NetworkCostSuggestion.Standard;
                }
            }
            catch (Exception e)
            {
                // On failure, properties set before the exception keep their new values; the rest
                // keep values from the previous update.
                LastUpdateSuccessful = false;
                classLogger.WriteWarningDelegate(() =>
                    string.Format(CultureInfo.InvariantCulture, "Failed to update network status. Error: {0} - HRESULT: {1:X8}", e.Message, e.HResult));
            }

            classLogger.Write(DiagnosticLogLevel.Info, 
                string.Format(CultureInfo.InvariantCulture,
                    "Finished network status update. Update successful: {0} - Network connectivity level: {1} - Network cost suggestion: {2} - Wifi: {3} - Cellular: {4} - Roaming: {5}",
                    LastUpdateSuccessful, (int)NetworkConnectivityLevel, (int)NetworkCostSuggestion, IsWifi, IsCellular, IsRoaming));
        }

        /// <summary>
        /// Gets the network connectivity level present on the device.  This method derives its information from information provided by the OS.
        /// </summary>
        private NetworkConnectivityLevel GetNetworkConnectivityLevel()
        {
            NetworkConnectivityLevel networkConnectivityLevel = NetworkConnectivityLevel.None;

            // IsNetworkAvailable returns false if the user is not connected to a network 
            if (DeviceNetworkInformation.IsNetworkAvailable)
            {
                // This suggests that there's some form of network. The second criterion would be to even try to  request something on the Internet.               
                // This could also be an airports style interruption
                networkConnectivityLevel = NetworkConnectivityLevel.InternetAccess;
            }
            return networkConnectivityLevel;
        }

        /// <summary>
        /// Method to respond to network status changes and update our cached values appropriately.
        /// </summary>
        /// <param name="sender">The event sender, passed on to listeners</param>
        /// <param name="e">The event arguments, passed on to listeners</param>
        private void OnNetworkStatusChanged(object sender, NetworkNotificationEventArgs e)
        {
            UpdateNetworkStatus();

            // Listeners run on whatever thread raised the OS event; the status is already
            // refreshed by then.
            if (NetworkStatusChanged != null)
            {
                NetworkStatusChanged(sender, e);
            }
        }

        /// <summary>
        /// Get the type of the network the device is currently using
        /// </summary>
        /// <returns>The type of network </returns>
        public string GetNetworkType()
        {
            string networkType;
            if (Instance.IsNetworkAvailable)
            {
                // Cellular is checked first, so a device with both cellular and Wi-Fi enabled
                // reports "Cellular".
                if (Instance.IsCellular)
                {
                    networkType = "Cellular";
                }
                else if (Instance.IsWifi)
                {
                    networkType = "Wifi";
                }
                else
                {
                    networkType = "Other";
                }
            }
            else
            {
                networkType = "None";
            }
            return networkType;
        }
    }
}
