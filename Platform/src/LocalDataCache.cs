using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Platform.Diagnostics;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Platform
{
    /// <summary>
    /// Provides an encapsulation for cache data.
    /// Loads or creates a cache encapsulating the tile data.
    /// </summary>
    internal class LocalDataCache : ILocalDataCache, IDisposable
    {
        /// <summary>
        /// Used to uniquely identify a cache entry.
        /// </summary>
        public virtual string CacheId { get; set; }

        protected CacheMetadata CacheMetadata { get; set; }

        public bool IsInitializeAsyncInvoked
        {
            get
            {
                // Reads through CacheMetadata, which Dispose sets to null, so this must not be
                // used after disposal.
                return CacheMetadata.isInitializeAsyncInvoked;
            }
        }

        public void InitializeCacheMetadata()
        {
            CacheMetadata.Initialize();
        }

        public Task InitializeCacheMetadataAsync()
        {
            return CacheMetadata.InitializeAsync();
        }

        public void DeserializeMetadataFromDisk()
        {
            CacheMetadata.DeserializeMetadataFromDisk();
        }

        public CacheFolder GetCacheMetadataFolder()
        {
            return CacheMetadata.CacheFolder;
        }

        public void UpdateMetaDataEntry(string cacheKeyString, CacheEntry cacheEntry)
        {
            CacheMetadata.UpdateMetaDataEntry(cacheKeyString, cacheEntry);
        }

        public int GetNumberOfEntries()
        {
            return CacheMetadata.GetNumberOfEntries();
        }

        public List<KeyValuePair<string, CacheEntry>> DeleteMetaDataEntries()
        {
            return CacheMetadata.DeleteMetaDataEntries();
        }

        static LogCategory classLogger = new LogCategory(typeof(LocalDataCache));
        /// <summary>
        /// Creates a cache.
        /// </summary>
        public LocalDataCache(string uniqueCacheIdentifier, CacheFolder rootFolder = null)
          : base()
        {
            Initialize(uniqueCacheIdentifier, rootFolder);
        }

        /// <summary>
        /// Initialize cache.
        /// </summary>
        public virtual void Initialize(string uniqueCacheIdentifier, CacheFolder rootFolder)
        {
            CacheId = uniqueCacheIdentifier;
            string cacheMetadataRoot = "cache" + CacheId;

            // Without a root folder, the cache uses the shared local cache folder from
            // CacheManager. The metadata root is "cache" plus the id, so an id of "tiles" gives
            // "cacheTiles"-style naming as "cachetiles"; distinct ids keep their metadata apart.
            CacheMetadata = new CacheMetadata(CacheId, cacheMetadataRoot, rootFolder ?? CacheManager.Instance.GetLocalCacheFolder(), false);
        }

        public virtual Task<CacheResponse> ReadCacheEntryAsync(string cacheKeyString, CancellationToken cancel = new CancellationToken())
        {
            return ReadCacheEntryAsync(cacheKeyString, false, cancel);
        }

        /// <summary>
        /// Reads a cache entry.
        /// </summary>
        /// <param name="cacheKeyString"> Special identifier describing this cache entry</param>
        /// <param name="retrieveLocalUri"> retrieves the cache entry file path instead of the data inside of it</param>  
        /// <returns>Returns the cache response (byte array and an optional local uri)</returns>
        public virtual async Task<CacheResponse> ReadCacheEntryAsync(string cacheKeyString, bool retrieveLocalUri, CancellationToken cancel = new CancellationToken())
        {
            CacheResponse response = null;
            var entry = CacheMetadata.GetCacheEntry(cacheKeyString);
            if (entry != null)
            {
                classLogger.Write(DiagnosticLogLevel.Info, string.Format(CultureInfo.InvariantCulture, "Beginning asynchronous cache read entry for URI: {0}", entry.OriginalUri));

                response = new CacheResponse();

                // Compare the relative expiration with the count.
                DateTime now = DateTime.Now;
                // Both checks below get the time in UTC, so overrides that compare it with stored
                // times should keep those in UTC too.
                DateTime utcNow = now.ToUniversalTime();
                // With the base IsCachedEntryValid always returning true, IsStale is always false
                // unless a subclass overrides it.
                response.IsStale = !IsCachedEntryValid(entry, utcNow);
                response.CanRefreshEntryBasedOnActiveStartTime = CanRefreshCacheBasedOnActiveStartTime(utcNow);

                // Return the data inside of the cache file 
                if (!retrieveLocalUri)
                {
                    // ReadFileAsync turns an IOException into null, so a missing or unreadable
                    // file ends up in the removal branch below instead of throwing.
                    response.ByteArray = await ReadFileAsync(entry.FileName, cancel);
                }
                else
                {
                    // This assignment alone would be repeated below; the later check sets Entry
                    // again whenever retrieveLocalUri is true.
                    response.Entry = entry;
                }

                // A byte read that comes back null or empty counts as a miss: the entry is dropped
                // from the metadata so later lookups skip it. When only the location is asked for,
                // no file is read, so the entry is kept without checking that its file exists or
                // has data.
                if(retrieveLocalUri || (response.ByteArray != null && response.ByteArray.Length > 0))
                {
                    response.Entry = entry;
                }
                else
                {
                    CacheMetadata.RemoveEntryFromMetaData(cacheKeyString);
                }
                classLogger.Write(DiagnosticLogLevel.Info, "Finished asynchronous cache read entry.");
            }

            // The method returns a response only when it carries an entry, so callers get null
            // both for an unknown key and for an entry just dropped for having no data.
            if (response != null && response.Entry != null)
            {
                return response;
            }

            classLogger.WriteInfoDelegate(() => string.Format(CultureInfo.InvariantCulture, "Couldn't find {0} in the cache", cacheKeyString));
            return null;
        }

        /// <summary>
        /// Checks if a cache entry exists.
        /// </summary>
        /// <param name="cacheKeyString"> Special identifier describing this cache entry</param>
        /// <returns>Returns true if the cache entry exists</returns>
        public virtual async Task<bool> CacheEntryExistsAsync(string cacheKeyString, CancellationToken cancel = new CancellationToken())
        {
            bool result = false;
            var entry = CacheMetadata.GetCacheEntry(cacheKeyString);
            if (entry != null)
            {
                // An entry known to the metadata still reports false when its backing file is gone
                // from the cache folder; the metadata entry is left in place here.
                result = await CacheMetadata.CacheFolder.Folder.FileExistsAsync(entry.FileName);
            }

            return result;
        }

        /// <summary>
        /// Check if a cache entry is still fresh within it's relative expiration.
        /// </summary>
        /// <param name="entry">Entry to check for staleness.</param>
        /// <param name="now">Date and time value representing now.</param>
        /// <returns>True if the entry is still fresh, false if it is stale.</returns>
        public virtual bool IsCachedEntryValid(CacheEntry entry, DateTime now)
        {
            // Base rule: entries never go stale. Subclasses override this to apply an expiration.
            return true;
        }

        /// <summary>
        /// Check if a cache entry can have it's count updated given the active start time.
        /// </summary>
        /// <param name="now">Date and time value representing now.</param>
        /// <returns>True if the entry can have it's count refreshed.</returns>
        public virtual bool CanRefreshCacheBasedOnActiveStartTime(DateTime now)
        {
            // Base rule: refreshing is always allowed. Subclasses override this to limit it.
            return true;
        }

        /// <summary>
        /// Retrieves the entry's expiration date.
        /// </summary>
        /// <param name="entry">The entry to retrieve the expiration date for.</param>
        /// <returns>The expiration date of the entry.</returns>
        public virtual DateTimeOffset CacheEntryExpiryDate(CacheEntry entry)
        {
            // Base rule: entries never expire, matching IsCachedEntryValid always returning true.
            return DateTimeOffset.MaxValue;
        }

        /// <summary>
        /// Get the cache entry for a given cache Key
        /// </summary>
        /// <param name="cacheKeyString"></param>
        /// <returns></returns>
        public virtual CacheEntry GetCacheEntry(string cacheKeyString)
        {
            return CacheMetadata.GetCacheEntry(cacheKeyString);
        }

        /// <summary>
        /// Gets the id associated with this Cache Manager.
        /// </summary>
        /// <returns>id of the cache.</returns>
        public virtual string GetId()
        {
            return CacheId;
        }

        /// <summary>
        /// Async read from the cache folder.
        /// </summary>
        /// <param name="fileName">File name to read from the cache folder.</param>
        /// <returns>Returns the byte buffer of the file contents, null if it couldn't be read.</returns>
        public virtual async Task<byte[]> ReadFileAsync(string fileName, CancellationToken cancel)
        {
            byte[] cacheData = null;
            try
            {
                // Only IOException is caught and logged; other exceptions reach the caller.
                cacheData = await CacheMetadata.CacheFolder.Folder.ReadFileAsync(fileName);
            }
            catch (IOException e)
            {
                classLogger.WriteErrorDelegate(() => e.ToString());
            }

            return cacheData;
        }

        /// <summary>
        /// Disposes the cache metadata.
        /// </summary>
        public void Dispose()
        {
            // The null check makes a second Dispose call do nothing.
            if (CacheMetadata != null)
            {
                CacheMetadata.Dispose();
                CacheMetadata = null;
            }
        }
    }
}
