namespace Platform
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Interface to be exposed from an object which deals with locally cached data.
    /// </summary>
    internal interface ILocalDataCache
    {
        /// <summary>
        /// Gets or sets the Cache ID
        /// <remarks>The cache id can generated multiple times in the lifetime of the object
        /// it can be used to view if the cache has been fully intialized yet (since this 
        /// can be dynamically constructed. </remarks>
        /// </summary>
        string CacheId { get; set; }

        /// <summary>
        /// Initializes cache metadata index, then loads metadata from disk, and starts a background thread to save metadata to disk.
        /// </summary>
        void InitializeCacheMetadata();

        /// <summary>
        /// Asynchronously initializes cache metadata index, then loads metadata from disk, and starts a background thread to save metadata to disk.
        /// </summary>
        /// <returns>An awaitable task</returns>
        Task InitializeCacheMetadataAsync();

        /// <summary>
        /// Load the serialized cache hashtable from disk if it exist.
        /// </summary>
        void DeserializeMetadataFromDisk();

        /// <summary>
        /// Gets a value indicating if the InitializeAsync method has been invoked.
        /// </summary>
        bool IsInitializeAsyncInvoked { get; }

        /// <summary>
        /// Returns the CacheFolder that contains the cache metdata.
        /// </summary>
        /// <returns>The CacheFolder that contains the cache metdata.</returns>
        CacheFolder GetCacheMetadataFolder();

        /// <summary>
        /// Deletes the metadata entries corresponding to the respective cache. This method
        /// does not save the changes to the disk.
        /// </summary>
        /// <returns>List of cache metadata entries</returns>
        List<KeyValuePair<string, CacheEntry>> DeleteMetaDataEntries();

        /// <summary>
        /// Initialize the cache with the given unique identifier
        /// </summary>
        /// <param name="uniqueCacheIdentifier">The unique identifier for the cache.</param>
        /// <param name="rootFolder">Where the cache is stored</param>
        void Initialize(string uniqueCacheIdentifier, CacheFolder rootFolder);

        /// <summary>
        /// Read a cache entry from the cache folder.
        /// </summary>
        /// <param name="cacheKeyString">A string used to compute the disk location based on the hash of this string.</param>
        /// <param name="cancel">The CancellationToken to respect</param>
        /// <returns>A task containing the stream of the cached entry.</returns>
        Task<CacheResponse> ReadCacheEntryAsync(string cacheKeyString, CancellationToken cancel = default(CancellationToken));

        /// <summary>
        /// Read a cache entry from the cache folder.
        /// </summary>
        /// <param name="cacheKeyString">A string used to compute the disk location based on the hash of this string.</param>
        /// <param name="retrieveLocalUri">Specifies whether we should retrieve the local URI or not.</param>
        /// <param name="cancel">The CancellationToken to respect</param>
        /// <returns>A task containing the stream of the cached entry.</returns>
        Task<CacheResponse> ReadCacheEntryAsync(string cacheKeyString, bool retrieveLocalUri, CancellationToken cancel = default(CancellationToken));

        /// <summary>
        /// Returns a <see cref="Task"/> containing if the cache entry for the given string exist.
        /// </summary>
        /// <param name="cacheKeyString">A string used to compute the disk location based on the hash of this string.</param>
        /// <param name="cancel">The CancellationToken to respect</param>
        /// <returns>A <see cref="Task"/> containing if the cache entry for the given string exist.</returns>
        Task<bool> CacheEntryExistsAsync(string cacheKeyString, CancellationToken cancel = default(CancellationToken));

        /// <summary>
        /// Returns if the cached entry is valid or stale.
        /// </summary>
        /// <param name="entry">The cache entry to query.</param>
        /// <param name="now">The current time as recorded by the service.</param>
        /// <returns>If the cached entry is valid (not expired/stale).</returns>
        bool IsCachedEntryValid(CacheEntry entry, DateTime now);

        /// <summary>
        /// Returns a value indicating if a cached entry can be refreshed based on its active start time. 
        /// For example an expired item should not be refreshed until its active start time.
        /// </summary>
        /// <param name="now">The current date.</param>
        /// <returns>True/False to indicate if we can refresh the cache item.</returns>
        bool CanRefreshCacheBasedOnActiveStartTime(DateTime now);

        /// <summary>
        /// Returns the expiry date for a cached entry.
        /// </summary>
        /// <param name="entry">The entry to query.</param>
        /// <returns>The expiry date.</returns>
        DateTimeOffset CacheEntryExpiryDate(CacheEntry entry);

        /// <summary>
        /// Returns the cache entry for the given string.
        /// </summary>
        /// <param name="cacheKeyString">A string used to compute the disk location based on the hash of this string.</param>
        /// <returns>The cache entry for the given string.</returns>
        CacheEntry GetCacheEntry(string cacheKeyString);

        /// <summary>
        /// Read an entire file into a byte array
        /// </summary>
        /// <param name="fileName">The name of the file to read.</param>
        /// <param name="cancel">The CancellationToken to respect</param>
        /// <returns>A task containing the bytes of the file.</returns>
        Task<byte[]> ReadFileAsync(string fileName, CancellationToken cancel);

        /// <summary>
        /// Disposes the resources held by the <see cref="ILocalDataCache"/>
        /// </summary>
        void Dispose();
    }
}
