#region Using Directives
using Platform.DataServices;
using Platform.Networking;
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
#endregion

namespace Platform
{
    /// <summary>
    /// ImageService object to handle the downloading and caching of image files    
    /// </summary>
    public sealed class ImageService
    {

        #region Private data members
        
        /// <summary>
        /// the cache id is the unique identifier we use o fetch the cache.
        /// </summary>
        private string cacheId;

        private IDataProvider dataProvider;
        #endregion

        #region Constructor

        /// <summary>
        /// Defaults to a NetworkProvider; the internal overload lets another IDataProvider be
        /// supplied.
        /// </summary>
        public ImageService(string cacheId)
            : this(cacheId, new NetworkProvider())
        {
        }

        internal ImageService(string cacheId, IDataProvider pProvider)
        {
            this.cacheId = cacheId;
            this.dataProvider = pProvider;
        }

        #endregion

        #region Public members

        public string GetCacheId()
        {
            return cacheId;
        }

        /// <summary>
        /// Method for FetchImageAsync
        /// </summary>
        /// <param name="uri">URL of the image to be downloaded</param>
        /// <returns>Async IOperation of ResponseData to handle the Response from the Http request</returns>
        public IAsyncOperationWithProgress<ResponseData, Platform.DataServices.QueryServiceProgress> FetchImageAsync(string uri)
        {
            //No options is passed, default options are used.
            QueryServiceOptions queryServiceOption = new QueryServiceOptions();
            // Unlike DownloadImageAsync(uri, options), this overload asks for the local uri of the
            // cached file.
            return DownloadImageAsync(uri, queryServiceOption, true);
        }

        /// <summary>
        /// Method for DownloadImageAsync
        /// </summary>
        /// <param name="uri">URL of the image to be downloaded</param>
        /// <param name="options">Options to be used for the download operation</param>
        /// <returns>Async IOperation of ResponseData to handle the Response from the Http request</returns>
        public IAsyncOperationWithProgress<ResponseData, Platform.DataServices.QueryServiceProgress> DownloadImageAsync(string uri, QueryServiceOptions options)
        {
            // Passes false, so the response does not ask for a local uri.
            return DownloadImageAsync(uri, options, false);
        }

        public IAsyncOperationWithProgress<ResponseData, Platform.DataServices.QueryServiceProgress> DownloadImageAsync(string uri, QueryServiceOptions options, bool retrieveLocalUrl)
        {
            return AsyncInfo.Run<ResponseData, Platform.DataServices.QueryServiceProgress>( ( cancellationToken, progress ) =>
            {
                //If the given uri is null or empty, response back with an exception
                if (String.IsNullOrEmpty(uri))
                {
                    // Checked inside the async body, so a null or empty uri faults the returned
                    // operation rather than throwing at the call site.
                    throw new PlatformException(PlatformExceptionCode.InvalidUriException);
                }

                QueryServiceTaskDescriptor serviceDescriptor = new QueryServiceTaskDescriptor();
                // The timeout is fixed at 1200 seconds for every download; the options carry no
                // timeout here, unlike prefetch.
                serviceDescriptor.DataProviderRequest = new DataProviderRequest() { Url = uri, CheckIfModifiedSince=options.CheckIfModifiedSince, AdditionalRequestHeaders = options.RequestHeaders, TimeoutInSeconds = 1200d, Type = "GET", EnableAutoRefresh = options.EnableAutoRefresh, ReturnLocalUri = retrieveLocalUrl };
                serviceDescriptor.DataProvider = dataProvider;
                serviceDescriptor.DataFormat = DataSourceFormat.None;
                serviceDescriptor.BypassCache = options.BypassCache;
                serviceDescriptor.LocalDataFile = options.LocalDataFile;
                serviceDescriptor.FailWithException = options.FailWithException;
                serviceDescriptor.IsImage = true; 

                //bundle id is overwritten to cacheid
                serviceDescriptor.BundleId = options.BundleId;
                // When BundleId is blank the service's own cacheId is used, otherwise the bundle
                // id doubles as the cache id, so entries land in the bundle's cache rather than
                // this service's.
                serviceDescriptor.CacheId = String.IsNullOrWhiteSpace(options.BundleId) ? cacheId : options.BundleId;
                // Unset means true: the response is still persisted when the bundle fails.
                serviceDescriptor.PersistIfBundleFails = options.PersistIfBundleFails ?? true;
                serviceDescriptor.QueueResponseInMemory = options.QueueResponseInMemory;
                // Image downloads always honour the server expiry time, whatever the options say.
                serviceDescriptor.HonorServerExpiryTime = true;
                  
                // Runs on the AsyncInfo worker with the caller's progress and cancellation, so
                // cancelling the returned operation reaches the controller task.
                var responseData = QueryServiceController.Instance.ExecuteQueryServiceTask(serviceDescriptor, progress, cancellationToken);
                return responseData;
            } );
        }

        /// <summary>
        /// Method to prefetches an image with the default prefetch options
        /// </summary>
        /// <param name="uri">URL of the image to be prefetched</param>
        public void PrefetchImage(string uri)
        {
            PrefetchImage(uri, new PrefetchQueryServiceOptions());
        }

        /// <summary>
        /// Method to prefetches an image short version
        /// </summary>
        /// <param name="uri">URL of the image to be prefetched</param>
        /// <param name="options">Options to be used for the prefetch operation</param>
        public void PrefetchImage(string uri, PrefetchQueryServiceOptions options)
        {
            PrefetchImage(uri, options, null, null);
        }

        /// <summary>
        /// Method to prefetches an image long version
        /// </summary>
        /// <param name="uri">URL of the image to be prefetched</param>
        /// <param name="options">Options to be used for the prefetch operation</param>
        /// <param name="successCallback">Callback function to be called when prefetch was successful</param>
        /// <param name="failureCallback">callback function to be called when prefetch fails.</param>
        public void PrefetchImage(string uri, PrefetchQueryServiceOptions options, QueryServiceSuccessHandler successCallback, QueryServiceFailureHandler failureCallback)
        {

            // Prefetches always request the local uri and take their timeout from the options;
            // CacheId follows the same bundle fallback as DownloadImageAsync.
            QueryServiceTaskDescriptor imageDownloadDescriptor = new QueryServiceTaskDescriptor()
            {
                DataProviderRequest = new DataProviderRequest() { TimeoutInSeconds = options.NetworkTimeoutInSeconds, Type = "GET", Url = uri, ReturnLocalUri = true },
                DataProvider = dataProvider,
                Priority = options.Priority,
                BypassCache = options.BypassCache,

                //Overwrite the bundleid if it was not specified.
                BundleId = options.BundleId,
                CacheId = String.IsNullOrWhiteSpace(options.BundleId) ? cacheId : options.BundleId,

                Token = options.Token,
                IsPrefetchOperation = true
            };

            // Either handler may be null, as the short overload passes null for both.
            imageDownloadDescriptor.successHandler = successCallback;
            imageDownloadDescriptor.failureHandler = failureCallback;

            // Only queues the task; this method returns before the image is fetched.
            Platform.DataServices.QueryServiceController.Instance.AddQueryServicePrefetchTask(
                imageDownloadDescriptor);
        }

        /// <summary>
        /// Cancel all the outstanding prefetch operations.
        /// </summary>
        public async void CancelPrefetch()
        {
            // async void: the caller cannot await completion and any exception is not returned to
            // it.
            await QueryServiceController.Instance.CancelPrefetchOperations();
        }

        /// <summary>
        /// Cancel the outstanding prefetch operations identified by the passed in token.
        /// </summary>
        /// <param name="token">The token identifying the prefetch operations to be cancelled</param>
        public async void CancelPrefetch(string token)
        {
            await QueryServiceController.Instance.CancelPrefetchOperations(token);
        }

        /// <summary>
        /// Method to check whether we have a cached entry
        /// </summary>
        /// <param name="uri">The uri we want to check to see if we have a cached entry</param>
        /// <returns>Async IOperation to handle the response from the GetCacheEntry call</returns>
        /// <LinkedWith>cacheId</LinkedWith>
        public IAsyncOperation<bool> HasEntryAsync(String uri)
        {
            return AsyncInfo.Run(async (cancellationToken) =>
            {
                // An empty cacheId or a cache that cannot be found reports false, the same as a
                // missing entry.
                if (!String.IsNullOrEmpty(cacheId))
                {
                    var currentCache = await CacheManager.Instance.GetCacheByIdAsync(cacheId);
                    if (currentCache != null)
                    {
                        DataProviderRequest currentRequest = new DataProviderRequest() { Url = uri, Type = "GET" };
                        // The key is the hash of a GET request for the uri, so a lookup matches
                        // only entries stored under the same uri string with no extra request
                        // fields.
                        string key = currentRequest.RetrieveHash();
                        CacheEntry entry = currentCache.GetCacheEntry(key);
                        if (entry != null)
                        {
                            return true;
                        }
                    }
                }
                return false;
            });
        }

        /// <summary>
        /// Synchronous counterpart that looks in the cache named by cacheIdentifier instead of this
        /// instance's cacheId.
        /// </summary>
        public static bool HasEntry(string uri, string cacheIdentifier)
        {
            if (!String.IsNullOrEmpty(cacheIdentifier))
            {
                var currentCache = CacheManager.Instance.GetCacheById(cacheIdentifier);
                if (currentCache != null)
                {
                    DataProviderRequest currentRequest = new DataProviderRequest() { Url = uri, Type = "GET" };
                    string key = currentRequest.RetrieveHash();
                    CacheEntry entry = currentCache.GetCacheEntry(key);

                    if (entry != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Determines whether the entry has expired or not 
        /// </summary>
        /// <param name="uri">The string pointing to image file whose cache content we want to check.
        /// It should be the same as the string used to create the HttpRequestMessage</param>
        /// <returns>result as to whether the entry has expired or not. false means a non-existent(or whose null) entry is always not expired</returns>
        /// <remarks>If there is no entry in cache then this returns false.</remarks>
        /// <LinkedWith>cacheId</LinkedWith>
        public IAsyncOperation<bool> IsEntryExpiredAsync(String uri)
        {
            return AsyncInfo.Run(async (cancellationToken) =>
            {

                if (!String.IsNullOrEmpty(cacheId))
                {
                    var currentCache = await CacheManager.Instance.GetCacheByIdAsync(cacheId);
                    if (currentCache != null)
                    {
                        DataProviderRequest currentRequest = new DataProviderRequest() { Url = uri, Type = "GET" };
                        string key = currentRequest.RetrieveHash();
                        CacheEntry entry = currentCache.GetCacheEntry(key);

                        if (entry != null)
                        {
                            // Compares against the current UTC time; a missing entry reports
                            // false, meaning not expired.
                            return !currentCache.IsCachedEntryValid(entry, DateTime.Now.ToUniversalTime());
                        }
                    }
                }
                return false;
            });
        }

        /// <summary>
        /// Deletes the cached entry for the given uri.
        /// </summary>
        /// <param name="uri">The string pointing to image file whose cache content we want to check.
        /// It should be the same as the string used to create the DataProviderRequest</param>
        /// <returns>the async action for the operation</returns>
        /// <LinkedWith>cacheId</LinkedWith>
        public IAsyncAction DeleteCacheEntryAsync(String uri)
        {
            return AsyncInfo.Run(async (cancellationToken) =>
            {
                if (!String.IsNullOrEmpty(cacheId))
                {
                    // Get the associated cache by Id
                    var currentCache = await CacheManager.Instance.GetCacheByIdAsync(cacheId);
                    //Check that the current cache is not null
                    if (currentCache != null)
                    {
                        DataProviderRequest currentRequest = new DataProviderRequest() { Url = uri, Type = "GET" };
                        string key = currentRequest.RetrieveHash();

                        // Nothing happens when cacheId is empty or the cache cannot be found.
                        currentCache.DeleteCacheEntry(key);
                    }
                }
            });
        }
        #endregion
    }
}
