namespace Platform
{
    using System;
    using System.IO.IsolatedStorage;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Threading;
    using Windows.Storage;

    /// <summary>
    /// Interface to encapsulate the services that a cache should perform.
    /// </summary>
    internal interface ICache : ILocalDataCache, ICacheAccessor
    {
        /// <summary>
        /// Gets or sets the current cache policy.
        /// </summary>
        CachePolicy Policy { get; set; }

        /// <summary>
        /// Gets the total size of all cache entries in bytes.
        /// </summary>
        int TotalSizeInBytes { get; }

        /// <summary>
        /// Saves the cache to the isolated storage area.
        /// </summary>
        /// <returns>The task encapsulating the publish process.</returns>
        Task PublishCache();

        /// <summary>
        /// Write the cache entry to the correct location in the cache folder, and add to the folder index
        /// hashtable.
        /// </summary>
        /// <param name="cacheKeyString">A string used to compute the disk location based on the hash of this string.</param>
        /// <param name="originalUri">The Uri that was used to load the byteArray stream.</param>
        /// <param name="byteArray">The stream to cache.</param>
        /// <param name="eTag">The returned response eTag from the cloud hosting service.</param>
        /// <param name="serverLastModifiedTime">The DateTime returned by the cloud hosting service to indicate the last modified time.</param>
        /// <param name="serverExpiryTime">The DateTime returned by the cloud hosting service to indicate the expiry time.</param>
        /// <param name="isPrefetch">Whether the entry is written by a prefetch request.</param>
        /// <param name="isImage">Whether the entry is an image.</param>
        /// <param name="cancel">The CancellationToken to respect.</param>
        /// <param name="fileName">Optional custom file name.</param>
        /// <returns>The cache entry generated.</returns>
        Task<CacheEntry> WriteCacheEntryAsync(string cacheKeyString, 
            string originalUri, 
            byte[] byteArray, 
            string eTag, 
            DateTimeOffset? serverLastModifiedTime,
            DateTimeOffset? serverExpiryTime,
            bool isPrefetch,
            bool isImage,
            CancellationToken cancel = default(CancellationToken),
            string fileName = null);

        /// <summary>
        /// Creates an empty cache entry, and add to the folder index hashtable.
        /// </summary>
        /// <param name="cacheKeyString">A string used to compute the disk location based on the hash of this string.</param>
        /// <param name="originalUri">The Uri used to load the byteArray stream.</param>
        /// <returns>The cache entry generated.</returns>
        CacheEntry CreateEmptyCacheEntry(string cacheKeyString, string originalUri);

        /// <summary>
        /// Set the cache entry to current, with the given eTag, time times, and expiry times.
        /// </summary>
        /// <param name="cacheKeyString">A string used to compute the disk location based on the hash of this string.</param>
        /// <param name="eTag">The returned response eTag from the cloud hosting service.</param>
        /// <param name="serverLastModifiedTime">The DateTime returned by the cloud hosting service to indicate the last modified time.</param>
        /// <param name="serverExpiryTime">The DateTime returned by the cloud hosting service to indicate the expiry time.</param>
        /// <returns>The cache entry updated.</returns>
        CacheEntry MakeCacheEntryCurrent(string cacheKeyString, 
        string eTag,
        DateTimeOffset? serverLastModifiedTime,
        DateTimeOffset? serverExpiryTime);

        /// <summary>
        /// Delete the cache entry with the given key.
        /// </summary>
        /// <param name="key">The key of the entry to delete.</param>
        void DeleteCacheEntry(string key);

        /// <summary>
        /// Takes the cache key, the entry to record under it, and the storage file that holds the
        /// entry's data.
        /// </summary>
        Task MoveAndAddEntryAsync(string cacheKeyString, CacheEntry entry, StorageFile file);

        /// <summary>
        /// Write the byte array in memory to the designated file of the cached entry
        /// </summary>
        /// <param name="fileName">Name of the file to be written to</param>
        /// <param name="byteArray">The byte array in memory</param>
        /// <param name="cancel">The CancellationToken to respect.</param>
        Task<StorageFile> WriteFileAsync(string fileName, byte[] byteArray, CancellationToken cancel = default(CancellationToken));

        /// <summary>
        /// Delete a file from the cache.
        /// </summary>
        Task DeleteFileAsync(string fileName, int size, bool isImage, CancellationToken cancel = default(CancellationToken));

        /// <summary>
        /// Saves the cache.
        /// </summary>
        /// <param name="forceSave">If set to true, save even if nothing has changed.</param>
        void Save(bool forceSave = false);

        /// <summary>
        /// Serialize the cache metadata to disk, if this is invoked on the main UI thread it will be executed
        /// in a background thread.
        /// </summary>
        /// <param name="forceSerialize">If set to true, serialize to disk each time this method is called disregarding if metadata has changed from last serialization.</param>
        void SerializeMetadataToDisk(bool forceSerialize);       

        /// <summary>
        /// Returns true if the cache is a bundle cache. If false, indicates that the treatment for cache service is identical to Normal cache.
        /// </summary>
        /// <returns>True/False.</returns>
        bool IsBundleCache();
    }
}
