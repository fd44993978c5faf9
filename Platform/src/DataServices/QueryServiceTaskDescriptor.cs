using System;
using System.Threading;
using Platform.Networking;

namespace Platform.DataServices
{
    /// <summary>
    /// Represents an object which maintains a DataProviderRequest and the associated InputSource
    /// </summary>
    internal class QueryServiceTaskDescriptor : IDisposable
    {
        /// <summary>
        /// The token for the request
        /// </summary>
        private string token;
        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// Constructor for QueryServiceTaskDescriptor
        /// </summary>
        public QueryServiceTaskDescriptor()
        {
            // Creation time is in UTC; it breaks priority ties in the task list, older tasks
            // first.
            this.CreationTime = DateTime.Now.ToUniversalTime();
            // Both events start signaled so that waiting on a descriptor outside any bundle
            // operation does not block.
            BundleOperationComplete = new ManualResetEventSlim(true);
            BundleOperationDiscard = new ManualResetEventSlim(true);
        }

        /// <summary>
        /// Gets or sets the DataProviderRequest which was sent by
        /// the client
        /// </summary>
        public DataProviderRequest DataProviderRequest { get; set; }

        /// <summary>
        /// Gets or sets the data format for the data transformer.
        /// </summary>
        public DataSourceFormat DataFormat { get; set; }

        /// <summary>
        /// Gets or sets the <code>QueryServicePriority</code> which
        /// determines when this task is run
        /// </summary>
        public QueryServicePriority Priority { get; set; }

        /// <summary>
        /// Gets the "group" id for this request.
        /// We do this to cancel the tasks later if necessary.
        /// </summary>
        public string GroupId
        {
            get; private set;
        }

        public string SubgroupId
        {
            get; private set;
        }

        /// <summary>
        /// Gets or sets the token for the request which is used to bind
        /// and/or group the request with a presentation object, and also
        /// to prefetch in the background if requested
        /// </summary>
        public string Token
        {
            get
            {
                return this.token;
            }
            set
            {
                this.token = value;
                // Group and subgroup ids are only refreshed for a non-blank token; setting null or
                // whitespace leaves the previous ids in place.
                if (!string.IsNullOrWhiteSpace(token))
                {
                    string group, sub;
                    // parse the token and get the group and sub ids
                    QueryServiceController.Instance.ParseToken(token, out group, out sub);
                    GroupId = group;
                    SubgroupId = sub;
                }

                // The cancellation source is created once, on the first non-empty token, and
                // reused after that. A whitespace-only token still creates one. A descriptor that
                // never gets a token has none, so code that cancels through
                // CancellationTokenSource must handle null.
                if (!string.IsNullOrEmpty(this.token) &&
                    this.cancellationTokenSource == null)
                {
                    this.cancellationTokenSource = new CancellationTokenSource();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of whether the request is for bypassing cache
        /// If this option is true then the cache key is computed and persisted
        /// over so that we don't do it again. This option is used to avoid issues
        /// in the event that the XML sent by the client is modified before actually
        /// initiating the retrieval
        /// </summary>
        public bool BypassCache { get; set; }

        /// <summary>
        /// Gets or sets the period in which a task must re-run.
        /// A value of 0 means the task runs only once and then does not automatically
        /// re-run.
        /// </summary>
        public int PrefetchPeriodInMinutes { get; set; }

        /// <summary>
        /// Gets or sets the <code>IDataProvider</code> instance
        /// </summary>
        public IDataProvider DataProvider { get; set; }

        /// <summary>
        /// Gets the creation time of the task descriptor
        /// </summary>
        public DateTimeOffset CreationTime { get; private set; }

        /// <summary>
        /// Gets the last run time of the task descriptor
        /// </summary>
        public DateTimeOffset LastRunTime { get; private set; }

        /// <summary>
        /// Gets or sets the boolean value whether the task is running
        /// used for book keeping gathering purposes
        /// </summary>
        public bool IsRunning { get; set; }

        /// <summary>
        /// Gets or sets the ID of the cache for the data request
        /// </summary>
        public string CacheId { get; set; }

        /// <summary>
        /// Gets or sets the memory object cache instance used for the query
        /// </summary>
        public ICache dataCache { get; set; }

        /// <summary>
        /// Gets the <code>CancellationTokenSource</code> to cancel the running tasks
        /// </summary>
        public CancellationTokenSource CancellationTokenSource
        {
            get { return this.cancellationTokenSource; }
        }

        /// <summary>
        /// Gets a boolean value of whether is a prefetch operation
        /// </summary>
        public bool IsPrefetchOperation { get; internal set; }

        /// <summary>
        /// Gets or sets the callback to invoke once a request
        /// is complete
        /// </summary>
        public QueryServiceSuccessHandler successHandler { get; internal set; }

        /// <summary>
        /// Gets or sets the callback to invoke if there is a failure
        /// </summary>
        public QueryServiceFailureHandler failureHandler { get; internal set; }

        /// <summary>
        /// Gets or sets a boolean value whether should requests needs to fail with exceptions.
        /// If set to <code>false</code> and an exception ensues then the requester will
        /// be notified with error code InternalServerError through the response.
        /// Default is <code>true</code>
        /// </summary>
        public bool FailWithException { get; set; }

        /// <summary>
        /// Gets or sets the value of the local data file which is to be served 
        /// as the response intead of calling a Query Service
        /// Default is <code>null</code>
        /// </summary>
        public string LocalDataFile { get; set; }

        /// <summary>
        /// Gets or sets the value of whether to use extended encoding for URL
        /// </summary>
        public bool UseExtendedEncoding { get; set; }

        /// <summary>
        /// Gets or sets the Id of the bundle that the request is part of
        /// Default value is null
        /// </summary>
        public string BundleId { get; set; }

        /// <summary>
        /// Gets the event used to signal when an operation is done i.e. all responses in the bundle have been put to
        /// cache
        /// </summary>
        public ManualResetEventSlim BundleOperationComplete { get; private set; }

        /// <summary>
        /// Gets the event used to signal when a bundled request is being discarded so that the persistence
        /// strategy can be abandoned if it is in progress
        /// </summary>
        public ManualResetEventSlim BundleOperationDiscard { get; private set; }

        /// <summary>
        /// Gets or sets whether this request is being run for an image
        /// </summary>
        public bool IsImage { get; set; }

        /// <summary>
        /// Gets or sets the value of whether a failed bundle will be persisted as a 
        /// partial bundle to disk if its strategy is <code>BundleStrategy.PersistIfBundleFails</code>
        /// </summary>
        public bool PersistIfBundleFails { get; set; }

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
        /// Updates the last run time to the current time
        /// </summary>
        public void UpdateLastRunTime()
        {
            this.LastRunTime = DateTimeOffset.Now.ToUniversalTime();
        }

        /// <summary>
        /// Checks if the task has just been scheduled, or if the task was last
        /// run and supposed to be run again after a past time
        /// </summary>
        /// <param name="now">Current time in UTC</param>
        /// <returns>True if the either the task has just been scheduled, or if the task was last
        /// run and supposed to be run again after a past time</returns>
        public bool IsUnscheduledOrScheduledButExpiredTask(DateTimeOffset now)
        {
            // A period of 0 is always eligible. A positive period is eligible if the task never
            // ran or if its last run plus the period is strictly before now: with a period of 30
            // and a last run at 10:00, the task becomes eligible after 10:30. A negative period is
            // never eligible. A running task is never eligible.
            bool isUnscheduledOrScheduledButExpired = (this.PrefetchPeriodInMinutes == 0) ||
                (this.PrefetchPeriodInMinutes > 0 && (this.LastRunTime == default(DateTimeOffset) ||
                DateTimeOffset.Compare(this.LastRunTime.AddMinutes(this.PrefetchPeriodInMinutes), now) < 0));
            return isUnscheduledOrScheduledButExpired && !this.IsRunning;
        }

        /// <summary>method Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>method Dispose
        /// </summary>
        /// <param name="disposing">bool disposing</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The source exists only if a non-empty token was set.
                if (this.cancellationTokenSource != null)
                {
                    this.cancellationTokenSource.Dispose();
                }
            }
        }
    }
}
