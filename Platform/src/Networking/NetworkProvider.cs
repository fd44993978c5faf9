namespace Platform.Networking {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using Platform;
    using Platform.Configuration;
    using Platform.DataServices;
    using Platform.Diagnostics;

    /// <summary>
    /// Implements getting data through streaming from the network.
    /// </summary>
    internal class NetworkProvider : IDataProvider {
        /// <summary>
        /// The Win 8 client request header name.
        /// </summary>
        private const string Win8ClientRequestHeaderName = "X-Client";
        /// <summary>
        /// The Win 8 client request header value.
        /// </summary>
        private static readonly string Win8ClientRequestHeaderValue = "AppexWinPhone8" + Platform.Configuration.ConfigurationManager.Manifest.AppId;
        /// <summary>
        /// The header for the application version value.
        /// </summary>
        private const string AppVersionHeaderName = "X-Client-AppVersion";
        /// <summary>
        /// The maximum number of times we'll prompt the user to authenticate.
        /// </summary>
        private const int MaxAuthAttempts = 3;
        // Note: Only one instance of this should be created if App-wide ambient credentials are to work.
        //       See: http://social.msdn.microsoft.com/Forums/en-US/winappswithnativecode/thread/ce369348-1567-4d32-8077-a64b143ddd36
        private static ManualResetEventSlim credsGate = new ManualResetEventSlim(true); // Required to be 'SLIM' otherwise callbacks are not run on the UI thread.
        private static readonly object credsGateLock = new object();
        private static CredentialCache credentials = new CredentialCache();
        private static bool userCancelledCredentials = false;
        /// <summary>
        /// There is one cookie container for every client in the process. It is created on first
        /// use.
        /// </summary>
        private static Lazy<CookieContainer> cookieContainerLazy = new Lazy<CookieContainer>();

        /// <summary>
        /// The global web proxy.
        /// </summary>
        private static IWebProxy globalWebProxy;

        /// <summary>
        /// Clients are cached per settings value. Any change to proxy, credentials, cookie use,
        /// timeout or ignorable codes therefore creates a new client, and that client is kept for
        /// the life of the process.
        /// </summary>
        private static ExDictionary<HttpClientSettings, HttpClient> httpClientCache = new ExDictionary<HttpClientSettings, HttpClient>();

        private int CurAuthAttempt;

        /// <summary>
        /// The time to wait between retries.
        /// </summary>
        private int retryDelay;

        /// <summary>
        /// The product header value.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope",
            Justification = "Calling Dispose of the header object invalidates the header for all requests.")]
        private ProductInfoHeaderValue productHeader;

        /// <summary>
        /// The version header value.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope",
            Justification = "Calling Dispose of the header object invalidates the header for all requests.")]
        private ProductInfoHeaderValue versionHeader;

        /// <summary>
        /// The class logger.
        /// </summary>
        private static LogCategory classLogger = new LogCategory(typeof(NetworkProvider));

        public NetworkProvider() {
            this.productHeader = new ProductInfoHeaderValue(Win8ClientRequestHeaderName, Win8ClientRequestHeaderValue);
            this.versionHeader = new ProductInfoHeaderValue(AppVersionHeaderName, DataUtilities.GetAppVersionString());
            this.retryDelay = Platform.Configuration.ConfigurationManager.Manifest.Networking.RetryDelay;
            this.CurAuthAttempt = 0;
        }

        /// <summary>
        /// Updates the global proxy.
        /// </summary>
        public static void UpdateGlobalProxy() {
        }

        /// <summary>
        /// Fills the given dataProviderRequest with the info about the current proxy and authentication credentials.
        /// </summary>
        /// <param name="dataProviderRequest">The data provider request.</param>
        /// <returns>The client settings.</returns>
        private HttpClientSettings GetClientSettings(DataProviderRequest dataProviderRequest) {
            var result = new HttpClientSettings();
            result.UseCookies = dataProviderRequest.UseCookies;
            result.Proxy = globalWebProxy;

            // The shared cache is used only when credentials are already stored for this proxy.
            // Otherwise default credentials apply.
            if (globalWebProxy != null && CredentialsExistForUri(globalWebProxy.GetProxy(dataProviderRequest.DestUri))) {
                result.Credentials = credentials;
            }
            else {
                result.Credentials = CredentialCache.DefaultCredentials;
            }

            // A request timeout of zero or less falls back to the manifest timeout, and to 120
            // seconds if that is also zero or less.
            if (dataProviderRequest.TimeoutInSeconds <= 0) {
                int requestTimeout = ConfigurationManager.Manifest.Networking.Timeout;
                if (requestTimeout <= 0) {
                    requestTimeout = 120;
                }
                result.Timeout = TimeSpan.FromSeconds(requestTimeout);
            }
            else {
                result.Timeout = TimeSpan.FromSeconds(dataProviderRequest.TimeoutInSeconds);
            }

            // This cast throws if the request holds a set that is not a HashSet<int>.
            result.IgnorableErrorCodesForInstrumentation = (HashSet<int>)dataProviderRequest.IgnorableErrorCodesForInstrumentation;
            if (result.IgnorableErrorCodesForInstrumentation == null) {
                result.IgnorableErrorCodesForInstrumentation = new HashSet<int>();
            }
            return result;
        }

        /// <summary>
        /// Updates the cookie container (as needed) from the given request.
        /// </summary>
        /// <param name="dataProviderRequest">The data provider request.</param>
        private static void UpdateCookieContainer(DataProviderRequest dataProviderRequest) {
            if (dataProviderRequest.Cookies.Keys.Count > 0) {
                var container = cookieContainerLazy.Value;
                // The container is shared across requests, so adds are serialized on it.
                lock (container) {
                    foreach (var keyPair in dataProviderRequest.Cookies) {
                        try {
                            // Cookies are scoped to the full destination URI. A malformed cookie
                            // is logged and skipped so that the others are still added.
                            container.Add(dataProviderRequest.DestUri, new Cookie(keyPair.Key, keyPair.Value));
                        }
                        catch (CookieException ce) {
                            classLogger.WriteExceptionDelegate(() => (ce.ToString()));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the client.
        /// </summary>
        /// <param name="clientSettings">The client settings.</param>
        /// <returns>The HttpClient instance.</returns>
        private HttpClient CreateClient(HttpClientSettings clientSettings) {
            //Create the client
            var handler = new HttpClientHandler();

            handler.UseCookies = clientSettings.UseCookies;
            if (handler.UseCookies) {
                    handler.CookieContainer = cookieContainerLazy.Value;
            }

            // Compression is requested only where the handler can decode it.
            if (handler.SupportsAutomaticDecompression) {
                handler.AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip;
            }

            var filter = new FilterHandler(handler, clientSettings.IgnorableErrorCodesForInstrumentation);

            var result = new HttpClient(filter);
            result.Timeout = clientSettings.Timeout;
            // Responses are fully buffered, so the limit is raised to its maximum so that large
            // downloads do not fail.
            result.MaxResponseContentBufferSize = Int32.MaxValue;

            // Note: Adding the same product header each time causes an exception.
            if (!result.DefaultRequestHeaders.UserAgent.Contains(this.productHeader)) {
                result.DefaultRequestHeaders.UserAgent.Add(this.productHeader);
            }
            if (!result.DefaultRequestHeaders.UserAgent.Contains(this.versionHeader)) {
                result.DefaultRequestHeaders.UserAgent.Add(this.versionHeader);
            }

            return result;
        }

        /// <summary>
        /// Gets a client.
        /// </summary>
        /// <param name="dataProviderRequest">The data provider request.</param>
        /// <returns>The httpclient.</returns>
        private HttpClient GetClient(DataProviderRequest dataProviderRequest) {
            HttpClientSettings clientSettings = this.GetClientSettings(dataProviderRequest);
            // This runs on every request, even when the client comes from the cache, because the
            // container is shared and not copied.
            UpdateCookieContainer(dataProviderRequest);

            Func<HttpClientSettings, HttpClient> createClientFunc = settings => CreateClient(settings);

            var client = httpClientCache.GetOrAdd(clientSettings, createClientFunc);
            return client;
        }

        /// <summary>
        /// Adds the request headers of the data provider request to the HTTP request.
        /// </summary>
        /// <param name="request">The HTTP request.</param>
        /// <param name="dataProviderRequest">The data provider request.</param>
        private static void AddHttpRequestHeaders(HttpRequestMessage request, DataProviderRequest dataProviderRequest) {
            request.Headers.IfModifiedSince = dataProviderRequest.IfModifiedSince;
            foreach (var header in dataProviderRequest.AdditionalRequestHeaders) {
                try {
                    // Headers that fail validation are logged and skipped instead of failing the
                    // whole request.
                    request.Headers.Add(header.Key, header.Value);
                }
                catch (FormatException fe) {
                    classLogger.WriteExceptionDelegate(() => fe.ToString());
                }
            }
        }

        /// <summary>
        /// Makes an asynchronous network request for data.
        /// </summary>
        /// <param name="dataProviderRequest">The details of the data provider request.</param>
        /// <param name="cancel">To.</param>
        /// <returns>The data provider response.</returns>
        public async Task<DataProviderResponse> GetProviderResponseAsync(DataProviderRequest dataProviderRequest, CancellationToken cancel = default(CancellationToken)) {
            return await GetProviderResponseAsync(dataProviderRequest, (string)null, null, cancel);
        }

        /// <summary>
        /// Makes an asynchronous network request for data.
        /// </summary>
        /// <param name="dataProviderRequest">The details of the data provider request.</param>
        /// <param name="previousETag">Data previously returned with the same key.</param>
        /// <param name="lastModifiedDateTimeOffset">The last modified.</param>
        /// <param name="cancel">The cancel.</param>
        /// <returns>The data provider response.</returns>
        public async Task<DataProviderResponse> GetProviderResponseAsync(DataProviderRequest dataProviderRequest, string previousETag, DateTimeOffset? lastModifiedDateTimeOffset, CancellationToken cancel = default(CancellationToken)) {
            return await GetProviderResponseAsync(dataProviderRequest, null, previousETag, lastModifiedDateTimeOffset, cancel);
        }

        public virtual async Task<DataProviderResponse> GetProviderResponseAsync(DataProviderRequest dataProviderRequest, IProgress<QueryServiceProgress> progress, string previousETag, DateTimeOffset? lastModifiedDateTimeOffset, CancellationToken cancel = default(CancellationToken)) {
            return await GetProviderResponseAsync(dataProviderRequest, progress, previousETag, lastModifiedDateTimeOffset, 0, cancel);
        }

        public virtual async Task<DataProviderResponse> GetProviderResponseAsync(DataProviderRequest dataProviderRequest, IProgress<QueryServiceProgress> progress, string previousETag, DateTimeOffset? lastModifiedDateTimeOffset, int waitBeforeRetry, CancellationToken cancel = default(CancellationToken)) {
            DataProviderResponse response = null;

            if (!string.IsNullOrWhiteSpace(dataProviderRequest.Url)) {
                // Ensure Uri passed in constructor is a valid Uri.
                Uri destUri = null;
                // Only absolute URLs are accepted; a relative one throws InvalidUriException.
                Uri.TryCreate(dataProviderRequest.Url, UriKind.Absolute, out destUri);
                if (destUri == null) {
                    throw new PlatformException(PlatformExceptionCode.InvalidUriException);
                }

                // DestUri is set only when Url is present. A request with neither Url nor DestUri
                // returns null without any network call.
                dataProviderRequest.DestUri = AppendQueryParameters(destUri, dataProviderRequest.AdditionalUrlParameters);
            }

            if (dataProviderRequest.CheckIfModifiedSince && !string.IsNullOrEmpty(previousETag)) {
                // From spec, If-None-Match conditional cannot contain a Weak ETag
                // http://www.w3.org/Protocols/rfc2616/rfc2616-sec14.html#sec14.26
                dataProviderRequest.AdditionalRequestHeaders["If-None-Match"] = DataServiceUtilities.MakeEtagSafe(previousETag);
            }

            if (lastModifiedDateTimeOffset.HasValue) {
                dataProviderRequest.IfModifiedSince = lastModifiedDateTimeOffset.Value;
            }

            if (dataProviderRequest.DestUri != null) {
                this.NetworkPreprocess(dataProviderRequest);
                try {
                    response = await this.RunNetworkOperation(dataProviderRequest, progress, waitBeforeRetry, cancel);
                }
                finally {
                    // Post-processing always runs, even when the operation throws.
                    this.NetworkPostProcess(dataProviderRequest);
                }
            }
            return response;
        }

        /// <summary>
        /// Appends the query parameters to the URI in addition to the existing ones.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <param name="queryParameters">The query parameters to append to uri.</param>
        /// <returns>Uri with all existing query parameters and appended ones.</returns>
        protected static Uri AppendQueryParameters(Uri uri, IDictionary<string, string> queryParameters) {
            var result = uri;

            // Parameters are appended as given, without URL encoding.
            if (uri != null && queryParameters != null && queryParameters.Count > 0) {
                var builder = new StringBuilder();
                builder.Append(uri.Query);

                foreach (KeyValuePair<string, string> kvp in queryParameters) {
                    // The first parameter starts the query with '?' when there is none yet; the
                    // others are separated by '&'.
                    builder.Append(builder.Length > 0 ? "&" : "?");

                    builder.Append(kvp.Key);
                    builder.Append("=");
                    builder.Append(kvp.Value);
                }

                // The query is rebuilt after the path, and any fragment is kept at the end.
                string uriString = uri.GetLeftPart(UriPartial.Path) + builder + uri.Fragment;
                result = new Uri(uriString);
            }

            return result;
        }

        /// <summary>
        /// Runs the network operation.
        /// </summary>
        /// <param name="dataProviderRequest">The data provider request.</param>
        /// <param name="progress">The progress.</param>
        /// <param name="waitBeforeRetry">The time to wait before a retry.</param>
        /// <param name="cancel">To cancel.</param>
        /// <returns>Response from provider.</returns>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1123:DoNotPlaceRegionsWithinElements", Justification = "The catch is actually in the loop: 'while true'.")]
        protected virtual async Task<DataProviderResponse> RunNetworkOperation(
            DataProviderRequest dataProviderRequest, IProgress<QueryServiceProgress> progress, int waitBeforeRetry, CancellationToken cancel = default(CancellationToken)) {
            DataProviderResponse response = null;
            classLogger.WriteNetworkDownloadStart(dataProviderRequest.DestUri.AbsoluteUri);

            var httpClient = this.GetClient(dataProviderRequest);

            // CurrentAttempt lives on the request, not in a local, so the count carries over
            // between calls and the loop runs RetryCount + 1 times in all. For example, RetryCount
            // 2 gives attempts 0, 1 and 2, unless a proxy-credential retry rolls the counter back.
            for (; dataProviderRequest.CurrentAttempt <= dataProviderRequest.RetryCount; dataProviderRequest.CurrentAttempt++) {
                HttpResponseMessage httpResponse = null;
                if (waitBeforeRetry > 0) {
                    await Task.Delay(waitBeforeRetry);
                }
                // Only the first pass uses the caller's waitBeforeRetry; every later pass waits
                // the configured RetryDelay, which is in seconds and is turned into milliseconds
                // here. For example, a RetryDelay of 5 gives 5000 ms.
                waitBeforeRetry = ConfigurationManager.Manifest.Networking.RetryDelay * 1000;
                if (progress != null && dataProviderRequest.CurrentAttempt > 0) {
                    progress.Report(new QueryServiceProgress {
                        StatusCode = QueryServiceStatusCode.Retrying,
                        Message = dataProviderRequest.CurrentAttempt + "/" + dataProviderRequest.RetryCount
                    });
                }

                #region Try Http Response operation
                try {
                    HttpMethod method = null;
                    switch (dataProviderRequest.Type) {
                        case "POST":
                            method = HttpMethod.Post;
                            break;
                        case "DELETE":
                            method = HttpMethod.Delete;
                            break;
                        case "PUT":
                            method = HttpMethod.Put;
                            break;
                        default:
                            method = HttpMethod.Get;
                            break;
                    }

                    var request = new HttpRequestMessage(method, dataProviderRequest.DestUri);
                    AddHttpRequestHeaders(request, dataProviderRequest);
                    if (method == HttpMethod.Post || method == HttpMethod.Put) {
                        // Only POST and PUT carry a body, which is sent as UTF-8 text. Any value
                        // of Type that is not listed falls back to GET.
                        request.Content = new StringContent(dataProviderRequest.PostRequestPayload, Encoding.UTF8);
                    }

                    // Below is purely instrumentation code.  Remove this if it ever gets slow/problematic.
                    var timer = new Stopwatch();
                    timer.Start();
                    httpResponse = await httpClient.SendAsync(request, cancel);
                    timer.Stop();
                    classLogger.Write(DiagnosticLogLevel.Performance, string.Format("HttpResponseTask for {0} took {1} ms.", dataProviderRequest.Url, timer.ElapsedMilliseconds));
                }
                catch (WebException webEx) {
                    SuspendOrThrowException(dataProviderRequest, progress, ref waitBeforeRetry, cancel, webEx);
                }
                catch (HttpRequestException httpRequestException) {
                    classLogger.WriteInfoDelegate(() => httpRequestException.ToString());
                    // If it's due to network connectivty, catch WebException and retry.
                    var webException = httpRequestException.InnerException != null
                        ? httpRequestException.InnerException as WebException
                        : null;
                    // A proxy that cannot be resolved will not fix itself on retry, so the
                    // exception is rethrown at once.
                    if (webException != null && webException.Status == WebExceptionStatus.ProxyNameResolutionFailure) {
                        throw;
                    }
                    SuspendOrThrowException(dataProviderRequest, progress, ref waitBeforeRetry, cancel, httpRequestException);
                }
                catch (TaskCanceledException) {
                    // A canceled task also signals an HttpClient timeout. Only a cancel by the
                    // caller is rethrown; a timeout is retried until the last attempt.
                    if (cancel.IsCancellationRequested) {
                        throw;
                    }
                    classLogger.Write(DiagnosticLogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Request timed out " + dataProviderRequest.Url));
                    if (dataProviderRequest.CurrentAttempt == dataProviderRequest.RetryCount) {
                        throw;
                    }
                }
                #endregion

                // httpResponse stays null when an exception was caught and swallowed. The loop
                // then retries, and if every attempt fails this way the method returns null.
                if (httpResponse != null) {
                    response = new DataProviderResponse();
                    response.StatusCode = httpResponse.StatusCode;
                    response.IsSuccessStatusCode = httpResponse.IsSuccessStatusCode;
                    response.ResponseHeaders = httpResponse.Headers;

                    // A 304 body is read as well, so callers get headers and any body back for a
                    // conditional request.
                    if (httpResponse.IsSuccessStatusCode || (
                        httpResponse.StatusCode == HttpStatusCode.NotModified)) {
                        // ok, it's successful
                        response.ByteArray = await httpResponse.Content.ReadAsByteArrayAsync();
                        response.ContentHeaders = httpResponse.Content.Headers;
                    }

                    if (httpResponse.StatusCode == HttpStatusCode.ProxyAuthenticationRequired) {
                        if (this.GetCredentials(dataProviderRequest.DestUri, httpResponse)) {
                            // The credentials just entered change the client settings, so they
                            // select a different cached client. Keeping the old client would
                            // resend without them.
                            httpClient = this.GetClient(dataProviderRequest);
                            // In the instance where we prompt for credentials, don't lose the retryCount if the user
                            // doesn't succeed the first time.
                            dataProviderRequest.CurrentAttempt -= 1;
                            // The user has just supplied credentials, so the resend goes out at
                            // once with no delay.
                            waitBeforeRetry = 0;
                            continue;
                        }
                        else {
                            break;
                        }
                    }

                    // Any response ends the loop, whether it succeeded or failed. Only exceptions
                    // lead to another attempt.
                    break;
                }
            }
            classLogger.WriteNetworkDownloadStop(dataProviderRequest.DestUri.AbsoluteUri);
            return response;
        }

        #region Helper Methods

        /// <summary>
        /// Suspends the or throw exception.
        /// </summary>
        /// <param name="dataProviderRequest">The data provider request.</param>
        /// <param name="progress">The progress.</param>
        /// <param name="waitBeforeRetry">The wait before retry.</param>
        /// <param name="cancel">To.</param>
        /// <param name="e">Exception.</param>
        private static void SuspendOrThrowException(DataProviderRequest dataProviderRequest,
            IProgress<QueryServiceProgress> progress, ref int waitBeforeRetry, CancellationToken cancel, Exception e) {
            // On the last attempt the failure goes back to the caller. Before that it is
            // swallowed, so the loop retries.
            if (dataProviderRequest.CurrentAttempt == dataProviderRequest.RetryCount) {
                throw e;
            }
            if (!NetworkManager.Instance.IsNetworkAvailable) {
                // While offline the task is suspended. The time spent suspended is then taken off
                // the next wait, so the delay is not counted twice; the result can be zero or
                // less, and then no delay happens.
                QueryServiceController.Instance.SuspendQueryServiceTask(dataProviderRequest, progress, cancel);
                waitBeforeRetry -= dataProviderRequest.SuspensionTime;
            }
        }

        /// <summary>
        /// Gets the credentials.
        /// </summary>
        /// <param name="destUri">The dest URI.</param>
        /// <param name="response">The response.</param>
        /// <returns>True if credentials received else false.</returns>
        private bool GetCredentials(Uri destUri, HttpResponseMessage response) {
            var authSucceeded = false;
            // The post-increment counts every 407 against this instance, so after three prompts
            // the method always returns false. The counter is never reset in this class.
            if (this.CurAuthAttempt++ < MaxAuthAttempts) {
                var values = response.Headers.ProxyAuthenticate;
                string scheme = null;

                // Only the first Proxy-Authenticate challenge is considered.
                foreach (var val in values) {
                    scheme = val.Scheme;
                    break;
                }

                AuthenticationProtocol protocol;
                // The scheme must match an AuthenticationProtocol name exactly, because TryParse
                // here is case-sensitive. An unknown scheme means no prompt and no retry.
                if (!string.IsNullOrEmpty(scheme) && Enum.TryParse(scheme, out protocol)) {
                    // The lock makes sure only the first caller resets the gate and clears the
                    // cancel flag. Later concurrent callers just wait on the same prompt.
                    lock (credsGateLock) {
                        if (credsGate.IsSet) {
                            credsGate.Reset();
                            userCancelledCredentials = false;
                        }
                    }
                    // This blocks the calling thread until something outside this class sets the
                    // gate after the user answers the prompt.
                    credsGate.Wait();
                    if (!userCancelledCredentials) {
                        authSucceeded = true;
                    }
                }
            }
            return authSucceeded;
        }

        /// <summary>
        /// Determines whether the <paramref name="uri"/> has an existing credentials.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <returns><c>true</c> if the specified <paramref name="uri"/> has existing credentials; otherwise, <c>false</c>.</returns>
        protected bool CredentialsExistForUri(Uri uri) {
            var result = false;
            foreach (var protocolName in Enum.GetNames(typeof(AuthenticationProtocol))) {
                if (credentials.GetCredential(uri, protocolName) != null) {
                    result = true;
                    break;
                }
            }
            return result;
        }

        #endregion Helper Methods

        /// <summary>
        /// Asks the webrequest stack to see if a portal is available.
        /// Note: this does not mean the app is connected to the internet, this means that we are connected
        /// to a network-typed connectivitiy profile.
        /// </summary>
        /// <returns>True if there is connectivity for networking.</returns>
        public virtual bool IsConnected() {
            return NetworkManager.Instance.IsNetworkAvailable;
        }

        /// <summary>
        /// Asks the webrequest stack if it is a good time to perform network operations.
        /// Note: this means that there is an internet profile is available. Note that this
        /// does not indicate if the app is able to reach a destination server, DNS issues,
        /// proxy issues, etc. may still exist. So results are an indicator, not a garenty
        /// that the app is able to reach the internet.
        /// </summary>
        /// <returns>True if network operations are likely to have a good outcome.</returns>
        public virtual bool HasGoodConnectivity() {
            if (NetworkManager.Instance.IsNetworkAvailable) {
                return true;
            }
            else {
                return false;
            }
        }

        public XElement Serialize() {
            var element = new XElement("DataProvider",
                              new XAttribute("Type", "Network"));
            return element;
        }

        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1313:ParameterNamesMustBeginWithLowerCaseLetter", Justification = "Required by interface.")]
        public void Deserialize(XElement element) {
        }

        /// <summary>
        /// Called to do any pre-processing before a network call.
        /// </summary>
        /// <param name="dataProviderRequest">The data provider request.</param>
        protected virtual void NetworkPreprocess(DataProviderRequest dataProviderRequest) {
        }

        /// <summary>
        /// Called to do any post-processing after a network call.
        /// </summary>
        /// <param name="dataProviderRequest">The data provider request.</param>
        protected virtual void NetworkPostProcess(DataProviderRequest dataProviderRequest) {
        }
    }
}
