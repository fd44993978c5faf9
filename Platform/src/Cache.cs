using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;

using Platform.Configuration;
using Platform.Diagnostics;

namespace Platform
{
    /// <summary>
    /// An LRU Cache implementation that operates over Isolated storage.
    /// </summary>
    internal class Cache : LocalDataCache, ICache
    {
        #region Private Members
        /// <summary>
        /// Cleanup starts only once usage passes 110% of the policy limit, but then trims down to
        /// the limit itself. This leaves headroom, so a cache sitting just under its limit is not
        /// trimmed on every write. For example, with a 1,000,000 byte limit, cleanup triggers above
        /// 1,100,000 bytes; at 1,150,000 bytes it then asks to free 150,000 bytes.
        /// </summary>
        private const double allowedCacheOverflowMultiplier = 1.1;
        private static LogCategory classLogger = new LogCategory(typeof(Cache));
        private DateTimeOffset? _lastRetentionCleanup;
        /// <summary>
        /// This lock serializes the re-check and the metadata reduction between cleanup tasks
        /// started by overlapping writes. File deletions run after the lock is released, so they
        /// are not covered by it.
        /// </summary>
        private object objectLock = new object();
        #endregion Private Members

        #region Constructors
        /// <summary>
        /// Creates an LRU cache with the given identifier and in the folder specified.
        /// </summary>
        internal Cache(string uniqueCacheIdentifier, CacheFolder rootFolder = null) : base(uniqueCacheIdentifier, rootFolder)
        {
            Initialize(uniqueCacheIdentifier, rootFolder);
        }

        /// <summary>
        /// Creates an LRU cached using the cache policy provided.
        /// </summary>
        internal Cache(string uniqueCacheIdentifier, CachePolicy pPolicy) : base(uniqueCacheIdentifier, null)
        {
            Initialize(uniqueCacheIdentifier, null);
            Policy = pPolicy;
        }

        /// <summary>
        /// Initialize the caches instance variables
        /// </summary>
        /// <param name="uniqueCacheIdentifier">A globally unique string for this cache.</param>
        /// <param name="rootFolder">The CacheFolder that is to be the root
        /// for the store of this cache.</param>
        public override void Initialize(string uniqueCacheIdentifier, CacheFolder rootFolder)
        {
            CacheId = uniqueCacheIdentifier;
            string uniqueCacheMetadataFileName = "cache" + this.CacheId;
            // If the root folder hasn't been set, use the cache manager's default
            this.CacheMetadata = new CacheMetadata(this.CacheId, uniqueCacheMetadataFileName, rootFolder ?? CacheManager.Instance.GetRootCacheFolder(), true);
        }
        #endregion Constructors

        #region Public methods

        /// <summary>
        /// Publish the cache to CacheManager.
        /// If the CacheManager has been initialized then the cache is published. If not, the cache creator must invoke this method once CacheManager has been initialized.
        /// It is the caller's responsibility to check for existence of cache using CacheManager.GetCache().
        /// </summary>
        /// <returns>A Task for PublishCache success</returns>
        public async Task PublishCache()
        {
            ICache cache = await CacheManager.Instance.GetCacheByIdAsync(CacheId, false);
            if (cache == null)
            {
                CacheManager.Instance.AddCache(CacheId, this);
            }
        }

        private CachePolicy policy;
        public CachePolicy Policy
        {
            get { return policy; }
            set { policy = value; }
        }

        public int TotalSizeInBytes
        {
            get { return this.CacheMetadata.GetTotalSizeInBytes(); }
        }

        private DateTimeOffset LastRetentionCleanup
        {
            get
            {
                // The value is read from application settings once, then held in memory. If
                // nothing is stored, or the stored text does not parse, it defaults to now. That
                // means a fresh install waits a full retention period before its first retention
                // cleanup.
                if (!_lastRetentionCleanup.HasValue)
                {
                    _lastRetentionCleanup = DateTimeOffset.UtcNow;
                    DateTime lastRetentionCleanupValue;
                    object lastRetentionCleanupValueObject;
                    // The settings key is per cache (CacheId plus a fixed suffix), so each cache
                    // tracks its own retention schedule.
                    if (IsolatedStorageSettings.ApplicationSettings.TryGetValue(CacheId + "LastRetentionCleanup", out lastRetentionCleanupValueObject)
                        && DateTime.TryParse(lastRetentionCleanupValueObject as string, out lastRetentionCleanupValue))
                    {
                        // The parsed DateTime is converted implicitly to a DateTimeOffset using
                        // the local offset.
                        _lastRetentionCleanup = lastRetentionCleanupValue;
                    }
                }

                return _lastRetentionCleanup.Value;
            }

            set
            {
                // Only the DateTime part is stored, with the current culture's formatting, so the
                // offset is dropped. The getter parses it back with the same culture rules.
                IsolatedStorageSettings.ApplicationSettings[CacheId + "LastRetentionCleanup"] = value.DateTime.ToString();
                _lastRetentionCleanup = value;
            }
        }

        /// <summary>
        /// Check if the cached entry is still valid.
        /// </summary>
        /// <returns>True if entry is still valid</returns>
        public override bool IsCachedEntryValid(CacheEntry entry, DateTime now)
        {
            bool result = true;

            DateTime entryUpdateTime = entry.UpdateTime.DateTime;
            // DefaultExpiry is in seconds. With an entry updated at 10:00:00 and DefaultExpiry =
            // 3600, the computed expiry is 11:00:00.
            DateTime entryUpdateTimeWithExpiry = entryUpdateTime.AddSeconds(Policy.DefaultExpiry);
            classLogger.WriteInfoDelegate(() => string.Format(CultureInfo.InvariantCulture,
                                                              "IsCachedEntryValid: Entry updated at {0}, Entry expiry time is {1}, Current time is {2}",
                                                              entryUpdateTime.ToString(),
                                                              entryUpdateTimeWithExpiry.ToString(),
                                                              now.ToString()));
            // check live model's cache-control headers and yield policy to them
            if (entry.ServerExpiryTime != null && entry.ServerExpiryTime.HasValue)
            {
                return (DateTimeOffset.UtcNow < entry.ServerExpiryTime.GetValueOrDefault());
            }

            // fall back to client cache policy logic if live model does not contain cache-control header
            if (Policy.DefaultExpiry > -2)
            {
                if (Policy.DefaultExpiry == -1)
                {
                    result = true;
                }
                else if (DateTime.Compare(entryUpdateTimeWithExpiry, now) < 0)
                {
                    result = false;
                }
            }

            // Check if update time is after ExpireAtTime (if set)
            if (TimeSpan.Compare(Policy.ExpireAtTime, TimeSpan.Zero) != 0)
            {
                // The cutoff is built on now's calendar day, so it applies in the same time frame
                // as the now argument.
                DateTime expireTime = new DateTime(now.Year, now.Month, now.Day, Policy.ExpireAtTime.Hours, Policy.ExpireAtTime.Minutes, Policy.ExpireAtTime.Seconds);
                if (DateTime.Compare(now, expireTime) >= 0 && DateTime.Compare(entryUpdateTime, expireTime) < 0)
                {
                    result = false;
                }
            }

            // we could start out fine but we don't want our entry to be from the future
            if (DateTime.Compare(entryUpdateTime, now) > 0)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Check if current time is in the validity period
        /// </summary>
        /// <returns>True if current time is in the validity period</returns>
        public override bool CanRefreshCacheBasedOnActiveStartTime(DateTime now)
        {
            // An ActiveStartTime of zero means no window is configured, so refreshing is always
            // allowed.
            if (Policy.CacheUpdateTimeInterval.ActiveStartTime != TimeSpan.Zero)
            {
                TimeSpan cacheActiveStartTime = Policy.CacheUpdateTimeInterval.ActiveStartTime;                                        // active start time
                // ActiveDuration is in minutes. With a start of 02:00 and a duration of 90, the
                // window is 02:00 to 03:30.
                TimeSpan cacheActiveEndTime = Policy.CacheUpdateTimeInterval.ActiveStartTime.Add(TimeSpan.FromMinutes(Policy.CacheUpdateTimeInterval.ActiveDuration));
                TimeSpan nowInUtc = now.ToUniversalTime().TimeOfDay;       // now
                classLogger.WriteInfoDelegate(() => string.Format(CultureInfo.InvariantCulture, "Cache active duration = {0}", Policy.CacheUpdateTimeInterval.ActiveDuration));
                classLogger.WriteInfoDelegate(() => string.Format(CultureInfo.InvariantCulture,
                                                                  "Cache updates between : {0} and {1}, Current time is {2}",
                                                                  cacheActiveStartTime.ToString(),
                                                                  cacheActiveEndTime.ToString(),
                                                                  nowInUtc.ToString()));
                // Both ends are exclusive, so exactly 02:00 is outside. A window that crosses
                // midnight produces an end time past 24h, and a time of day never reaches it, so
                // times after midnight fall outside the window.
                if ((TimeSpan.Compare(cacheActiveStartTime, nowInUtc) < 0) && (TimeSpan.Compare(cacheActiveEndTime, nowInUtc) > 0))
                {
                    return true;
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// The time at which a given cache entry 'expires'. After this cache entry is eligible for deletion.
        /// </summary>
        /// <returns>Date by which specified entry would stale.</returns>
        public override DateTimeOffset CacheEntryExpiryDate(CacheEntry entry)
        {
            // clock skew sanity check: if entry was created in future, ignore it
            if (DateTime.Compare(entry.UpdateTime.DateTime, DateTime.Now.ToUniversalTime()) > 0)
            {
                return DateTimeOffset.MinValue;
            }

            // tough question, since not all folks use this delta method but also have notion of absolute expire time
            DateTimeOffset deltaExpiry = DateTimeOffset.MaxValue;
            // Any negative DefaultExpiry, including -1, leaves the delta expiry at MaxValue, which
            // means no age-based expiry.
            if (Policy.DefaultExpiry > -1)
            {
                // i.e. expire n seconds since last update
                deltaExpiry = entry.UpdateTime.AddSeconds(Policy.DefaultExpiry);
            }

            // find next expiry time
            DateTimeOffset absoluteExpiry = DateTimeOffset.MaxValue;
            if (Policy.ExpireAtTime != TimeSpan.Zero)
            {
                DateTimeOffset currentTime = DateTimeOffset.UtcNow;
                // The daily cutoff is built from today's UTC date and given a zero (UTC) offset.
                DateTimeOffset expireTimeUtc = new DateTimeOffset(new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, Policy.ExpireAtTime.Hours, Policy.ExpireAtTime.Minutes, Policy.ExpireAtTime.Seconds), TimeSpan.Zero);

                // if last update happened before expiration time, then expire at that time, else expire the next day
                if (entry.UpdateTime < expireTimeUtc)
                {
                    absoluteExpiry = expireTimeUtc;
                }
                else
                {
                    // An entry updated at or after today's cutoff lives until the same cutoff
                    // tomorrow.
                    absoluteExpiry = expireTimeUtc.AddDays(1);
                }
            }

            // expire at the even-earlier of deltaExpiry and absoluteExpiry
            if (deltaExpiry < absoluteExpiry)
            {
                return deltaExpiry;
            }
            else
            {
                return absoluteExpiry;
            }
        }

        /// <summary>
        /// Asynchronously write a cache entry within a cache.
        /// </summary>
        /// <param name="cacheKeyString">The key string for the entry.</param>
        /// <param name="originalUri">The original uri for the entry.</param>
        /// <param name="byteArray">The content to write for the entry.</param>
        /// <param name="serverLastModifiedTime"> The server's last modified time for data being saved. </param>
        /// <param name="serverExpiryTime"> The server's expiration time for data being saved. </param>
        /// <param name="isPrefetch"> True if the current set of data is prefetched. </param>
        /// <param name="isImage"> True if the data being cached is an image. </param>
        /// <returns>A Task for write success.</returns>
        public async Task<CacheEntry> WriteCacheEntryAsync(string cacheKeyString,
                                                          string originalUri,
                                                          byte[] byteArray,
                                                          string eTag,
                                                          DateTimeOffset? serverLastModifiedTime,
                                                          DateTimeOffset? serverExpiryTime,
                                                          bool isPrefetch,
                                                          bool isImage,
                                                          CancellationToken cancel = default (CancellationToken),
                                                          string fileName = null
                                                          )
        {
            classLogger.Write(DiagnosticLogLevel.Info, "Beginning asynchronous cache write entry.");

            CacheEntry entry = null;

            // A null or blank key or URI, or null or empty content, writes nothing and returns
            // null.
            if (!string.IsNullOrWhiteSpace(cacheKeyString) && !string.IsNullOrWhiteSpace(originalUri) && byteArray != null && byteArray.Length > 0)
            {
                entry = new CacheEntry(this.CacheMetadata.CacheFolder);
                // All timestamps on a new entry are stored in UTC and start out equal.
                DateTime now = DateTime.Now;
                entry.CreationTime = now.ToUniversalTime();
                entry.UpdateTime = entry.CreationTime;
                entry.LastAccessed = entry.CreationTime;
                entry.Version = DataUtilities.GetAppVersionString();
                entry.KeyString = cacheKeyString;
                entry.OriginalUri = originalUri;
                entry.ServerLastModifiedTime = serverLastModifiedTime;
                entry.ServerExpiryTime = serverExpiryTime;
                entry.ETag = eTag;
                entry.IsPrefetch = isPrefetch;
                entry.IsImage = isImage;

                // A caller-supplied file name is used as given. Otherwise a new GUID keeps the
                // file names unique within the folder.
                string uniqueFileName = fileName ?? Guid.NewGuid().ToString();

                StorageFile file = null;

                try
                {
                    file = await WriteFileAsync(uniqueFileName, byteArray, cancel);
                    // If the write returns null, no metadata is recorded, but the entry is still
                    // returned without DiskUri, FileName or Size set.
                    if (file != null)
                    {
                        entry.DiskUri = this.CacheMetadata.CacheFolder.Folder.Name + @"\" + file.Name;
                        entry.FileName = file.Name;
                        entry.Size = byteArray.Length;

                        // the metadata needs to be updated now that a new entry exists so the file is discoverable.
                        this.CacheMetadata.UpdateMetaDataEntry(cacheKeyString, entry);
                    }
                }
                catch (System.OperationCanceledException e)
                {
                    classLogger.WriteInfoDelegate(() => e.ToString());

                    if (file != null)
                    {
                        // The delete is started without waiting for it to finish.
                        file.DeleteAsync(StorageDeleteOption.PermanentDelete);
                    }
                }

                // check if we're over the limit and if so, toss out a number of files based on LRU
                CheckAndMakeSpaceAsync();
            }

            classLogger.Write(DiagnosticLogLevel.Info, "Finished asynchronous cache write entry.");
            return entry;
        }

        /// <summary>
        /// Create an empty CacheEntry for the cacheKeyString.
        /// </summary>
        /// <param name="cacheKeyString">Cache key for the new CacheEntry.</param>
        /// <param name="originalUri">Original URI for which the CacheEntry got generated.</param>
        /// <returns>New CacheEntry instance.</returns>
        public CacheEntry CreateEmptyCacheEntry(string cacheKeyString, string originalUri)
        {
            CacheEntry entry = null;
            if (!string.IsNullOrWhiteSpace(cacheKeyString))
            {
                entry = new CacheEntry(this.CacheMetadata.CacheFolder);
                DateTime now = DateTime.Now;
                entry.CreationTime = now.ToUniversalTime();
                entry.UpdateTime = entry.CreationTime;
                entry.LastAccessed = entry.CreationTime;
                entry.Version = DataUtilities.GetAppVersionString();
                entry.KeyString = cacheKeyString;
                entry.OriginalUri = originalUri;
                entry.ServerLastModifiedTime = null;
                entry.ETag = string.Empty;

                string uniqueFileName = Guid.NewGuid().ToString();
                entry.DiskUri = this.CacheMetadata.CacheFolder.Folder.Name + @"\" + uniqueFileName;
                entry.FileName = uniqueFileName;

                // the metadata needs to be updated now that a new entry exists in memory so the memory entry is discoverable.
                this.CacheMetadata.UpdateMetaDataEntry(cacheKeyString, entry);

                // check if we're over the limit and if so, toss out a number of files based on LRU
                CheckAndMakeSpaceAsync();
            }

            return entry;
        }

        /// <summary>
        /// Updates expiry and last update time of a cache entry given the cacheKeyString.
        /// </summary>
        /// <param name="cacheKeyString">Key to use to locate the entry</param>
        /// <param name="eTag">Identifier returned by server for the last download of the content.</param>
        /// <param name="serverLastModifiedTime">The server's last modified time for data being saved.</param>
        /// <param name="serverExpiryTime">The server's expiration time for data being saved.</param>
        /// <returns>Interface to access contents of cache entry.</returns>
        public CacheEntry MakeCacheEntryCurrent(string cacheKeyString,
                                                string eTag,
                                                DateTimeOffset? serverLastModifiedTime,
                                                DateTimeOffset? serverExpiryTime)
        {
            // This returns null if the key is not present. Only the update, version and server
            // fields are changed; CreationTime and LastAccessed are kept.
            CacheEntry entry = GetCacheEntry(cacheKeyString);
            if (entry != null)
            {
                DateTime now = DateTime.Now;
                entry.UpdateTime = now.ToUniversalTime();
                entry.Version = DataUtilities.GetAppVersionString();
                entry.ETag = eTag;
                entry.ServerLastModifiedTime = serverLastModifiedTime;
                entry.ServerExpiryTime = serverExpiryTime;
            }

            return entry;
        }

        /// <summary>
        /// Delete all cache entries within a cache and clear the cache.
        /// </summary>
        /// <returns>A Task for delete success.</returns>
        public IAsyncAction DeleteAllEntries()
        {
            return AsyncInfo.Run(async (cancellationToken) =>
            {
                // The cancellation token from the async action is not passed on, so cancelling
                // does not stop the deletion.
                await DeleteAllEntriesAsync();
            });
        }

        /// <summary>
        /// Delete all cache entries within a cache and clear the cache.
        /// </summary>
        /// <returns>A Task for delete success.</returns>
        private Task DeleteAllEntriesAsync()
        {
            return Task.Run(async () =>
            {
                // The metadata is cleared first, and the files are then deleted one by one. If a
                // delete fails partway through, the remaining files are left on disk without
                // metadata.
                List<KeyValuePair<string, CacheEntry>> deleteFileList = this.CacheMetadata.DeleteMetaDataEntries();

                if (deleteFileList != null)
                {
                    foreach (var item in deleteFileList)
                    {
                        await DeleteFileAsync(item.Value.FileName, item.Value.Size, item.Value.IsImage);
                    }
                }
            });
        }

        /// <summary>
        /// Deletes the cache entry identified by the key specified 
        /// </summary>
        /// <param name="key"> Identifier for the cache entry to be deleted</param>
        public void DeleteCacheEntry(string key)
        {
            // RemoveEntryFromMetaData removes the metadata record and also starts deleting the
            // entry's file.
            this.CacheMetadata.RemoveEntryFromMetaData(key);
        }

        /// <summary>
        /// Delete cache entries for all versions before specific version.
        /// </summary>
        /// <returns>A Task for delete success.</returns>
        public IAsyncAction DeleteEntriesForVersionsBefore(string versionString)
        {
            return AsyncInfo.Run(async (cancellationToken) =>
            {
                List<KeyValuePair<string, CacheEntry>> deleteFileList = this.CacheMetadata.DeleteMetaDataEntriesForVersionsBefore(versionString);

                if (deleteFileList != null && deleteFileList.Count > 0)
                {
                    foreach (var item in deleteFileList)
                    {
                        await DeleteFileAsync(item.Value.FileName, item.Value.Size, item.Value.IsImage);
                    }

                    // ensure any changes are persisted
                    Save(true);
                }
            });
        }

        public async Task MoveAndAddEntryAsync(string cacheKeyString, CacheEntry entry, StorageFile file)
        {
            // The metadata is recorded before the file is moved into the cache folder.
            UpdateMetaDataEntry(cacheKeyString, entry);

            await GetCacheMetadataFolder().Folder.MoveFileAsync(file);
        }

        /// <summary>
        /// Write a file in the cache.
        /// </summary>
        /// <param name="fileName">The name of the file to write.</param>
        /// <param name="byteArray">The content of the file to write.</param>
        /// <param name="cancel">Token to cancel the write.</param>
        /// <returns>The file written.</returns>
        public async Task<StorageFile> WriteFileAsync(string fileName, byte[] byteArray, CancellationToken cancel = default(CancellationToken))
        {
            return await GetCacheMetadataFolder().Folder.WriteFileAsync(fileName, byteArray, cancel);
        }

        /// <summary>
        /// Deletes a file associated with cached content.
        /// </summary>
        /// <param name="fileName">The name of the file to delete.</param>
        /// <returns>A task for tracking the completion.</returns>
        public async Task DeleteFileAsync(string fileName, int size, bool isImage, CancellationToken cancel = default(CancellationToken))
        {
            await GetCacheMetadataFolder().Folder.DeleteFileAsync(fileName, size, isImage, cancel);
        }

        /// <summary>
        /// Saves the cache's metadata.
        /// </summary>
        /// <param name="forceSave">If true, the metadata for a cache must be saved disregarding the rules of throttling as specified by CacheFolder.</param>
        public void Save(bool forceSave = false)
        {
            this.CacheMetadata.Save(forceSave);
        }

        /// <summary>
        /// Serialize metadata, bypassing save throttling logic if forceSerialize is true
        /// </summary>
        /// <param name="forceSerialize">Avoid throttling and serialize to disk if true</param>
        public void SerializeMetadataToDisk(bool forceSerialize)
        {
            this.CacheMetadata.Save(forceSerialize);
        }

        /// <summary>
        /// Identify if cache instance is HostedBundleCache.
        /// </summary>
        /// <returns>True if cache instance is HostedBundleCache.</returns>
        public bool IsBundleCache()
        {
            return false;
        }
        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Check and make room for the new item to be written to disk.
        /// For space based cache, delete least frequently accessed items to make room if required.
        /// For count based cache, if number of entries is more than allowed and an insert is imminent, make room for at least one item by deleting least recently accessed item.
        /// </summary>
        private void CheckAndMakeSpaceAsync()
        {
            // Caches with no folder, and caches whose policy is exempt from cleanup, are never
            // trimmed.
            if (this.CacheMetadata.CacheFolder == null || Policy.IsCleanupExempt)
            {
                return;
            }

            CacheCleanupStrategy.GetCacheCleanupStrategy(this).CheckAndMakeSpaceAsync();
        }

        private abstract class CacheCleanupStrategy
        {
            protected Cache _cache;

            public static CacheCleanupStrategy GetCacheCleanupStrategy(Cache cache)
            {
                // A positive SizeInBytes selects byte-based trimming. Otherwise the cache is
                // trimmed by entry count using Policy.Size.
                if (cache.Policy.SizeInBytes > 0)
                {
                    return new SpaceBasedCleanup(cache);
                }
                else
                {
                    return new QuantityBasedCleanup(cache);
                }
            }

            public abstract void CheckAndMakeSpaceAsync();

            protected CacheCleanupStrategy(Cache cache)
            {
                _cache = cache;
            }

            protected bool IsRetentionCleanupRequired
            {
                get
                {
                    // Retention cleanup becomes due once the last recorded run is older than the
                    // configured period in days. Because this is re-evaluated at each use, it can
                    // change between the checks inside one cleanup pass.
                    return (_cache.LastRetentionCleanup < DateTimeOffset.UtcNow - TimeSpan.FromDays(ConfigurationManager.Custom.GetDictionary("CacheSettings").GetInt32("DefaultRetentionCleanupPeriodInDays")));
                }
            }

            protected DateTimeOffset MaxRetentionDate
            {
                get
                {
                    // Entries older than this cutoff, MaxRetentionTimeDays before now, are the
                    // ones targeted during retention cleanup.
                    return DateTimeOffset.UtcNow - TimeSpan.FromDays(_cache.Policy.MaxRetentionTimeDays);
                }
            }

            private class SpaceBasedCleanup : CacheCleanupStrategy
            {
                public SpaceBasedCleanup(Cache cache) : base(cache)
                {
                }

                public override void CheckAndMakeSpaceAsync()
                {
                    classLogger.Write(DiagnosticLogLevel.Verbose, "s:SpaceBasedCleanup:CheckAndMakeSpaceAsync");

                    int currentSize = _cache.CacheMetadata.GetTotalSizeInBytes();
                    // This first check is done without the lock, only to avoid starting a task
                    // when nothing is due. The decision is made again under the lock.
                    int extra = currentSize - (int)(allowedCacheOverflowMultiplier * _cache.Policy.SizeInBytes);

                    // if total size is over the limit for the cache or retention cleanup is due, make room
                    if (extra > 0 || IsRetentionCleanupRequired)
                    {
                        Task.Run(async () =>
                        {
                            classLogger.Write(DiagnosticLogLevel.Verbose, "s:TaskRun:SpaceBasedCleanup:CheckAndMakeSpaceAsync");

                            List<KeyValuePair<string, CacheEntry>> deleteList;

                            lock (_cache.objectLock)
                            {
                                // The size is re-read under the lock because other writes or
                                // cleanups may have changed it since the task was queued.
                                currentSize = _cache.CacheMetadata.GetTotalSizeInBytes();
                                extra = currentSize - (int)(allowedCacheOverflowMultiplier * _cache.Policy.SizeInBytes);

                                if (extra > 0 || IsRetentionCleanupRequired)
                                {
                                    // The amount to free is measured against the limit itself, not
                                    // the 110% trigger. During a retention-only pass it can be
                                    // zero or negative.
                                    extra = currentSize - _cache.Policy.SizeInBytes;

                                    classLogger.WriteInfoDelegate(() => string.Format(CultureInfo.InvariantCulture,
                                                                                            "Size of entries cached = {0}, cache policy size = {1}, For Cache {2}",
                                                                                            currentSize,
                                                                                            _cache.Policy.SizeInBytes,
                                                                                            _cache.CacheId));

                                    // re-calculate the size at this point and call to reduce the size if it's actually going to exceed the limit at this point
                                    deleteList = _cache.CacheMetadata.ReduceSizeByEntriesSize(extra, IsRetentionCleanupRequired, MaxRetentionDate);

                                    // persist signal for retention cleanup in case it crashed in the middle of all cleanup attempts
                                    if (IsRetentionCleanupRequired)
                                    {
                                        // The cleanup time is saved before the files are actually
                                        // deleted, so a crash during deletion does not trigger an
                                        // immediate repeat retention pass.
                                        _cache.LastRetentionCleanup = DateTimeOffset.UtcNow;
                                    }
                                }
                                else
                                {
                                    return;
                                }
                            }

                            // The files are deleted outside the lock, since await cannot be used
                            // inside a lock block. The metadata was already updated under the
                            // lock.
                            if (deleteList != null)
                            {
                                foreach (KeyValuePair<string, CacheEntry> item in deleteList)
                                {
                                    await _cache.DeleteFileAsync(item.Value.FileName, item.Value.Size, item.Value.IsImage);
                                }
                            }

                            classLogger.Write(DiagnosticLogLevel.Verbose, "e:TaskRun:SpaceBasedCleanup:CheckAndMakeSpaceAsync");
                        });

                        classLogger.Write(DiagnosticLogLevel.Verbose, "e:SpaceBasedCleanup:CheckAndMakeSpaceAsync");
                    }
                }
            }

            private class QuantityBasedCleanup : CacheCleanupStrategy
            {
                public QuantityBasedCleanup(Cache cache) : base(cache)
                {
                }

                public override void CheckAndMakeSpaceAsync()
                {
                    classLogger.Write(DiagnosticLogLevel.Verbose, "s:QuantityBasedCleanup:CheckAndMakeSpaceAsync");

                    int numItems = _cache.GetNumberOfEntries();
                    // The same 110% trigger applies to entry counts. For example, with Size 100,
                    // cleanup starts above 110 entries, and at 115 entries it removes 15.
                    int nExtra = numItems - (int)(allowedCacheOverflowMultiplier * _cache.Policy.Size);

                    // if total entry count is more than allowed and we must insert, make room
                    if (nExtra > 0 || IsRetentionCleanupRequired)
                    {
                        Task.Run(async () =>
                        {
                            classLogger.Write(DiagnosticLogLevel.Verbose, "s:TaskRun:SpaceBasedCleanup:CheckAndMakeSpaceAsync");

                            List<KeyValuePair<string, CacheEntry>> deleteList;

                            lock (_cache.objectLock)
                            {
                                numItems = _cache.GetNumberOfEntries();
                                nExtra = numItems - (int)(allowedCacheOverflowMultiplier * _cache.Policy.Size);

                                if (nExtra > 0 || IsRetentionCleanupRequired)
                                {
                                    // The number to remove is measured against Policy.Size itself,
                                    // so a retention-only pass can pass a zero or negative count.
                                    nExtra = numItems - (int)_cache.Policy.Size;

                                    classLogger.WriteInfoDelegate(() => string.Format(CultureInfo.InvariantCulture,
                                                                                            "Number of entries cached = {0}, number of entries to remove = {1}, cache policy size = {2}, for cache {3}",
                                                                                            numItems,
                                                                                            nExtra,
                                                                                            _cache.Policy.Size,
                                                                                            _cache.CacheId));

                                    // delete items for reducing size
                                    deleteList = _cache.CacheMetadata.ReduceSizeByEntriesCount(nExtra, IsRetentionCleanupRequired, MaxRetentionDate);

                                    // persist signal for retention cleanup in case it crashed in the middle of all cleanup attempts
                                    if (IsRetentionCleanupRequired)
                                    {
                                        _cache.LastRetentionCleanup = DateTimeOffset.UtcNow;
                                    }
                                }
                                else
                                {
                                    return;
                                }
                            }

                            if (deleteList != null)
                            {
                                foreach (KeyValuePair<string, CacheEntry> item in deleteList)
                                {
                                    classLogger.WriteInfoDelegate(() => string.Format(CultureInfo.InvariantCulture,
                                                                                           "Deleting file for item for url {0} in cache {1}, keyString = {2}, diskUri = {3}",
                                                                                            item.Value.OriginalUri,
                                                                                            _cache.CacheId,
                                                                                            item.Value.KeyString,
                                                                                            item.Value.DiskUri));

                                    await _cache.DeleteFileAsync(item.Value.FileName, item.Value.Size, item.Value.IsImage);
                                }
                            }

                            classLogger.Write(DiagnosticLogLevel.Verbose, "e:TaskRun:SpaceBasedCleanup:CheckAndMakeSpaceAsync");
                        });

                        classLogger.Write(DiagnosticLogLevel.Verbose, "e:QuantityBasedCleanup:CheckAndMakeSpaceAsync");
                    }
                }
            }
        }
        #endregion Private methods
    }
}
