namespace Platform.DataServices
{
    /// <summary>
    /// Enum to describe the possible query service status codes.
    /// </summary>
    public enum QueryServiceStatusCode
    {
        /// <summary>
        /// A dummy status
        /// </summary>
        None,

        /// <summary>
        /// A query is checking to see if a cached entry is available.
        /// </summary>
        CheckingCache = 2,

        /// <summary>
        /// A query found a cached entry.
        /// </summary>
        CachedEntryFound,

        /// <summary>
        /// The query is attempting to pingthe network.
        /// </summary>
        AttemptingNetworkFetch,

        /// <summary>
        /// The data has arrived from the network and is being transformed.
        /// </summary>
        TransformingData,

        /// <summary>
        /// An error has occurred.
        /// </summary>
        Error,

        /// <summary>
        /// No cached entry was found for this request so we will attempt to query the network.
        /// </summary>
        CachedEntryNotFound,

        /// <summary>
        /// A previous query has failed so we are retrying it.
        /// </summary>
        Retrying,

        /// <summary>
        /// A performance shutdown has occurred, this task may or may not be retried by the agent in the future.
        /// </summary>
        Suspending,

        /// <summary>
        /// A previous query has been suspended but the performance threshold was recovered and its being resumed.
        /// </summary>
        Resuming,

        /// <summary>
        /// A query has completed.
        /// </summary>
        OperationComplete
    }    
}
