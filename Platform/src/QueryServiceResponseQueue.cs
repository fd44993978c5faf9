namespace Platform
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices.WindowsRuntime;
    using Windows.Foundation;

    /// <summary>
    /// This calls keeps the query service response data in memory instead of persisting into the cache.
    /// In order to do so it maintains a static cache object to offload the http data. 
    /// The query service response is queued up. Internally it keeps track of the response data
    /// that needs to be written to cache on a background thread instead of in the foreground thread.
    /// </summary>
    public sealed class QueryServiceResponseQueue
    {
        /// <summary>
        /// Internal data structure for the response data.
        /// </summary>
        private sealed class ResponseQueueItem
        {
            public ICache DataCache;
            public string CacheKey;
            public string OriginalUri;
            public byte[] ByteArry;
            public string ETag;
            public DateTimeOffset? ServerLastModifiedTime;
            public DateTimeOffset? ServerExpiryTime;
            public bool IsPrefetch;
            public bool IsImage;
        }

        // The static lazy initialized instance for this class.
        private static readonly Lazy<QueryServiceResponseQueue> _instance = new Lazy<QueryServiceResponseQueue>(() => new QueryServiceResponseQueue());

        /// <summary>
        /// In memory queue for each query service instances, each service instance has a unique name generated
        /// for it. Client is expected to call in memory cache commit at the end of each query item.
        /// </summary>
        private Dictionary<string, ResponseQueueItem> _responseQueue = new Dictionary<string, ResponseQueueItem>();

        /// <summary>
        /// Initialize a query service response queue
        /// </summary>
        private QueryServiceResponseQueue()
        {
        }

        /// <summary>
        /// Gets a static instance of the query service response queue.
        /// </summary>
        public static QueryServiceResponseQueue Instance
        {
            get { return _instance.Value; }
        }

        /// <summary>
        /// Internal method to add query service response data to a internal response queue.
        /// </summary>
        internal string AddToResponseQueue(ICache dataCache, string cacheKeyString, string originalUri, byte[] byteArray, string eTag, 
                                        DateTimeOffset? serverLastModifiedTime, DateTimeOffset? serverExpiryTime, bool isPrefetch, bool isImage)
        {
            string responseQueueId;
            lock (_responseQueue)
            {
                responseQueueId = Guid.NewGuid().ToString();
                // Each call gets a fresh GUID key, so the same response added twice is queued
                // twice.
                _responseQueue[responseQueueId] = new ResponseQueueItem()
                {
                    DataCache = dataCache,
                    CacheKey = cacheKeyString,
                    OriginalUri = originalUri,
                    ByteArry = byteArray,
                    ETag = eTag,
                    ServerLastModifiedTime = serverLastModifiedTime,
                    ServerExpiryTime = serverExpiryTime,
                    IsPrefetch = isPrefetch,
                    IsImage = isImage
                };
            }
            // The caller must keep this id and pass it to CommitResponseToCache; an item is
            // written only when its id is committed, and it stays in memory until then or until
            // ClearQueue.
            return responseQueueId;
        }

        /// <summary>
        /// Client will use this method to signal the completion of the query service tasks, so that
        /// data in the internal in memory response queue can be moved to cache.
        /// </summary>
        public IAsyncAction CommitResponseToCache(IList<string> fileNames)
        {
            return AsyncInfo.Run( async( cancel ) =>
            {
                var queuesToWrite = new Dictionary<string, ResponseQueueItem>();

                // Items are taken out under the lock and written after it is released, so the
                // awaits below never hold the lock; an id already committed or unknown is skipped.
                lock (_responseQueue)
                {
                    foreach (var guidString in fileNames)
                    {
                        ResponseQueueItem value = null;
                        if (_responseQueue.TryGetValue(guidString, out value))
                        {
                            if (value != null)
                            {
                                _responseQueue.Remove(guidString);
                                queuesToWrite[guidString] = value;
                            }
                        }
                    }
                }

                // Collects each distinct cache written to, so every cache is saved once after all
                // its entries are written instead of once per entry.
                HashSet<ICache> Caches = new HashSet<ICache>();

                foreach (var guidString in queuesToWrite.Keys)
                {
                    var cacheEntry = queuesToWrite[guidString];
                    // update the cache 
                    await cacheEntry.DataCache.WriteCacheEntryAsync(
                        cacheEntry.CacheKey,
                        cacheEntry.OriginalUri,
                        cacheEntry.ByteArry,
                        cacheEntry.ETag,
                        cacheEntry.ServerLastModifiedTime,
                        cacheEntry.ServerExpiryTime,
                        cacheEntry.IsPrefetch,
                        cacheEntry.IsImage,
                        cancel,
                        guidString);

                    if (!Caches.Contains(cacheEntry.DataCache))
                    {
                        Caches.Add(cacheEntry.DataCache);
                    }
                }

                // Saving happens only after every entry has been written.
                foreach (var cache in Caches)
                {
                    cache.Save(false);
                }
            });
        }

        /// <summary>
        /// Internal clear method to clear the items in the queue, when the queue is unloaded.
        /// </summary>
        public void ClearQueue()
        {
            lock (_responseQueue)
            {
                // Drops queued responses without writing them to any cache.
                _responseQueue.Clear();
            }
        }
    }
}
