using System;
using System.Collections.Generic;
using System.Globalization;
using Platform.Configuration;
using Platform.Diagnostics;

namespace Platform.DataServices
{
    /// <summary>
    /// Represents a configurable interface for a Query Service
    /// </summary>
    public sealed class QueryServiceOptions
    {
        /// <summary>
        /// Backing field for RetryCount, kept in the range 0 to 10 by both the default constructor
        /// and the setter.
        /// </summary>
        private int retryCount;

        /// <summary>
        /// Creates an instance of the QueryServiceOptions class
        /// </summary>
        public QueryServiceOptions()
        {
            this.CheckIfModifiedSince = true;
            this.RequestHeaders = new Dictionary<string, string>();
            this.RequestCookies = new Dictionary<string, string>();
            this.FailWithException = true;
            this.retryCount = 10;
            // The configured retry count from the manifest is clamped to 0..10, replacing the 10
            // assigned above; a manifest value of 25 gives 10 and -3 gives 0.
            this.retryCount = Math.Max(0, Math.Min(ConfigurationManager.Manifest.Networking.RetryCount, 10));
            this.EnableAutoRefresh = false;
            // Defaults chosen here are the values the copy constructor carries forward unless a
            // caller changed them.
            this.SuspendMessaging = QueryServiceMessaging.None;
            this.PersistIfBundleFails = null;
            this.QueueResponseInMemory = false;
            this.HonorServerExpiryTime = false;
        }

        /// <summary>
        /// Creates a copy of given options
        /// </summary>
        /// <param name="newOptions">Default instance</param>
        public QueryServiceOptions(QueryServiceOptions newOptions)
        {
            this.CheckIfModifiedSince = newOptions.CheckIfModifiedSince;
            // Header and cookie dictionaries are copied into new instances so edits to the copy do
            // not affect the source options, but the string keys and values are shared.
            this.RequestHeaders = new Dictionary<string, string>(newOptions.RequestHeaders);
            this.FailWithException = newOptions.FailWithException;
            // Copies the backing field directly, so the value is already within 0..10 and the
            // setter's clamp is not needed.
            this.retryCount = newOptions.retryCount;
            this.EnableAutoRefresh = newOptions.EnableAutoRefresh;
            this.SuspendMessaging = newOptions.SuspendMessaging;
            this.PersistIfBundleFails = newOptions.PersistIfBundleFails;
            this.BypassCache = newOptions.BypassCache;
            this.NetworkTimeoutInSeconds = newOptions.NetworkTimeoutInSeconds;
            this.FailWithException = newOptions.FailWithException;
            this.CustomCacheKey = newOptions.CustomCacheKey;
            this.LocalDataFile = newOptions.LocalDataFile;
            this.UseExtendedEncoding = newOptions.UseExtendedEncoding;
            this.UseCompatDataModel = newOptions.UseCompatDataModel;
            this.BundleId = newOptions.BundleId;
            this.RequestCookies = new Dictionary<string, string>(newOptions.RequestCookies);
            this.QueueResponseInMemory = newOptions.QueueResponseInMemory;
            this.HonorServerExpiryTime = newOptions.HonorServerExpiryTime;
        }

        /// <summary>
        /// Gets or sets the value of whether the client wants to explicitly bypass the cache
        /// Default is <code>false</code>
        /// </summary>
        public bool BypassCache { get; set; }

        /// <summary>
        /// Gets or sets the query timeout in seconds. 
        /// If set to 0, the timeout is set to an appropriate value
        /// Default is 0
        /// </summary>
        public double NetworkTimeoutInSeconds { get; set; }

        /// <summary>
        /// Logs the options set in the Query Service Options
        /// </summary>
        public void PrintOptions()
        {
            // The message is built inside a delegate so formatting only happens when the logger
            // actually writes info.
            classLogger.WriteInfoDelegate(() =>
                string.Format(CultureInfo.InvariantCulture,
                "QueryServiceOptions: BypassCache = {0}, NetworkTimeout = {1}",
                BypassCache, NetworkTimeoutInSeconds));
        }

        /// <summary>
        /// Gets or sets the option of checking if the resource has been modified since the 
        /// last time. This option is used only for web requests and is ignored for other
        /// kind of requests
        /// Default is <code>true</code>
        /// </summary>
        public bool CheckIfModifiedSince { get; set; }

        /// <summary>
        /// Gets the additional HTTP request headers to be sent with the request
        /// </summary>
        public IDictionary<string, string> RequestHeaders { get; private set; }

        /// <summary>
        /// Gets or sets a boolean value whether should requests needs to fail with exceptions.
        /// If set to <code>false</code> and an exception ensues then the requester will
        /// be notified with error code InternalServerError through the response.
        /// Default is <code>true</code>
        /// </summary>
        public bool FailWithException { get; set; }

        /// <summary>
        /// Gets or sets the  custom key to store and retrieve response from cache
        /// </summary>
        public string CustomCacheKey { get; set; }

        /// <summary>
        /// Gets or sets the value of the local data file which is to be served 
        /// as the response intead of calling a Query Service
        /// Default is <code>null</code>
        /// </summary>
        public string LocalDataFile { get; set; }

        /// <summary>
        /// Gets or sets the value of the retry count if there is a retrieval error
        /// </summary>
        public int RetryCount
        {
            get { return retryCount; }
            // Any assigned value is clamped to 0..10: 15 becomes 10, -1 becomes 0.
            set { retryCount = Math.Min(Math.Max(0, value), 10); }
        }

        /// <summary>
        /// Gets or sets the option of the decision about whether to enable prefetch 
        /// if the query service is providing a cached response from the cache (already prefetched) 
        /// </summary>
        public bool EnableAutoRefresh { get; set; }

        /// <summary>
        /// Gets or sets the option of whether use extended encoding for URL
        /// </summary>
        public bool UseExtendedEncoding { get; set; }

        /// <summary>
        /// Gets or sets the option of whether to use compat data model for item exchange
        /// </summary>
        public bool UseCompatDataModel { get; set; }

        /// <summary>
        /// Gets or sets the type of message the user wants to receive.
        /// With this option user can subscribe to a subset of what is coming and hence
        /// boost his part of prefetch operation.
        /// </summary>
        public QueryServiceMessaging SuspendMessaging { get; set; }

        /// <summary>
        /// Gets or sets the ID of the bundle that the request is part of
        /// </summary>
        public string BundleId { get; set; }

        /// <summary>
        /// Gets or sets the value of whether a failed bundle will be persisted as a 
        /// partial bundle to disk if its strategy is <code>BundleStrategy.PersistIfBundleFails</code>
        /// Default is <code>null</code> which translates to true in the context of a failed bundle
        /// but these options will be used on non-bundle requests as well
        /// </summary>
        public bool? PersistIfBundleFails { get; set; }

        /// <summary>
        /// Gets or sets the value of whether this requests response should be queued in memory if the 
        /// cache entry expires
        /// Default is <code>false</code>
        /// </summary>
        public bool QueueResponseInMemory { get; set; }

        /// <summary>
        /// Gets or sets the value of whether or not QueryService will honor the expiration headers sent from AK server.
        /// If set to true, and the AK server sends expiration headers, QueryService honors them and use them as
        /// part of the caching strategy.
        /// Default is <code>false</code>
        /// </summary>
        public bool HonorServerExpiryTime { get; set; }

        /// <summary>
        /// Gets the additional HTTP request cookies to be sent with the request
        /// </summary>
        public IDictionary<string, string> RequestCookies { get; private set; }
        /// <summary>
        /// One logger per type, shared by every options instance.
        /// </summary>
        private static LogCategory classLogger = new LogCategory(typeof(QueryServiceOptions));
    }

    /// <summary>
    /// Represents a configurable interface for a pre-fetch Query Service
    /// </summary>
    public sealed class PrefetchQueryServiceOptions
    {
        /// <summary>
        /// Creates a default instance of a Query Service option
        /// </summary>
        public PrefetchQueryServiceOptions()
        {
            // Only these members get non-default values; BypassCache, timeout, token and period
            // start at false, 0 and null.
            this.CheckIfModifiedSince = true;
            this.RequestHeaders = new Dictionary<string, string>();
            this.Priority = QueryServicePriority.Medium;
            // Cookies and headers start empty rather than null, so callers can add to them
            // directly.
            this.RequestCookies = new Dictionary<string, string>();
        }

        /// <summary>
        /// Gets or sets the value of whether the client wants to explicitly bypass the cache
        /// Default is <code>false</code>
        /// </summary>
        public bool BypassCache { get; set; }

        /// <summary>
        /// Gets or sets the query timeout in seconds. 
        /// If set to 0, the timeout is set to an appropriate value
        /// Default is 0
        /// </summary>
        public double NetworkTimeoutInSeconds { get; set; }

        /// <summary>
        /// Gets or sets the value of the priority with which to run the pre-fetch operation
        /// Default is <code>QueryServicePriority.Medium</code>
        /// </summary>
        public QueryServicePriority Priority { get; set; }

        /// <summary>
        /// When prefetch is in progress, gets or sets the token which the Query Service
        /// returns as <code>ResponseData.Token</code> in the beginning of the opertion. 
        /// This token can be stored and resused for cancelling a specific Pre-fetch operation 
        /// in the future.
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// Gets or sets the prefetch period in minutes.
        /// If this value is 0, prefetch operation is run just once when invoked. If the value is greater than 0, 
        /// a prefetch operation is run immediately, and then at every end of PrefetchPeriodInMinutes.
        /// </summary>
        public int PrefetchPeriodInMinutes { get; set; }

        /// <summary>
        /// Logs the options set in the prefetch query service 
        /// </summary>
        public void PrintOptions()
        {
            // Formatting is deferred into the delegate so it runs only when info logging is
            // written.
            classLogger.WriteInfoDelegate(() =>
                string.Format(CultureInfo.InvariantCulture,
                "PrefetchQueryServiceOptions: BypassCache = {0}, NetworkTimeout = {1}, Priority = {2}, Token = {3}, Prefetch period = {4}",
                BypassCache, NetworkTimeoutInSeconds, Priority, Token, PrefetchPeriodInMinutes));
        }

        /// <summary>
        /// Gets or sets the option of checking if the resource has been modified since the 
        /// last time. This option is used only for web requests and is ignored for other
        /// kind of requests
        /// Default is <code>true</code>
        /// </summary>
        public bool CheckIfModifiedSince { get; set; }

        /// <summary>
        /// Gets the additional HTTP request headers to be sent with the request
        /// </summary>
        public IDictionary<string, string> RequestHeaders { get; private set; }

        /// <summary>
        /// Gets or sets the  custom key to store and retrieve response from cache
        /// </summary>
        public string CustomCacheKey { get; set; }
        /// <summary>
        /// Gets the additional HTTP request cookies to be sent with the request
        /// </summary>
        public IDictionary<string, string> RequestCookies { get; private set; }

        /// <summary>
        /// Gets or sets the ID of the bundle that the request is part of
        /// </summary>
        public string BundleId { get; set; }

        /// <summary>
        /// One logger shared by all prefetch option instances.
        /// </summary>
        private static LogCategory classLogger = new LogCategory(typeof(PrefetchQueryServiceOptions));
    }

    /// <summary>
    /// Represents an object which represents an interim update while a 
    /// Query Service is still carrying on retrieval of the requested resource
    /// </summary>
    public sealed class QueryServiceProgress
    {
        /// <summary>
        /// Gets or sets the message related to the progress update notification.
        /// For example, if the Query Service has retried (because of an error) a request with a
        /// server, the Message = "Retrying with url xyz.com"
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the status code
        /// For example, if the <code>ResponseData</code> is not avaliable at this and the 
        /// Query Service has retried (because of an error) a request with a
        /// server, the StatusCode = <code>QueryServiceStatusCode.Retrying</code>
        /// </summary>
        public QueryServiceStatusCode StatusCode { get; set; }

        /// <summary>
        /// Gets or sets the <code>ResponseData</code> available in the form of a local storage
        /// response.
        /// Default value = <code>null</code>
        /// </summary>
        public ResponseData CachedResponse { get; set; }
    }
}
