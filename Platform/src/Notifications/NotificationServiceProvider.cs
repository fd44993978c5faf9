/*
 * Keeps a push channel URI registered with a REST notification service and records what was
 * registered in IsolatedStorageSettings.ApplicationSettings. The stored values are the
 * registration token, the channel URI, the market, the version and the date of the last refresh.
 * RegisterOrRefresh compares that stored state with the current market, version and URI to choose
 * between doing nothing, creating, refreshing, or deleting and then recreating. Each request goes
 * through ExecuteNotificationServiceCommand, which adds the shared query parameters and sends the
 * request through the base NetworkProvider. A single instance is handed out by
 * CreateNotificationServiceProvider, and the settings it reads outlive the process.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Platform.Networking;

namespace Platform.Notifications
{
    internal class NotificationServiceProvider : NetworkProvider, INotificationServiceProvider
    {
        #region Data members

        /// <summary>
        /// Keys into ApplicationSettings that together describe the last registration that
        /// succeeded.
        /// </summary>
        private const string NotificationServiceProviderToken = "IsoNotificationServiceProviderToken";
        private const string NotificationServiceHttpChannelUri = "IsoNotificationServiceHttpChannelUri";
        private const string NotificationServiceProviderMarket = "IsoNotificationServiceProviderMarket";
        private const string NotificationServiceProviderVersion = "IsoNotificationServiceProviderVersion";
        private const string NotificationServiceDateLastRefresh = "IsoNotificationServiceDateLastRefresh";

        /// <summary>
        /// A registration is refreshed once its stored date is more than this many days old, so 5.5
        /// days triggers a refresh and exactly 5 does not.
        /// </summary>
        private const int DaysBeforeRefreshRequired = 5;

        /// <summary>
        /// The shared instance returned by CreateNotificationServiceProvider.
        /// </summary>
        private static INotificationServiceProvider provider;

        private static readonly string TagPrefix = "wp:" + NotificationManager.PushNotificationChannelName;
        #endregion

        #region Constructors

        /// <summary>
        /// Builds the instance only when none exists yet, so the version, app and market from the
        /// first call stay in effect and the arguments of later calls are ignored.
        /// </summary>
        public static INotificationServiceProvider CreateNotificationServiceProvider(string version, string app, string market)
        {
            INotificationServiceProvider localProvider = provider;

            if (localProvider == null)
            {
                localProvider = new NotificationServiceProvider()
                {
                    NotificationServiceVersion = version,
                    App = app,
                    Market = market,
                    ConfigQueryService = new QueryService("NotificationRESTService")
                };

                provider = localProvider;
            }

            return localProvider;
        }

        #endregion

        #region Public members

        /// <summary>
        /// Example: with no stored token, a new registration is created. If the stored market
        /// differs from Market, the old registration is deleted and a new one is created, whatever
        /// the delete returned. If the URI matches and the last refresh was two days ago, nothing
        /// is sent and the result is true.
        /// </summary>
        public async Task<bool> RegisterOrRefresh(string uri)
        {
            bool toReturn = false;
            RegistrationTypeRequired regTypeRequired = GetRegistrationTypeRequired(uri);

            if (regTypeRequired == RegistrationTypeRequired.DeleteExistingCreateNew)
            {
                await DeleteExistingRegistration();
            }

            if (regTypeRequired == RegistrationTypeRequired.CreateNew ||
                regTypeRequired == RegistrationTypeRequired.DeleteExistingCreateNew)
            {
                toReturn = await CreateNewRegistration(uri);
            }
            else if (regTypeRequired == RegistrationTypeRequired.RefreshUri)
            {
                toReturn = await RefreshRegistration(uri);
            }
            else if (regTypeRequired == RegistrationTypeRequired.None)
            {
                toReturn = true;
            }

            return toReturn;
        }

        /// <summary>
        /// Returns false without any request when no token is stored. Otherwise it returns the
        /// result of the DELETE, which also clears all persisted keys.
        /// </summary>
        public async Task<bool> DeleteExistingRegistration()
        {
            bool isDeleted = false;
            if (IsolatedStorageSettings.ApplicationSettings.Contains(NotificationServiceProviderToken))
            {
                string regId = IsolatedStorageSettings.ApplicationSettings[NotificationServiceProviderToken].ToString();
                isDeleted = await DeleteRegistration(regId);
            }

            return isDeleted;
        }

        #endregion

        #region Private members

        #region properties

        public QueryService ConfigQueryService { get; set; }

        public string NotificationServiceVersion { get; set; }

        public string App { get; set; }

        public string Market { get; set; }

        #endregion

        #region methods
        /// <summary>
        /// AddCommonParams adds its keys to the caller's dictionary with Dictionary.Add, so the
        /// dictionary must not already hold command, app, ver or mkt, or Add throws.
        /// </summary>
        private async Task<DataProviderResponse> ExecuteNotificationServiceCommand(string command,
           string requestType,
           string postRequestPayload,
           Dictionary<string, string> urlParameters)
        {
            AddCommonParams(urlParameters, command);

            DataProviderRequest request = new DataProviderRequest
            {
                Type = requestType,
                PostRequestPayload = postRequestPayload,
                Url = ConfigQueryService.GetUrl(urlParameters)
            };

            return await base.GetProviderResponseAsync(request);
        }

        /// <summary>
        /// The stored version and market take priority over the properties. A DELETE sent after the
        /// market changed therefore carries the market the existing registration was made with.
        /// </summary>
        private void AddCommonParams(Dictionary<string, string> urlParameters, string command)
        {
            string version = IsolatedStorageSettings.ApplicationSettings.Contains(NotificationServiceProviderVersion) ? IsolatedStorageSettings.ApplicationSettings[NotificationServiceProviderVersion] as string : NotificationServiceVersion;
            string market = IsolatedStorageSettings.ApplicationSettings.Contains(NotificationServiceProviderMarket) ? IsolatedStorageSettings.ApplicationSettings[NotificationServiceProviderMarket] as string : Market;
            urlParameters.Add("command", command);
            urlParameters.Add("app", App);
            urlParameters.Add("ver", version);
            urlParameters.Add("mkt", market);
        }

        /// <summary>
        /// A null token, URI or date leaves the stored value as it is, while market and version are
        /// always overwritten with the current properties. Save writes the change to storage.
        /// </summary>
        private void Persist(string token, string channelUri, DateTime? dateLastRefresh)
        {
            if (token != null)
            {
                IsolatedStorageSettings.ApplicationSettings[NotificationServiceProviderToken] = token;
            }

            if (dateLastRefresh != null)
            {
                IsolatedStorageSettings.ApplicationSettings[NotificationServiceDateLastRefresh] = dateLastRefresh.Value;
            }

            if (channelUri != null)
            {
                IsolatedStorageSettings.ApplicationSettings[NotificationServiceHttpChannelUri] = channelUri;
            }

            IsolatedStorageSettings.ApplicationSettings[NotificationServiceProviderMarket] = Market;
            IsolatedStorageSettings.ApplicationSettings[NotificationServiceProviderVersion] = NotificationServiceVersion;

            IsolatedStorageSettings.ApplicationSettings.Save();
        }

        /// <summary>
        /// With the token key gone, the next GetRegistrationTypeRequired returns CreateNew.
        /// </summary>
        private void RemoveAllPersistedContent()
        {
            IsolatedStorageSettings.ApplicationSettings.Remove(NotificationServiceProviderToken);
            IsolatedStorageSettings.ApplicationSettings.Remove(NotificationServiceDateLastRefresh);
            IsolatedStorageSettings.ApplicationSettings.Remove(NotificationServiceHttpChannelUri);
            IsolatedStorageSettings.ApplicationSettings.Remove(NotificationServiceProviderMarket);
            IsolatedStorageSettings.ApplicationSettings.Remove(NotificationServiceProviderVersion);
            IsolatedStorageSettings.ApplicationSettings.Save();
        }

        /// <summary>
        /// The checks run in order and the first mismatch decides the result: a missing token comes
        /// before a changed market or version, which come before a changed URI, which comes before
        /// the age check.
        /// </summary>
        private RegistrationTypeRequired GetRegistrationTypeRequired(string uri)
        {
            RegistrationTypeRequired toReturn = RegistrationTypeRequired.None;
            if (!IsolatedStorageSettings.ApplicationSettings.Contains(NotificationServiceProviderToken))
            {
                toReturn = RegistrationTypeRequired.CreateNew;
            }
            else if (!Market.Equals(IsolatedStorageSettings.ApplicationSettings[NotificationServiceProviderMarket]))
            {
                toReturn = RegistrationTypeRequired.DeleteExistingCreateNew;
            }
            else if (!NotificationServiceVersion.Equals(IsolatedStorageSettings.ApplicationSettings[NotificationServiceProviderVersion]))
            {
                toReturn = RegistrationTypeRequired.DeleteExistingCreateNew;
            }
            else if (!uri.Equals(IsolatedStorageSettings.ApplicationSettings[NotificationServiceHttpChannelUri]))
            {
                toReturn = RegistrationTypeRequired.RefreshUri;
            }
            else
            {
                // A missing date, or a stored value that is not a DateTime, makes the cast throw
                // and is treated as needing a refresh. Example: a date 6 days old gives 6 > 5, so
                // the result is RefreshUri.
                try
                {
                    DateTime dateLastRefresh = (DateTime)IsolatedStorageSettings.ApplicationSettings[NotificationServiceDateLastRefresh];
                    if ((DateTime.UtcNow - dateLastRefresh).TotalDays > DaysBeforeRefreshRequired)
                    {
                        toReturn = RegistrationTypeRequired.RefreshUri;
                    }
                }
                catch (Exception)
                {
                    toReturn = RegistrationTypeRequired.RefreshUri;
                }
            }

            return toReturn;
        }


        /// <summary>
        /// The URI is URL-encoded into the etc parameter and the body is empty. The response bytes,
        /// decoded as UTF-8, are the new registration id. An empty or missing body returns false
        /// and stores nothing.
        /// </summary>
        private async Task<bool> CreateNewRegistration(string uri)
        {
            bool isCreated = false;
            Dictionary<string, string> urlParameters = new Dictionary<string, string>();
            string postPayload = String.Format("?uri={0}",
                System.Net.HttpUtility.UrlEncode(uri));
            urlParameters.Add("etc", postPayload);
            DataProviderResponse response = await ExecuteNotificationServiceCommand("registration", "POST", string.Empty, urlParameters);

            if (response != null && response.ByteArray != null)
            {
                string regId = Encoding.UTF8.GetString(response.ByteArray, 0, response.ByteArray.Length);
                if (regId.Length > 0)
                {
                    Persist(regId, uri, DateTime.UtcNow);
                    isCreated = true;
                }
            }

            return isCreated;
        }


        /// <summary>
        /// Sends a PUT to /token?uri=... and treats only HTTP 200 as success. Passing a null token
        /// to Persist keeps the stored token and updates only the URI and the refresh date.
        /// </summary>
        private async Task<bool> RefreshRegistration(string uri)
        {
            bool isRefreshed = false;
            if (IsolatedStorageSettings.ApplicationSettings.Contains(NotificationServiceProviderToken))
            {
                string token = IsolatedStorageSettings.ApplicationSettings[NotificationServiceProviderToken].ToString();
                Dictionary<string, string> urlParameters = new Dictionary<string, string>();
                string postPayload = String.Format("/{0}?uri={1}",
                    token, System.Net.HttpUtility.UrlEncode(uri));
                urlParameters.Add("etc", postPayload);
                DataProviderResponse response = await ExecuteNotificationServiceCommand("registration", "PUT", string.Empty, urlParameters);
                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    Persist(null, uri, DateTime.UtcNow);
                    isRefreshed = true;
                }
            }

            return isRefreshed;
        }

        /// <summary>
        /// The id goes into the query without encoding. Stored content is removed whatever the
        /// response, so a failed delete still leads to a fresh registration on the next
        /// RegisterOrRefresh.
        /// </summary>
        private async Task<bool> DeleteRegistration(string regId)
        {
            bool isDeleted = false;
            Dictionary<string, string> urlParameters = new Dictionary<string, string>();
            string postPayload = String.Format("?regid={0}",
                regId);
            urlParameters.Add("etc", postPayload);
            DataProviderResponse response = await ExecuteNotificationServiceCommand("registration", "DELETE", null, urlParameters);

            if (response != null && response.StatusCode == HttpStatusCode.OK)
            {
                isDeleted = true;
            }

            RemoveAllPersistedContent();
            return isDeleted;
        }
        #endregion

        /// <summary>
        /// Enum to give information on what kind of request will be made to the notification service
        /// </summary>
        private enum RegistrationTypeRequired
        {
            /// <summary>
            /// None means the stored registration is current and no request is sent.
            /// </summary>
            None = 0,
            CreateNew,
            DeleteExistingCreateNew,
            RefreshUri
        }
        #endregion
    }
}
