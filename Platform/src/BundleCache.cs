/*
 * Provides a bundle-level cache that stages new content in one copy while an earlier committed
 * copy stays readable, and swaps the two once a bundle's downloads finish. Writes, file writes and
 * deletes go to the InActiveCache held by bundleCacheMetadata. Lookups check that copy first and
 * fall back to ActiveCache only when _activeCacheAvailable is set. Static counters, keyed by
 * bundle id and shared across instances, track pending tasks and responses for caches registered
 * with CacheManager through PublishCache. When a bundle's response count drops to zero with no
 * pending task left, DecrementBundleResponseCount commits that cache, which makes the staged
 * content the committed copy.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Platform
{
    /// <summary>
    /// Serves ICache and ILocalDataCache by delegating to the two copies. Size, version, expiry,
    /// metadata-entry and per-file delete members throw NotSupportedException instead.
    /// </summary>
    internal class BundleCache : ICache, ILocalDataCache
    {
        /// <summary>
        /// Pending download tasks per bundle id. The dictionary is shared by all instances. Each
        /// update holds BundleCountsLock, and only bundles published to CacheManager are counted.
        /// </summary>
        private static Dictionary<string, int> BundleTasksCount = new Dictionary<string, int>();
        /// <summary>
        /// Pending responses per bundle id. A key is removed rather than stored as zero, so a
        /// missing key means no pending responses.
        /// </summary>
        private static Dictionary<string, int> BundleResponsesCount = new Dictionary<string, int>();
        /// <summary>
        /// Guards both static dictionaries, because tasks and responses for one bundle can be
        /// counted from different threads.
        /// </summary>
        private static readonly object BundleCountsLock = new object();
        private CachePolicy _cachePolicy;
        /// <summary>
        /// Gates every fallback read from ActiveCache. Initialization sets it when the committed
        /// copy has at least one entry, and CommitCacheAsync sets it after a swap; nothing in this
        /// class sets it back to false.
        /// </summary>
        private bool _activeCacheAvailable = false;
        /// <summary>
        /// Created in Initialize and dereferenced by almost every member, so no member other than
        /// the constructors may run before Initialize.
        /// </summary>
        private BundleCacheMetadata bundleCacheMetadata;

        /// <summary>
        /// Leaves _cachePolicy at its default, so Policy returns that value until the setter
        /// assigns one.
        /// </summary>
        internal BundleCache(string uniqueBundleId, CacheFolder rootFolder = null)
        {
            Initialize(uniqueBundleId, rootFolder);
        }

        internal BundleCache(string uniqueBundleId, CachePolicy pPolicy)
        {
            _cachePolicy = pPolicy;
            // Must run before the next two lines, because Initialize creates the
            // bundleCacheMetadata they dereference.
            Initialize(uniqueBundleId, null);
            bundleCacheMetadata.ActiveCache.Policy = pPolicy;
            bundleCacheMetadata.InActiveCache.Policy = pPolicy;
        }

        public CachePolicy Policy
        {
            get { return _cachePolicy; }
            set
            {
                _cachePolicy = value;
                // Pushes the value to both copies, so whichever copy is committed after a swap
                // applies the same policy.
                bundleCacheMetadata.ActiveCache.Policy = _cachePolicy;
                bundleCacheMetadata.InActiveCache.Policy = _cachePolicy;
            }
        }

        /// <summary>
        /// Registers this instance with CacheManager under CacheId unless a cache with that id is
        /// already registered. If one exists, this instance is not added, and the static counters
        /// use the registered one.
        /// </summary>
        public async Task PublishCache()
        {
            if (await CacheManager.Instance.GetCacheByIdAsync(CacheId) == null)
            {
                CacheManager.Instance.AddCache(CacheId, this);
            }
        }
        
        public Task<CacheEntry> WriteCacheEntryAsync(string cacheKeyString, string originalUri, byte[] byteArray, string eTag, DateTimeOffset? serverLastModifiedTime, DateTimeOffset? serverExpiryTime, bool isPrefetch, bool isImage, CancellationToken cancel = default(CancellationToken), string fileName = null)
        {
            // Only the staging copy receives the entry; readers keep seeing the committed version
            // through the fallbacks until the next commit.
            return bundleCacheMetadata.InActiveCache.WriteCacheEntryAsync(cacheKeyString, originalUri, byteArray, eTag,
                serverLastModifiedTime, serverExpiryTime, isPrefetch, isImage, cancel, fileName);
        }

        public CacheEntry CreateEmptyCacheEntry(string cacheKeyString, string originalUri)
        {
            return bundleCacheMetadata.InActiveCache.CreateEmptyCacheEntry(cacheKeyString, originalUri);
        }

        public CacheEntry MakeCacheEntryCurrent(string cacheKeyString, string eTag, DateTimeOffset? serverLastModifiedTime, DateTimeOffset? serverExpiryTime)
        {
            CacheEntry currentCacheEntry = null;

            currentCacheEntry = bundleCacheMetadata.InActiveCache.MakeCacheEntryCurrent(cacheKeyString, eTag, serverLastModifiedTime, serverExpiryTime);

            // When revalidation finds no staged entry but the committed copy has one, the entry is
            // carried into staging so it survives the next swap. The result is null when neither
            // copy holds the key.
            if (currentCacheEntry == null && _activeCacheAvailable)
            {
                var entry = bundleCacheMetadata.ActiveCache.GetCacheEntry(cacheKeyString);
                if (entry != null)
                {
                    // Blocks until the committed file's bytes are read, then writes them into the
                    // staging copy under the same file name.
                    var activeFileStream = bundleCacheMetadata.ActiveCache.ReadFileAsync(entry.FileName, default(CancellationToken)).Result;
                    // The copy keeps the committed entry's key and flags, and takes the
                    // revalidated ETag and server times.
                    currentCacheEntry = WriteCacheEntryAsync(entry.KeyString, entry.OriginalUri, activeFileStream, eTag, serverLastModifiedTime, serverExpiryTime, entry.IsPrefetch, entry.IsImage).Result;
                }
            }
            return currentCacheEntry;
        }

        public IAsyncAction DeleteAllEntries()
        {
            // Clears only the staging copy. Entries in ActiveCache stay reachable through the read
            // fallbacks.
            return bundleCacheMetadata.InActiveCache.DeleteAllEntries();
        }

        public void DeleteCacheEntry(string key)
        {
            // Removes the key from staging only. A committed entry with the same key is still
            // returned by GetCacheEntry and ReadCacheEntryAsync.
            bundleCacheMetadata.InActiveCache.DeleteCacheEntry(key);
        } 

        public void Save(bool forceSave = false)
        {
            bundleCacheMetadata.Save(forceSave);
        }

        public Task<StorageFile> WriteFileAsync(string fileName, byte[] byteArray, CancellationToken cancel = default(CancellationToken))
        {
            return bundleCacheMetadata.InActiveCache.WriteFileAsync(fileName, byteArray, cancel);
        }

        public bool IsBundleCache()
        {
            return true;
        }

        /// <summary>
        /// Will always throw.  Not supported for Bundle Cache
        /// </summary>
        public int TotalSizeInBytes
        {
            get
            {
                throw new NotSupportedException("'TotalSizeInBytes' is not supported for Bundle Cache.");
            }
        }

        /// <summary>
        /// Will always throw.  Not supported for Bundle Cache
        /// </summary>
        public IAsyncAction DeleteEntriesForVersionsBefore(string versionString)
        {
            throw new NotSupportedException("'DeleteEntriesForVersionsBefore' is not supported for Bundle Cache.");
        }

        /// <summary>
        /// Will always throw.  Not supported for Bundle Cache
        /// </summary>
        public Task MoveAndAddEntryAsync(string cacheKeyString, CacheEntry entry, StorageFile file)
        {
            throw new NotSupportedException("'MoveAndAddEntryAsync' is not supported for Bundle Cache.");
        }

        /// <summary>
        /// Will always throw.  Not supported for Bundle Cache
        /// </summary>
        public Task DeleteFileAsync(string fileName, int size, bool isImage, CancellationToken cancel = default(CancellationToken))
        {
            throw new NotSupportedException("Explicit delete operations are not supported in bundle cache.");
        }

        // Implementation of ICacheAccessor
        public string CacheId { get; set; }
        /// <summary>
        /// True only when both copies report that async initialization was invoked.
        /// </summary>
        public bool IsInitializeAsyncInvoked { get { return bundleCacheMetadata.ActiveCache.IsInitializeAsyncInvoked && bundleCacheMetadata.InActiveCache.IsInitializeAsyncInvoked; } }

        public void InitializeCacheMetadata()
        {
            bundleCacheMetadata.ActiveCache.InitializeCacheMetadata();
            bundleCacheMetadata.InActiveCache.InitializeCacheMetadata();
            // For example, a committed copy holding three entries turns on the fallback reads.
            // With zero entries the flag keeps its previous value instead of being cleared.
            if (bundleCacheMetadata.ActiveCache.GetNumberOfEntries() > 0)
            {
                _activeCacheAvailable = true;
            }
        }

        public async Task InitializeCacheMetadataAsync()
        {
            await bundleCacheMetadata.ActiveCache.InitializeCacheMetadataAsync();
            await bundleCacheMetadata.InActiveCache.InitializeCacheMetadataAsync();
            if (bundleCacheMetadata.ActiveCache.GetNumberOfEntries() > 0)
            {
                _activeCacheAvailable = true;
            }
        }

        public void SerializeMetadataToDisk(bool forceSerialize)
        {
            // Persists the wrapper's own metadata, then each copy's metadata, passing the same
            // force flag to all three.
            bundleCacheMetadata.SerializeMetadataToDisk(forceSerialize);

            bundleCacheMetadata.ActiveCache.SerializeMetadataToDisk(forceSerialize);
            bundleCacheMetadata.InActiveCache.SerializeMetadataToDisk(forceSerialize);
        }

        public void DeserializeMetadataFromDisk()
        {
            // Reads metadata back in the same order that SerializeMetadataToDisk writes it.
            bundleCacheMetadata.DeserializeMetadataFromDisk();

            bundleCacheMetadata.ActiveCache.DeserializeMetadataFromDisk();
            bundleCacheMetadata.InActiveCache.DeserializeMetadataFromDisk();
        }
        
        /// <summary>
        /// Gets the folder where the metadata file must be written to
        /// </summary>
        /// <returns>The cache folder instance</returns>
        public CacheFolder GetCacheMetadataFolder()
        {
            return bundleCacheMetadata.CacheFolder;
        }

        public List<KeyValuePair<string, CacheEntry>> DeleteMetaDataEntries()
        {
            throw new NotSupportedException();
        }

        public void Initialize(string uniqueCacheIdentifier, CacheFolder rootFolder)
        {
            CacheId = uniqueCacheIdentifier;
            // A null rootFolder falls back to CacheManager's root cache folder.
            bundleCacheMetadata = new BundleCacheMetadata(CacheId, rootFolder ?? CacheManager.Instance.GetRootCacheFolder(), true);
        }

        public Task<CacheResponse> ReadCacheEntryAsync(string cacheKeyString, CancellationToken cancel = default(CancellationToken))
        {
            Task<CacheResponse> response = null;

            bool useInActiveCache = true;

            if (!useInActiveCache && _activeCacheAvailable)
            {
                response = bundleCacheMetadata.ActiveCache.ReadCacheEntryAsync(cacheKeyString, cancel);
            }
            else
            {
                // The staging copy is read first. Reading Result blocks until that lookup
                // completes, so a miss can be detected before the call returns.
                response = bundleCacheMetadata.InActiveCache.ReadCacheEntryAsync(cacheKeyString, cancel);

                // For example, a key found only in the committed copy gives a null staged result,
                // and the committed lookup's task is returned. If the committed copy is
                // unavailable, the staging task with its null result is returned.
                if (response == null || response.Result == null)
                {
                    if (_activeCacheAvailable)
                    {
                        response = bundleCacheMetadata.ActiveCache.ReadCacheEntryAsync(cacheKeyString, cancel);
                    }
                }
            }
            return response;
        }

        public Task<CacheResponse> ReadCacheEntryAsync(string cacheKeyString, bool retrieveLocalUri, CancellationToken cancel = default(CancellationToken))
        {
            Task<CacheResponse> response = null;

            bool useInActiveCache = true;

            if (!useInActiveCache && _activeCacheAvailable)
            {
                response = bundleCacheMetadata.ActiveCache.ReadCacheEntryAsync(cacheKeyString, retrieveLocalUri, cancel);
            }
            else
            {
                // Same lookup order as the other overload, with retrieveLocalUri passed unchanged
                // to both copies.
                response = bundleCacheMetadata.InActiveCache.ReadCacheEntryAsync(cacheKeyString, retrieveLocalUri, cancel);

                if (response == null || response.Result == null)
                {
                    if (_activeCacheAvailable)
                    {
                        response = bundleCacheMetadata.ActiveCache.ReadCacheEntryAsync(cacheKeyString, retrieveLocalUri, cancel);
                    }
                }
            }
            return response;
        }

        public Task<bool> CacheEntryExistsAsync(string cacheKeyString, CancellationToken cancel = default(CancellationToken))
        {
            Task<bool> entryExistsTask = null;

            // Since Inactive item is first value, so give priority to that
            bool useInActiveCache = true;

            if (!useInActiveCache && _activeCacheAvailable)
            {
                entryExistsTask = bundleCacheMetadata.ActiveCache.CacheEntryExistsAsync(cacheKeyString, cancel);
            }
            else
            {
                // Runs both checks on a thread-pool thread, so the fallback to the committed copy
                // happens inside the returned task. The task yields false only when neither copy
                // holds the key.
                entryExistsTask = Task.Run(() =>
                {
                    var entryFound = bundleCacheMetadata.InActiveCache.CacheEntryExistsAsync(cacheKeyString, cancel).Result;

                    if (entryFound == false && _activeCacheAvailable)
                    {
                        entryFound = bundleCacheMetadata.ActiveCache.CacheEntryExistsAsync(cacheKeyString, cancel).Result;
                    }

                    return entryFound;
                });
            }
            return entryExistsTask;
        }

        public bool IsCachedEntryValid(CacheEntry entry, DateTime now)
        {
            var useInActiveCache = true;

            if (!useInActiveCache && _activeCacheAvailable)
            {
                return bundleCacheMetadata.ActiveCache.IsCachedEntryValid(entry, now);
            }
            else
            {
                // The same entry is judged under each copy's validity check. It counts as valid if
                // either returns true, and the committed copy is consulted only after a staging
                // rejection.
                var result = bundleCacheMetadata.InActiveCache.IsCachedEntryValid(entry, now);

                if (!result && _activeCacheAvailable)
                {
                    result = bundleCacheMetadata.ActiveCache.IsCachedEntryValid(entry, now);
                }

                return result;
            }
        }

        public bool CanRefreshCacheBasedOnActiveStartTime(DateTime now)
        {
            // Always allows a refresh, whatever the value of now.
            return true;
        }

        internal static void AddOrIncrementBundleTasksCount(string bundleId)
        {
            // Blank or null ids are ignored, so no counter exists for them.
            if (String.IsNullOrWhiteSpace(bundleId))
            {
                return;
            }

            // The registration lookup runs outside the lock. Ids without a registered BundleCache
            // leave the counters untouched.
            var bundleCache = CacheManager.Instance.GetCacheById(bundleId) as BundleCache;

            if (bundleCache != null)
            {
                lock (BundleCountsLock)
                {
                    var count = 0;
                    // For example, a first call stores 1 for the id and a second call stores 2.
                    if (BundleTasksCount.TryGetValue(bundleId, out count))
                    {
                        BundleTasksCount[bundleId] = count + 1;
                    }
                    else
                    {
                        BundleTasksCount.Add(bundleId, 1);
                    }
                }
            }
        }

        internal static void DecrementBundleTasksCount(string bundleId)
        {
            if (String.IsNullOrWhiteSpace(bundleId))
            {
                return;
            }

            var bundleCache = CacheManager.Instance.GetCacheById(bundleId) as BundleCache;

            if (bundleCache != null)
            {
                lock (BundleCountsLock)
                {
                    var count = 0;
                    // Decrementing an id with no stored count does nothing, so extra decrements
                    // cannot drive a count negative.
                    if (BundleTasksCount.TryGetValue(bundleId, out count))
                    {
                        // For example, a count of 2 becomes 1, while a count of 1 removes the key
                        // so that a later TryGetValue yields 0.
                        if (count > 1)
                        {
                            BundleTasksCount[bundleId] = count - 1;
                        }
                        else
                        {
                            BundleTasksCount.Remove(bundleId);
                        }
                    }
                }
            }
        }

        internal static void AddOrIncrementBundleResponseCount(string bundleId)
        {
            if(String.IsNullOrWhiteSpace(bundleId))
            {
                return;
            }

            var bundleCache = CacheManager.Instance.GetCacheById(bundleId) as BundleCache;

            if (bundleCache != null)
            {
                lock (BundleCountsLock)
                {
                    var count = 0;
                    // Same counting scheme as BundleTasksCount, but for responses.
                    if (BundleResponsesCount.TryGetValue(bundleId, out count))
                    {
                        BundleResponsesCount[bundleId] = count + 1;
                    }
                    else
                    {
                        BundleResponsesCount.Add(bundleId, 1);
                    }
                }
            }
        }

        internal static void DecrementBundleResponseCount(string bundleId)
        {
            if (String.IsNullOrWhiteSpace(bundleId))
            {
                return;
            }

            var bundleCache = CacheManager.Instance.GetCacheById(bundleId) as BundleCache;

            if (bundleCache != null)
            {
                lock (BundleCountsLock)
                {
                    var count = 0;
                    if (BundleResponsesCount.TryGetValue(bundleId, out count))
                    {
                        if (count > 1)
                        {
                            BundleResponsesCount[bundleId] = count - 1;
                        }
                        else
                        {
                            // This branch runs only for the decrement that takes the last pending
                            // response away.
                            BundleResponsesCount.Remove(bundleId);

                            var bundleTasksCount = 0;
                            var bundleResponsesCount = 0;

                            // Missing keys leave the out values at 0, so these read as zero counts
                            // for ids with nothing pending.
                            BundleTasksCount.TryGetValue(bundleId, out bundleTasksCount);
                            BundleResponsesCount.TryGetValue(bundleId, out bundleResponsesCount);

                            // The response key was just removed, so bundleResponsesCount is 0
                            // here, and the commit depends on the task count. For example, with 0
                            // tasks pending the cache commits; with 2 tasks pending it does not.
                            if (bundleTasksCount == 0 && bundleTasksCount == bundleResponsesCount)
                            {
                                if (bundleCache != null)
                                {
                                    // Swaps the staging and committed copies and marks the
                                    // committed copy as readable. It runs while BundleCountsLock
                                    // is held, so no counter update can run at the same time.
                                    bundleCache.CommitCacheAsync();
                                }
                            }
                        }
                    }
                }
            }
        }

        internal void CommitCacheAsync()
        {
            // Swaps the copies so the content staged by this bundle's downloads becomes the one
            // read through ActiveCache.
            bundleCacheMetadata.SwitchCaches();
            // Enables the fallback reads, so lookups that miss in staging now reach the freshly
            // committed content.
            _activeCacheAvailable = true;
        }

        public DateTimeOffset CacheEntryExpiryDate(CacheEntry entry)
        {
            // Expiry dates are not supported for this cache.
            throw new NotSupportedException();
        }

        public CacheEntry GetCacheEntry(string cacheKeyString)
        {
            CacheEntry ret = null;

            var useInActiveCache = true;

            if (!useInActiveCache && _activeCacheAvailable)
            {
                ret = bundleCacheMetadata.ActiveCache.GetCacheEntry(cacheKeyString);
            }
            else
            {
                // Staging first; the committed copy is consulted only on a null result while
                // _activeCacheAvailable is set.
                ret = bundleCacheMetadata.InActiveCache.GetCacheEntry(cacheKeyString);

                if (ret == null)
                {
                    if (_activeCacheAvailable)
                    {
                        ret = bundleCacheMetadata.ActiveCache.GetCacheEntry(cacheKeyString);
                    }
                }
            }
            return ret;
        }

        public Task<byte[]> ReadFileAsync(string fileName, CancellationToken cancel)
        {
            Task<byte[]> stream = null;

            var useInActiveCache = true;

            if (!useInActiveCache && _activeCacheAvailable)
            {
                stream = bundleCacheMetadata.ActiveCache.ReadFileAsync(fileName, cancel);
            }
            else
            {
                stream = bundleCacheMetadata.InActiveCache.ReadFileAsync(fileName, cancel);

                // Blocks on the staging read. A null or zero-length byte array counts as a miss,
                // so an empty staged file falls back to the committed file with the same name.
                if (stream.Result == null || stream.Result.Length <= 0)
                {
                    if (_activeCacheAvailable)
                    {
                        stream = bundleCacheMetadata.ActiveCache.ReadFileAsync(fileName, cancel);
                    }
                }
            }
            return stream;
        }

        public void Dispose()
        {
            // Hands disposal to bundleCacheMetadata, through which this instance reaches both
            // copies.
            bundleCacheMetadata.Dispose();
        }

        public string GetId()
        {
            // Returns the id assigned in Initialize, which is also the key used when PublishCache
            // registers the instance.
            return CacheId;
        }
    }
}
