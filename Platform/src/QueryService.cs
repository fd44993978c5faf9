namespace Platform
    {
    using Platform.DataServices;
    using Platform.Diagnostics;
    using Platform.Configuration;
    using Platform.Networking;
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices.WindowsRuntime;
    using Windows.Foundation;
    using System.Threading;

    /// <summary>
    /// This class provides consumer(which is essential an app) to fetch a data based on query.
    /// Client will call methods defined in this class to access data service through query.
    /// </summary>
    public sealed class QueryService
        {
        /// <summary>
        /// Class logger used for logging warnings an other messages this QueryService logic can emit
        /// </summary>
        static LogCategory classLogger = new LogCategory(typeof(QueryService));

        /// <summary>
        /// Default data provider that will be used for by this query service
        /// </summary>
        internal IDataProvider dataProvider;

        /// <summary>
        /// Query service info instance that this service is encapsulating
        /// </summary>
        internal QueryServiceInfo queryServiceInfo;

        /// <summary>
        /// Constructor for QueryService object 
        /// </summary>
        /// <param name="dataServiceId"> Indicates which data should be fetched. </param>
        public QueryService(string dataServiceId)
            {
            // The random provider is chosen only when the "RandomNetwork" dictionary sets
            // IsRandom. A missing key defaults to false, so the regular NetworkProvider is used.
            // The flag is read on every construction, so a configuration change affects only
            // services created after it.
            DictionaryConfigurationItem randomContentSample = ConfigurationManager.Custom.GetDictionary("RandomNetwork");
            bool random = randomContentSample.GetBool("IsRandom", false);

            // The info is looked up before the provider is picked, but it is null-checked only
            // inside InitializeQueryService. An unknown id therefore fails there with
            // QueryServiceInfoNull.
            QueryServiceInfo queryServiceInfo = DataServiceManager.Instance.GetQueryServiceInfo(dataServiceId);

            if (random)
                {
                this.InitializeQueryService(new RandomNetworkProvider(), queryServiceInfo);
                }
            else
                {
                this.InitializeQueryService(new NetworkProvider(), queryServiceInfo);
                }
            }


        /// <summary>
        /// Constructor for QueryService object 
        /// </summary>
        /// <param name="dataServiceId"> Indicates which data should be fetched. </param>
        /// <param name="customDataProvider"> Specifies a custom data provider to use within this query service </param>
        internal QueryService(string dataServiceId, IDataProvider customDataProvider)
            {
            QueryServiceInfo queryServiceInfo = DataServiceManager.Instance.GetQueryServiceInfo(dataServiceId);
            this.InitializeQueryService(customDataProvider, queryServiceInfo);
            }

        /// <summary>
        /// Constructor for QueryService object 
        /// </summary>
        /// <param name="customDataProvider"> Specifies a custom data provider to use within this query service </param>
        /// <param name="pQueryServiceInfo"> Supplies query service info which query service object represents.</param> 
        internal QueryService(IDataProvider customDataProvider, QueryServiceInfo pQueryServiceInfo)
            {
            this.InitializeQueryService(customDataProvider, pQueryServiceInfo);
            }

        /// <summary>
        /// This helper function initialize the query servcie
        /// </summary>
        /// <param name="customDataProvider"> Specifies a custom data provider to use within this query service </param>
        /// <param name="pQueryServiceInfo"> Supplies query service info which query service object represents.</param>
        private void InitializeQueryService(IDataProvider customDataProvider, QueryServiceInfo pQueryServiceInfo)
            {
            // The provider is stored before the info check. When the check throws, the constructor
            // fails anyway, so no half-built instance reaches the caller.
            this.dataProvider = customDataProvider;

            // Every public member dereferences queryServiceInfo without a check. Rejecting null
            // here keeps the rule that a constructed service always has info.
            if (pQueryServiceInfo == null)
                {
                throw new PlatformException(PlatformExceptionCode.QueryServiceInfoNull);
                }

            this.queryServiceInfo = pQueryServiceInfo;
            }

        /// <summary>
        /// This method reinitializes query service with latest info
        /// </summary>
        public void Reinitalize()
            {
            // The lookup uses the id of the current info, so a service can only be refreshed to
            // the same data service id. When the lookup returns null, the exception is thrown
            // before the assignment, so the old info stays in use.
            QueryServiceInfo newInfo = DataServiceManager.Instance.GetQueryServiceInfo(this.GetID());

            if (newInfo == null)
                {
                throw new PlatformException(PlatformExceptionCode.QueryServiceInfoNull);
                }

            this.queryServiceInfo = newInfo;
            }

        /// <summary>
        /// Gets ID of the QueryService object
        /// </summary>
        /// <returns> Returns ID</returns>
        public string GetID()
            {
            return this.queryServiceInfo.DataServiceId;
            }

        /// <summary>
        /// Gets CacheID of the QueryService object
        /// </summary>
        /// <returns> Returns CacheID</returns>
        public string GetCacheID()
            {
            return this.queryServiceInfo.CacheId;
            }

        /// <summary>
        /// Gets the Enable flag of the QueryService object
        /// </summary>
        /// <returns> Returns Enable</returns>
        public bool GetEnableFlag()
            {
            return this.queryServiceInfo.Enable;
            }

        /// <summary>
        /// Gets instance of ICacheAccessor for cache
        /// that this QueryService uses
        /// </summary>
        /// <returns> Async operation with ICacheAccessor interface </returns>
        public IAsyncOperation<ICacheAccessor> GetCacheAsync()
            {
            // Returns whatever the cache manager yields for the configured CacheId, which may be
            // null. The cancellation token is not passed on.
            return AsyncInfo.Run<ICacheAccessor>(async (CancellationToken cancellationToken) =>
            {
                ICache cache = await CacheManager.Instance.GetCacheByIdAsync(this.queryServiceInfo.CacheId, false);
                return cache;
            });
            }

        /// <summary>
        /// Cancels currently occurring prefetch operation(s). This call blocks until all prefetch actions
        /// have been terminated and disposed.
        /// </summary>
        public async static void CancelPrefetch()
            {
            // As an async void method, this returns to the caller at the first await that does not
            // complete synchronously. The caller has no task to wait on or to observe failures
            // through.
            await QueryServiceController.Instance.CancelPrefetchOperations();
            }

        /// <summary>
        /// Cancels all prefetch operations for the given token. It is non-blocking. 
        /// Depending on how far the prefetch operation has gone, its callbacks may or may 
        /// not get called. 
        /// </summary>
        /// <param name="token"> Data type of token parameter</param>
        public async static void CancelPrefetch(string token)
            {
            // Also async void, so the caller cannot tell when the cancellation for this token has
            // been applied.
            await QueryServiceController.Instance.CancelPrefetchOperations(token);
            }

        /// <summary>
        /// Gets the progress reports of prefetch operations of all active queries that are asociated with the given token. 
        /// It returns a copy of the actual progress object that is maintained by the query service. At the same time,
        /// the prefetch operations are in progress. Thus the returned values might not represent the
        /// most updated progress. Moreover the token value may not be more valid once the prefetch operation
        /// is complete. Prefetch progress information is associated with each subgroup that represent a QoS sorting
        /// band. 
        /// </summary>
        /// <returns> A list of prefetched subgroup's progress structures as got into the FetchDataProgressReport objects</returns>
        public static IList<PrefetchSubgroupProgress> GetPrefetchProgress(string token)
            {
            // The list comes straight from the controller. Callers should treat it as a snapshot
            // that may already be behind the running prefetches.
            return QueryServiceController.Instance.GetPrefetchProgress(token);
            }

        /// <summary>
        /// Resets the download progress information related to prefetch operations for the token supplied in the
        /// argument. Both the number of failures per-band and the number of completions done per-band get reset to zero.
        /// </summary>
        /// <param name="token"> Data type of token parameter</param>
        public static void ResetPrefetchProgressCount(string token)
            {
            QueryServiceController.Instance.ResetPrefetchProgressCount(token);
            }

        /// <summary>
        /// Resets the download progress information related to prefetch operations for all tokens. 
        /// Both the number of failures per-band and the number of completions done per-band get reset to zero.
        /// </summary>
        public static void ResetPrefetchProgressCount()
            {
            QueryServiceController.Instance.ResetPrefetchProgressCount();
            }

        /// <summary>
        /// Notification mechanism as to when the caller is navigating away to
        /// a page. The caller will call the QueryService in this manner to let
        /// us know that the app is navigating away so that we can suspend our
        /// telemetry events till the app comes back to the foreground.
        /// </summary>
        public void BeforeNavigate()
            {
            QueryServiceController.Instance.BeforeNavigate();
            }

        /// <summary>
        /// Notification mechanism as to when the caller after navigating to
        /// a page. The caller will call the QueryService in this manner to let
        /// us know that the app has completed navigating to a page so that we
        /// resume our telemetry events if they were per user decisions to be
        /// sent via telemetry.
        /// </summary>
        public void AfterNavigate()
            {
            QueryServiceController.Instance.AfterNavigate();
            }

        /// <summary>
        /// Fetches data from Data Service based on query URI using parameters provided. This async API executes the query
        /// on the networking thread pool.
        /// </summary>
        /// <param name="urlParameters">  Parameters of URL query which resists in a URI template string </param>
        /// <param name="payloadParameters"> Parameters of Payload query which resists in a PayLoad template string </param>
        /// <returns> Async Operation with result which provides QueryResult to consumer with error code if any</returns>
        public IAsyncOperationWithProgress<ResponseData, QueryServiceProgress> FetchDataAsync(
            IDictionary<string, string> urlParameters,
            IDictionary<string, string> payloadParameters)
            {
            // Each shorter overload forwards with defaults. Here that means no transformer, then
            // the cache is checked (bypassCache false), then the timeout is 0, meaning no timeout.
            return this.FetchDataAsync(urlParameters, payloadParameters, (IDataTransform)null);
            }

        /// <summary>
        /// Fetches data from Data Service based on query URI using parameters provided. This async API executes the query
        /// on the networking thread pool.
        /// </summary>
        /// <param name="urlParameters">  Parameters of URL query which resists in a URI template string </param>
        /// <param name="payloadParameters"> Parameters of Payload query which resists in a PayLoad template string </param>
        /// <param name="dataTransformer"> Data format transformer interface where caller can supply data transformer of their choice </param>
        /// <returns> Async Operation with result which provides QueryResult to consumer with error code if any</returns>
        public IAsyncOperationWithProgress<ResponseData, QueryServiceProgress> FetchDataAsync(
            IDictionary<string, string> urlParameters,
            IDictionary<string, string> payloadParameters,
            IDataTransform dataTransformer)
            {
            return this.FetchDataAsync(urlParameters, payloadParameters, dataTransformer, false);
            }

        /// <summary>
        /// Fetches data from Data Service based on query URI using parameters provided. This async API executes the query
        /// on the networking thread pool.
        /// </summary>
        /// <param name="urlParameters">  Parameters of URL query which resists in a URI template string </param>
        /// <param name="payloadParameters"> Parameters of Payload query which resists in a PayLoad template string </param>
        /// <param name="dataTransformer"> Data format transformer interface where caller can supply data transformer of their choice </param>
        /// <param name="bypassCache"> True if the request needs to be sent directly to the corresponding service, False
        /// if the cache needs to be checked before any calls to the service are made.</param>
        /// <returns> Async Operation with result which provides QueryResult to consumer with error code if any</returns>
        public IAsyncOperationWithProgress<ResponseData, QueryServiceProgress> FetchDataAsync(
            IDictionary<string, string> urlParameters,
            IDictionary<string, string> payloadParameters,
            IDataTransform dataTransformer,
            bool bypassCache)
            {
            return this.FetchDataAsync(urlParameters, payloadParameters, dataTransformer, bypassCache, 0);
            }

        /// <summary>
        /// Fetches data from Data Service based on query URI using parameters provided. This async API executes the query
        /// on the networking thread pool.
        /// </summary>
        /// <param name="urlParameters">  Parameters of URL Query which resists in a URI template string </param>
        /// <param name="payloadParameters"> Parameters of Payload Query which resists in a PayLoad template string </param>
        /// <param name="dataTransformer"> Data format transformer interface where caller can supply data transformer of their choice </param>
        /// <param name="bypassCache"> True if the request needs to be sent directly to the corresponding service, False
        ///     if the cache needs to be checked before any calls to the service are made.</param>
        /// <param name="networkTimeout"> The timeout duration. Set the value to Zero if there is no timeout</param>
        /// <returns> Async Operation with result which provides QueryResult to consumer with error code if any</returns>
        public IAsyncOperationWithProgress<ResponseData, QueryServiceProgress> FetchDataAsync(
            IDictionary<string, string> urlParameters,
            IDictionary<string, string> payloadParameters,
            IDataTransform dataTransformer,
            bool bypassCache,
            double networkTimeout)
            {
            // Populate the settings for the query service based on what the caller
            // specified.
            QueryServiceOptions queryServiceOptions = new QueryServiceOptions
            {
                NetworkTimeoutInSeconds = networkTimeout,
                BypassCache = bypassCache
            };

            // Only the timeout and bypass flag are set. Every other option keeps the
            // QueryServiceOptions defaults.
            return this.DownloadDataAsync(urlParameters, payloadParameters, dataTransformer, queryServiceOptions);
            }

        /// <summary>
        /// Fetches data from Data Service based on query URI using parameters provided. Overrides some of the
        /// QueryService defaults.
        /// </summary>
        /// <param name="urlParameters">  Parameters of URL query which resists in a URI template string </param>
        /// <param name="payloadParameters"> Parameters of Payload query which resists in a PayLoad template string </param>
        /// <param name="dataTransformer"> Data format transformer interface where caller can supply data transformer of their choice </param>
        /// <param name="queryServiceOptions"> Options that are provided by the user of the query service.</param>
        /// <returns> Async Operation with result which provides QueryResult to consumer with error code if any</returns>
        public IAsyncOperationWithProgress<ResponseData, QueryServiceProgress> DownloadDataAsync(
            IDictionary<string, string> urlParameters,
            IDictionary<string, string> payloadParameters,
            IDataTransform dataTransformer,
            QueryServiceOptions queryServiceOptions)
            {
            // A null options object is passed on as null rather than replaced by a default
            // instance. That way CreateDataProviderRequest leaves the request's own defaults
            // untouched.
            QueryServiceOptions queryServiceOptionsCopy = null;
            if (queryServiceOptions != null)
                {
                // The async body reads this copy and not the caller's instance. Changes the caller
                // makes to its options after this call therefore do not reach the queued
                // operation.
                queryServiceOptionsCopy = new QueryServiceOptions(queryServiceOptions);
                }

            return this.RetrieveData(
                urlParameters,
                payloadParameters,
                dataTransformer,
                queryServiceOptionsCopy);
            }

        /// <summary>
        /// A string hash algo that can be used by the caller to
        /// generate a token that can be used as a seed to either a BundleId or to
        /// be supplied in the Urlparams of the query service.
        /// </summary>
        /// <param name="seed">Seed value to be hashed over.</param>
        /// <returns></returns>
        public static string GenerateBundleId(string seed)
            {
            string data = seed;
            // An empty or null seed is replaced by a fresh GUID. Every such call then yields a
            // different id, so two callers that pass empty seeds never share a bundle or
            // cancellation token.
            if (string.IsNullOrEmpty(data))
                {
                // Client should try and ensure that non-null tokens are used. However if "null" tokens are
                // used by the client, we use a generic guid to compute a hash for cancellation of prefetch.
                data = Guid.NewGuid().ToString();
                }

            return DataUtilities.ComputeHash(data);
            }

        /// <summary>
        /// Gets the data for the Query Endpoint built from the supplied parameters
        /// </summary>
        /// <param name="urlParameters">  Parameters of URL query which resists in a URI template string </param>
        /// <param name="payloadParameters"> Parameters of Payload Query which resists in a PayLoad template string </param>
        /// <param name="dataTransformer"> Data format transformer interface where caller can supply data transformer of their choice </param>
        /// <param name="queryServiceOptions"> Options that are provided by the user of the query service.</param>
        /// <returns></returns>
        private IAsyncOperationWithProgress<ResponseData, QueryServiceProgress> RetrieveData(
            IDictionary<string, string> urlParameters,
            IDictionary<string, string> payloadParameters,
            IDataTransform dataTransformer,
            QueryServiceOptions queryServiceOptions)
            {
            return AsyncInfo.Run<ResponseData, QueryServiceProgress>((CancellationToken cancellationToken, IProgress<QueryServiceProgress> progress) =>
            {
                // The defaulted options supply the descriptor flags. The original, possibly null,
                // value still goes to CreateDataProviderRequest, so a null caller choice keeps the
                // request's built-in timeout, headers and retry values.
                QueryServiceOptions options = queryServiceOptions ?? new QueryServiceOptions();

                // The request is built inside the async body, so template errors or a malformed
                // URL surface through the returned operation rather than from this call.
                // PersistIfBundleFails is nullable, and an unset value means false. Server expiry
                // is honored when either the caller or the service info asks for it.
                QueryServiceTaskDescriptor taskDescriptor = new QueryServiceTaskDescriptor
                {
                    DataProviderRequest = this.CreateDataProviderRequest(urlParameters, payloadParameters, dataTransformer, queryServiceOptions),
                    DataProvider = this.dataProvider,
                    BypassCache = options.BypassCache,
                    DataFormat = this.queryServiceInfo.DataFormat,
                    CacheId = this.queryServiceInfo.CacheId,
                    FailWithException = options.FailWithException,
                    LocalDataFile = options.LocalDataFile,
                    UseExtendedEncoding = options.UseExtendedEncoding,
                    BundleId = options.BundleId,
                    PersistIfBundleFails = options.PersistIfBundleFails ?? false,
                    QueueResponseInMemory = options.QueueResponseInMemory,
                    HonorServerExpiryTime = options.HonorServerExpiryTime || queryServiceInfo.HonorServerExpiry
                };

                // For the Generic Bundles Support v1, we will use the BundleId as the overriding cache config
                // as well.
                if (!string.IsNullOrWhiteSpace(taskDescriptor.BundleId))
                    {
                    // A non-blank BundleId replaces the configured CacheId. All entries fetched
                    // for one bundle then land in the cache named by the bundle. Whitespace-only
                    // ids are ignored.
                    taskDescriptor.CacheId = taskDescriptor.BundleId;
                    }

                // The controller receives the operation's token and progress sink, so cancelling
                // the returned IAsyncOperation is handled there.
                return QueryServiceController.Instance.ExecuteQueryServiceTask(taskDescriptor, progress, cancellationToken);
            });
            }

        /// <summary>
        /// Prefetch operation is a last in and first out operation (LIFO). 
        /// This adds the operation into the LIFO queue. Subsequent fetch operations 
        /// will now be served from a different pool of threads for processing.  The Prefetch
        /// pool of tasks are de-queued from tasks in Round Robin manner along with each of
        /// the three active bands (<c>PrefetchQueryServicePriority.ActiveApp</c>,
        /// <c>PrefetchQueryServicePriority.BackgroundAgentInExtendedMode</c> and 
        ///  <c>PrefetchQueryServicePriority.BackgroundAgentInRegularMode</c> ).
        /// </summary>
        /// <param name="urlParameters">  Parameters of URL query which resists in a URI template string </param>
        /// <param name="payloadParameters"> Parameters of Payload Query which resists in a PayLoad template string </param>
        /// <param name="prefetchQueryServiceOptions"> Options that are provided by the user of the query service.</param>
        public void PrefetchData(
            IDictionary<string, string> urlParameters,
            IDictionary<string, string> payloadParameters,
            PrefetchQueryServiceOptions prefetchQueryServiceOptions)
            {
            // Queues with no transformer and no callbacks, so completion or failure is visible
            // only through the prefetch progress for the token.
            this.PrefetchData(urlParameters, payloadParameters, null, prefetchQueryServiceOptions, null, null);
            }

        /// <summary>
        /// Prefetch operation is a last in and first out operation (LIFO). 
        /// This adds the operation into the LIFO queue. Subsequent fetch operations 
        /// will now be served from a different pool of threads for processing.  The Prefetch
        /// pool of tasks are de-queued from tasks in Round Robin manner along with each of
        /// the three active bands (<c>PrefetchQueryServicePriority.ActiveApp</c>,
        /// <c>PrefetchQueryServicePriority.BackgroundAgentInExtendedMode</c> and 
        ///  <c>PrefetchQueryServicePriority.BackgroundAgentInRegularMode</c> ).
        /// </summary>
        /// <param name="urlParameters">  Parameters of URL query which resists in a URI template string </param>
        /// <param name="payloadParameters"> Parameters of Payload Query which resists in a PayLoad template string </param>
        /// <param name="prefetchQueryServiceOptions"> Options that are provided by the user of the query service.</param>
        /// <param name="successCallback">The callback method that needs to be called when the operation has been processed successfully.</param>
        public void PrefetchData(
            IDictionary<string, string> urlParameters,
            IDictionary<string, string> payloadParameters,
            IDataTransform dataTransformer,
            PrefetchQueryServiceOptions prefetchQueryServiceOptions,
            QueryServiceSuccessHandler successCallback)
            {
            this.PrefetchData(urlParameters, payloadParameters, dataTransformer, prefetchQueryServiceOptions, successCallback, null);
            }

        /// <summary>
        /// Prefetch operation is a last in and first out operation (LIFO). 
        /// This adds the operation into the LIFO queue. Subsequent fetch operations 
        /// will now be served from a different pool of threads for processing.  The Prefetch
        /// pool of tasks are de-queued from tasks in Round Robin manner along with each of
        /// the three active bands (<c>PrefetchQueryServicePriority.ActiveApp</c>,
        /// <c>PrefetchQueryServicePriority.BackgroundAgentInExtendedMode</c> and 
        ///  <c>PrefetchQueryServicePriority.BackgroundAgentInRegularMode</c> ).
        /// </summary>
        /// <param name="urlParameters">  Parameters of URL query which resists in a URI template string </param>
        /// <param name="payloadParameters"> Parameters of Payload Query which resists in a PayLoad template string </param>
        /// <param name="dataTransformer"> Data format transformer interface where caller can supply data transformer of their choice </param>
        /// <param name="prefetchQueryServiceOptions"> Options that are provided by the user of the query service.</param>
        /// <param name="successCallback">The callback method that needs to be called when the operation has been processed successfully.</param>
        /// <param name="failureCallback">The callback method that needs to be called when the operation fails after all retries have exhausted</param>
        public void PrefetchData(
            IDictionary<string, string> urlParameters,
            IDictionary<string, string> payloadParameters,
            IDataTransform dataTransformer,
            PrefetchQueryServiceOptions prefetchQueryServiceOptions,
            QueryServiceSuccessHandler successCallback,
            QueryServiceFailureHandler failureCallback)
            {
            // prefetchQueryServiceOptions must be non-null, because its members are read directly
            // here. A null value throws NullReferenceException before anything is queued. As in
            // RetrieveData, a non-blank BundleId takes the place of the configured CacheId.
            QueryServiceTaskDescriptor taskDescriptor = new QueryServiceTaskDescriptor
            {
                DataProviderRequest = this.CreateDataProviderRequest(urlParameters, payloadParameters, dataTransformer, prefetchQueryServiceOptions),
                DataProvider = this.dataProvider,
                BypassCache = prefetchQueryServiceOptions.BypassCache,
                DataFormat = this.queryServiceInfo.DataFormat,
                PrefetchPeriodInMinutes = prefetchQueryServiceOptions.PrefetchPeriodInMinutes,
                Priority = prefetchQueryServiceOptions.Priority,
                Token = prefetchQueryServiceOptions.Token,
                BundleId = prefetchQueryServiceOptions.BundleId,
                CacheId = string.IsNullOrWhiteSpace(prefetchQueryServiceOptions.BundleId) ? this.queryServiceInfo.CacheId : prefetchQueryServiceOptions.BundleId,
                IsPrefetchOperation = true,
                successHandler = successCallback,
                failureHandler = failureCallback
            };

            // This call only queues the task. When it runs, and whether the callbacks fire after a
            // cancellation, is decided by the controller.
            QueryServiceController.Instance.AddQueryServicePrefetchTask(taskDescriptor);
            }

        /// <summary>
        /// Gets the url from the url parameters.
        /// </summary>
        /// <param name="urlParameters">  Parameters of URL query which resists in a URI template string </param>
        /// <returns></returns>
        public string GetUrl(
            IDictionary<string, string> urlParameters)
            {
            // Applies the same template as CreateRequest but skips the version parameter. The
            // returned URL can differ from the one actually requested.
            return DataUtilities.PopulateTemplate(this.queryServiceInfo.UrlTemplate, urlParameters);
            }

        /// <summary>
        /// Checks if an entry exists in the cache, for the supplied quriable.
        /// </summary>
        /// <param name="urlParameters">  Parameters of URL query which resists in a URI template string </param>
        /// <param name="payloadParameters"> Parameters of Payload Query which resists in a PayLoad template string </param>
        /// <returns>True or false depending on whether entry is present or not</returns>
        public IAsyncOperation<bool> HasEntryAsync(IDictionary<string, string> urlParameters, IDictionary<string, string> payloadParameters)
            {
            return AsyncInfo.Run<bool>(async (CancellationToken cancellationToken) =>
            {
                // Without a configured CacheId there is nothing to look up, and the method reports
                // false.
                if (!string.IsNullOrEmpty(this.queryServiceInfo.CacheId))
                    {
                    ICache cache = await CacheManager.Instance.GetCacheByIdAsync(this.queryServiceInfo.CacheId, false);

                    if (cache != null)
                        {
                        // The lookup request is built without a transformer or options. Its hash
                        // is computed from the URL, method and payload produced by CreateRequest
                        // alone.
                        DataProviderRequest request = this.CreateRequest(urlParameters, payloadParameters, null);
                        string requestHash = request.RetrieveHash();
                        if (cache.GetCacheEntry(requestHash) != null)
                            {
                            return true;
                            }
                        }
                    }

                // False covers three cases: no CacheId, no cache instance, or no entry for the
                // hash.
                return false;
            });
            }

        /// <summary>
        /// Determines whether or not a copy of the payload exists within the cache and is Expired.
        /// </summary>
        /// <param name="urlParameters">  Parameters of URL query which resists in a URI template string </param>
        /// <param name="payloadParameters"> Parameters of Payload Query which resists in a PayLoad template string </param>
        /// <returns>True or false depending on whether the entry in Cache is Expired or not. Returns false in case the
        /// CacheEntry was not present in the Cache to start off with</returns>
        public IAsyncOperation<bool> IsEntryExpiredAsync(IDictionary<string, string> urlParameters, IDictionary<string, string> payloadParameters)
            {
            return AsyncInfo.Run<bool>(async (CancellationToken cancellationToken) =>
            {
                if (!string.IsNullOrEmpty(this.queryServiceInfo.CacheId))
                    {
                    ICache cache = await CacheManager.Instance.GetCacheByIdAsync(this.queryServiceInfo.CacheId, false);

                    if (cache != null)
                        {
                        DataProviderRequest request = this.CreateRequest(urlParameters, payloadParameters, null);
                        string requestHash = request.RetrieveHash();
                        CacheEntry entry = cache.GetCacheEntry(requestHash);
                        if (entry != null)
                            {
                            // Validity is judged against the current UTC time. An entry that
                            // exists but is no longer valid yields true.
                            return !cache.IsCachedEntryValid(entry, DateTime.Now.ToUniversalTime());
                            }
                        }
                    }

                // An absent entry reports false, the same as a fresh one. Callers must use
                // HasEntryAsync to tell "missing" from "valid".
                return false;
            });
            }

        /// <summary>
        /// Gets the Hash computed for the request query made
        /// </summary>
        /// <param name="urlParameters">  Parameters of URL query which resists in a URI template string </param>
        /// <param name="payloadParameters"> Parameters of Payload Query which resists in a PayLoad template string </param>
        /// <returns></returns>
        public string EntryHash(IDictionary<string, string> urlParameters, IDictionary<string, string> payloadParameters)
            {
            // Builds the request without contacting the cache, so this also works when no CacheId
            // is configured.
            DataProviderRequest request = this.CreateRequest(urlParameters, payloadParameters, null);
            return request.RetrieveHash();
            }

        /// <summary>
        /// Deletes a cache entry from the cache
        /// </summary>
        /// <param name="urlParameters">  Parameters of URL query which resists in a URI template string </param>
        /// <param name="payloadParameters"> Parameters of Payload Query which resists in a PayLoad template string </param>
        public IAsyncAction DeleteCacheEntryAsync(IDictionary<string, string> urlParameters, IDictionary<string, string> payloadParameters)
            {
            return AsyncInfo.Run(async (CancellationToken cancellationToken) =>
            {
                // With no CacheId or no cache instance, the delete does nothing and completes
                // without error.
                if (!string.IsNullOrEmpty(this.queryServiceInfo.CacheId))
                    {
                    ICache cache = await CacheManager.Instance.GetCacheByIdAsync(this.queryServiceInfo.CacheId, false);

                    if (cache != null)
                        {
                        DataProviderRequest request = this.CreateRequest(urlParameters, payloadParameters, null);
                        string requestHash = request.RetrieveHash();
                        // The entry is addressed by the same request hash that HasEntryAsync and
                        // IsEntryExpiredAsync use.
                        cache.DeleteCacheEntry(requestHash);
                        }
                    }
            });
            }

        /// <summary>
        /// Creates the data provider request.
        /// </summary>
        /// <param name="urlParameters">  Parameters of URL query which resists in a URI template string </param>
        /// <param name="payloadParameters"> Parameters of Payload Query which resists in a PayLoad template string </param>
        /// <param name="transformer"> Data format transformer interface where caller can supply data transformer of their choice </param>
        /// <param name="options"> Options that are provided by the user of the query service.</param>
        /// <returns></returns>
        private DataProviderRequest CreateDataProviderRequest(
            IDictionary<string, string> urlParameters,
            IDictionary<string, string> payloadParameters,
            IDataTransform transformer,
            QueryServiceOptions options)
            {
            // Options are applied after CreateRequest. Without options, the values CreateRequest
            // set, such as the URL, method and payload, stand alone.
            DataProviderRequest request = this.CreateRequest(urlParameters, payloadParameters, transformer);

            // options could be null which would mean the caller wants us to use
            // our defaults.
            if (options != null)
                {
                // The timeout is copied as given. A value of 0 is passed through and means no
                // timeout to the fetch overloads.
                request.TimeoutInSeconds = options.NetworkTimeoutInSeconds;
                request.CheckIfModifiedSince = options.CheckIfModifiedSince;
                request.AdditionalRequestHeaders = options.RequestHeaders;
                request.CustomCacheKey = options.CustomCacheKey;
                request.RetryCount = options.RetryCount;

                // The consumer's request preference (options) should be overridden by a feature on/off configuration. Hence 
                // "AND" it with configuration value, so that QS will not set the flag if that feature is disabled by CMP.
                request.EnableAutoRefresh = options.EnableAutoRefresh && ConfigurationManager.Manifest.Networking.EnableAutoRefresh;
                request.SuspendMessaging = options.SuspendMessaging;
                request.Cookies = options.RequestCookies;
                }

            return request;
            }

        /// <summary>
        /// Creates the data provider request.
        /// </summary>
        /// <param name="urlParameters">  Parameters of URL query which resists in a URI template string </param>
        /// <param name="payloadParameters"> Parameters of Payload Query which resists in a PayLoad template string </param>
        /// <param name="transformer"> Data format transformer interface where caller can supply data transformer of their choice </param>
        /// <param name="options"> Options that are provided by the user of the query service.</param>
        /// <returns></returns>
        private DataProviderRequest CreateDataProviderRequest(
            IDictionary<string, string> urlParameters,
            IDictionary<string, string> payloadParameters,
            IDataTransform transformer,
            PrefetchQueryServiceOptions options)
            {
            // The prefetch variant copies fewer settings than the fetch variant. Retry count, auto
            // refresh and messaging suspension stay at the request defaults.
            DataProviderRequest request = this.CreateRequest(urlParameters, payloadParameters, transformer);

            // options could be null which would mean the caller wants us to use
            // our defaults.
            if (options != null)
                {
                request.TimeoutInSeconds = options.NetworkTimeoutInSeconds;
                request.CheckIfModifiedSince = options.CheckIfModifiedSince;
                request.AdditionalRequestHeaders = options.RequestHeaders;
                request.CustomCacheKey = options.CustomCacheKey;
                request.Cookies = options.RequestCookies;
                }

            return request;
            }

        /// <summary>
        /// Creates the generic data provider request.
        /// </summary>
        /// <param name="urlParameters">  Parameters of URL query which resists in a URI template string </param>
        /// <param name="payloadParameters"> Parameters of Payload Query which resists in a PayLoad template string </param>
        /// <param name="transformer"> Data format transformer interface where caller can supply data transformer of their choice </param>
        /// <returns></returns>
        private DataProviderRequest CreateRequest(
            IDictionary<string, string> urlParameters,
            IDictionary<string, string> payloadParameters,
            IDataTransform transformer)
            {
            // This is shared by fetches, prefetches and the cache lookups. Any change to the URL,
            // method or payload built here changes the request hash, and with it which cache
            // entries are found or deleted.
            DataProviderRequest request = new DataProviderRequest();
            request.DataTransformer = transformer;
            request.Url = DataUtilities.PopulateTemplate(this.queryServiceInfo.UrlTemplate, urlParameters);
            request.UseCookies = this.queryServiceInfo.UseCookies;

            // Append the version param to the url request, if it exists. The version param determines
            // which version of the CMP source we are using. Version param is not expected for all the data
            // services, so follow an explicit opt-in approach, i.e, add this param only when a data service
            // opts to include it by toggling the disableVersionParam flag to false.
            Uri uri = new Uri(request.Url);
            bool disableVersionParameter = this.queryServiceInfo.DisableVersionParam;
            // The parameter is added only when the service has not disabled it and a non-blank
            // VersionParam is configured.
            if (!disableVersionParameter && !string.IsNullOrWhiteSpace(DataServiceManager.Instance.VersionParam))
                {
                if (string.IsNullOrEmpty(uri.Query))
                    {
                    // AbsoluteUri is the normalized form of the URI. When the parameter is
                    // appended, the stored URL can differ in escaping or casing from the raw
                    // template output.
                    request.Url = uri.AbsoluteUri + "?appexv=" + DataServiceManager.Instance.VersionParam;
                    }
                else
                    {
                    request.Url = uri.AbsoluteUri + "&appexv=" + DataServiceManager.Instance.VersionParam;
                    }
                }

            request.Type = this.queryServiceInfo.Method;
            // The message is built inside a delegate, so the string is only formatted if the
            // logger invokes it.
            classLogger.WriteInfoDelegate(() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "Url requested = {0}", request.Url));

            // The method is compared by exact, case-sensitive text. Only "POST" requests get a
            // payload, and other methods leave PostRequestPayload unset.
            if (request.Type == "POST")
                {
                if (!string.IsNullOrWhiteSpace(this.queryServiceInfo.PayloadTemplate))
                    {
                    request.PostRequestPayload = DataUtilities.PopulateTemplate(this.queryServiceInfo.PayloadTemplate, payloadParameters);
                    }
                else
                    {
                    // A POST without a payload template sends an empty body, never null, and
                    // payloadParameters are ignored.
                    request.PostRequestPayload = string.Empty;
                    }
                }

            request.IgnorableErrorCodesForInstrumentation = this.queryServiceInfo.IgnorableErrorCodesForInstrumentation;

            return request;
            }
        }
    }
