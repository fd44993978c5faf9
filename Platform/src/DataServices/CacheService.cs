namespace Platform.DataServices
{
    using Platform.Configuration;
    using Platform.Diagnostics;
    using System;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// The response returned by the CacheService class.
    /// </summary>
    public sealed class CacheServiceResponse
    {
        /// <summary>
        /// Initializes a new instance of the CacheServiceResponse class.
        /// </summary>
        /// <param name="fileName">Found cache entry file name.</param>
        /// <param name="expiryTime">Expiry time of the cache entry.</param>
        internal CacheServiceResponse(string fileName, DateTimeOffset expiryTime)
        {
            this.FileName = fileName;
            this.ExpiryTime = expiryTime;
        }

        /// <summary>
        /// Gets the found cache entry file name.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// Gets the expiry time of the cache entry.
        /// </summary>
        public DateTimeOffset ExpiryTime { get; private set; }
    }

    /// <summary>
    /// The CacheService class provides an interface for interacting with a
    /// cache. This happens in a set of steps.
    /// 
    /// 1) Create a cache service object using the cache ID.
    /// 2) Perform operations on the cache that the service provides
    /// </summary>
    public sealed class CacheService
    {
        string _cacheId;
        ICache _cache;
        int _inMemorySize;

        /// <summary>Gets the sum of all caches' size.</summary>
        public static int CacheSizeInBytes
        {
            get { return CacheManager.Instance.GetSizeOfCaches(); }
        }

        /// <summary>Initializes an instance of a cache service.</summary>
        /// <param name="cacheId">The cache ID of the desired cache.</param>
        /// <exception cref=" Platform.PlatformException">
        /// <para>InvalidCacheId: The cache ID supplied was not valid.</para>
        /// </exception>
        public CacheService(string cacheId)
        {
            try
            {
                _cacheId = cacheId;
                // A null result becomes InvalidCacheId here, and the catch below logs it and
                // rethrows it unchanged.
                _cache = CacheManager.Instance.GetCacheById(_cacheId);
                if (_cache == null)
                {
                    throw new PlatformException(PlatformExceptionCode.InvalidCacheId);
                }

                // The configuration cache is matched without regard to case and takes a fixed
                // in-memory size, so it needs no manifest entry. Every other ID must have one.
                if (!String.Equals(cacheId, CacheManager.ConfigurationCacheId, System.StringComparison.OrdinalIgnoreCase))
                {
                    // First throws when no manifest cache has this exact, case-sensitive ID. The
                    // catch below logs that and rethrows it.
                    var cacheManifest = ConfigurationManager.Manifest.Caches.First(manifest => manifest.Id == _cacheId);
                    _inMemorySize = cacheManifest.InMemorySize;
                }
                else
                {
                    _inMemorySize = 5;
                }
            }
            catch (Exception e)
            {
                classLogger.Write(DiagnosticLogLevel.Error, "Exception in Platform.DataServices.CacheService(String cacheId) for cacheId : " + cacheId + " " + e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Attempts to find a local file given a particular key. If the local file was not found, a location for
        /// an empty cache entry is provided.
        /// </summary>
        /// <param name="key">Key of the item that should be stored on disk after this operation completes.</param>
        /// <returns>Path to the non-empty or empty cache entry.
        /// </returns>
        public CacheServiceResponse RetrieveOrAddEntry(string key)
        {
            // Every operation looks entries up by this hash of the key, so a key maps to the same
            // entry only while ComputeHash stays stable.
            var hash = DataUtilities.ComputeHash(key);

            // When an entry is found it is made current. When none is found the result is null and
            // an empty one is created below.
            CacheEntry entry = _cache.MakeCacheEntryCurrent(hash, string.Empty, null, null);

            if (entry == null)
            {
                // Create an empty entry so that caller could populate the cache
                entry = _cache.CreateEmptyCacheEntry(hash, key);
            }

            // The path is always relative here, unlike FindEntry with fileUri set.
            return new CacheServiceResponse(Path.Combine(entry.CacheFolder.RelativeUri, entry.FileName), _cache.CacheEntryExpiryDate(entry));
        }

        /// <summary>
        /// Gets the in memory size configured in the manifest for this cache.
        /// </summary>
        public int InMemorySize
        {
            get { return _inMemorySize; }
        }

        /// <summary>
        /// API to get an URI to the local file corresponding to a key. If the localfile does not exists, function returns null.
        /// </summary>
        /// <param name="key">Key of the item</param>
        /// <returns>A CacheServiceResponse if a file is found corresponding to 
        /// the key, but null otherwise.</returns>
        public CacheServiceResponse FindEntry(string key)
        {
            return FindEntry(key, false);
        }

        /// <summary>
        /// API to get an URI to the local file corresponding to a key. If the localfile does not exists, function returns null.
        /// </summary>
        /// <param name="key">Key of the item</param>
        /// <param name="fileUri">Indicate if the return value should be file URI (not relative).</param>
        /// <returns>A CacheServiceResponse if a file is found corresponding to 
        /// the key, but null otherwise.</returns>
        public CacheServiceResponse FindEntry(string key, bool fileUri)
        {
            var hash = DataUtilities.ComputeHash(key);
            // A plain lookup that never creates an entry, so a miss returns null.
            CacheEntry entry = _cache.GetCacheEntry(hash);

            if (entry != null)
            {
                // The file URI form joins with "/" because it is a URI. The relative form uses
                // Path.Combine.
                var path = fileUri ?
                    entry.CacheFolder.FolderUri + "/" + entry.FileName
                    : Path.Combine(entry.CacheFolder.RelativeUri, entry.FileName);
                return new CacheServiceResponse(path, _cache.CacheEntryExpiryDate(entry));
            }

            return null;
        }

        /// <summary>
        /// API to remove a given local file from the cache (if present, otherwise does nothing).
        /// </summary>
        /// <param name="key">Key of the item</param>
        public void RemoveEntry(string key)
        {
            var hash = DataUtilities.ComputeHash(key);
            // Per the summary, a key with no entry is a no-op.
            _cache.DeleteCacheEntry(hash);
        }

        private static LogCategory classLogger = new LogCategory(typeof(CacheService));
    }
}
