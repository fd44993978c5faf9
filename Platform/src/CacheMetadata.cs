/*
 * Keeps an in-memory index of cache entries keyed by string, backed by a binary metadata file in a
 * cache folder on disk. The constructor does no I/O: Initialize or InitializeAsync must run first
 * to create or open the folder and load the file once. After that, lookups, updates and evictions
 * change the dictionary under a single lock, and per-entry file deletes run in the background.
 * Save then writes the whole dictionary back on a thread-pool thread, and the calling thread
 * blocks until that write signals it has finished.
 */
namespace Platform
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    using Platform;
    using Platform.Diagnostics;
    using Windows.Foundation;
    using Windows.Storage;
    using Windows.Storage.Streams;
    using Windows.System.Threading;

    internal class CacheMetadata : IDisposable
    {
        /// <summary>
        /// File header layout, checked by Load and written by WriteMetadataToFile: this 32-bit
        /// identifier, one version byte, an Int32 entry count, then each entry's own serialized
        /// form.
        /// </summary>
        private const UInt32 MetadataFileIdentifier = 0xAB7F0D13;
        /// <summary>
        /// Version stamped on every file written. Load accepts any file version up to this one and
        /// passes it to CacheEntry.Deserialize so older layouts can still be read.
        /// </summary>
        private const byte MetadataFileVersion = 5;
        public const byte MetadataFileVersionWithDependencies = 2;
        public const byte MetadataFileVersionWithoutDependencies = 4;
        public const byte MetadataFileVersionWithSize = 3;
        public const byte MetadataFileVersionWithPrefetchAndIsImage = 5;

        private string cacheId;

        private string cacheFolderName;

        private CacheFolder storageFolder;

        private CacheFolder storageRootFolder;

        /// <summary>
        /// Guarded by syncRoot in every public member. Load and WriteMetadataToFile touch it
        /// without the lock; they rely on running during initialization or while Save holds the
        /// lock and waits.
        /// </summary>
        private Dictionary<string, CacheEntry> cacheEntries = new Dictionary<string, CacheEntry>();

        private bool isMetadataLoaded;

        /// <summary>
        /// Starts at DateTimeOffset's default, the minimum value, so before the first write any
        /// entry counts as changed.
        /// </summary>
        private DateTimeOffset lastSerializationTime;

        private readonly object syncRoot = new object();

        private bool createFolder;
        internal bool isInitializeAsyncInvoked;
        /// <summary>
        /// Set when the dictionary is emptied, because the timestamp test below cannot see a change
        /// when no entries remain; it is cleared once consumed.
        /// </summary>
        private bool metadataForceUpdate;
        /// <summary>
        /// Created lazily on the first save. It lets the thread that asked for the save wait for
        /// the thread-pool write to finish.
        /// </summary>
        private ManualResetEvent saveEvent;

        public CacheMetadata(string cacheId, string folderName, CacheFolder rootCacheFolder, bool createFolder = true)
        {
            this.cacheId = cacheId;
            this.cacheFolderName = folderName;
            this.createFolder = createFolder;
            this.storageRootFolder = rootCacheFolder;
            this.isInitializeAsyncInvoked = false;
        }

        /// <summary>
        /// Creates the cache folder only when a root folder was given; otherwise CacheFolder stays
        /// null and nothing is loaded. The finally marks the metadata as loaded even if reading
        /// fails, so a repeat call does not retry the load.
        /// </summary>
        public async Task InitializeAsync()
        {
            if (this.storageRootFolder != null)
            {
                await this.CreateCacheFolderAsync(this.storageRootFolder, this.createFolder);
            }

            lock (this.syncRoot)
            {
                this.isInitializeAsyncInvoked = true;
                if (!this.isMetadataLoaded)
                {
                    if (this.CacheFolder != null)
                    {
                        try
                        {
                            this.DeserializeMetadataFromDisk();
                        }
                        finally
                        {
                            this.isMetadataLoaded = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Synchronous twin of InitializeAsync, with the same load-once rule; it uses the blocking
        /// folder creation.
        /// </summary>
        public void Initialize()
        {
            if (this.storageRootFolder != null)
            {
                this.CreateCacheFolder();
            }

            lock (this.syncRoot)
            {
                this.isInitializeAsyncInvoked = true;
                if (!this.isMetadataLoaded)
                {
                    if (this.CacheFolder != null)
                    {
                        try
                        {
                            this.DeserializeMetadataFromDisk();
                        }
                        finally
                        {
                            this.isMetadataLoaded = true;
                        }
                    }
                }
            }
        }

        public CacheFolder CacheFolder
        {
            get
            {
                return this.storageFolder;
            }
        }

        public CacheFolder RootFolder
        {
            get
            {
                return this.storageRootFolder;
            }
        }

        private Dictionary<string, CacheEntry> CacheEntriesDictionary
        {
            get
            {
                return this.cacheEntries;
            }
        }

        public static readonly string MetadataFileName = "_CacheMetadata.bin";
        
        private static Platform.Diagnostics.LogCategory classLogger = new Diagnostics.LogCategory(typeof(CacheMetadata));

        /// <summary>
        /// Returns null when the key is absent. A hit also stamps LastAccessed with the current UTC
        /// time, which moves the entry later in eviction order and makes the next Save see a
        /// change.
        /// </summary>
        public CacheEntry GetCacheEntry(string cacheKeyString)
        {
            CacheEntry entry = null;

            lock (this.syncRoot)
            {
                if (this.CacheEntriesDictionary.ContainsKey(cacheKeyString))
                {
                    entry = this.CacheEntriesDictionary[cacheKeyString];
                    entry.LastAccessed = DateTimeOffset.UtcNow;
                    classLogger.WriteInfoDelegate(() => string.Format(CultureInfo.InvariantCulture, "Fetching metadata entry {0} from cache", cacheKeyString));
                }
            }

            return entry;
        }

        /// <summary>
        /// Walks entries from least to most recently accessed and drops them from the dictionary
        /// only; the caller gets the removed pairs so it can delete their files. The size test runs
        /// before each entry's size is added. For example, with size 100 and entries of 60, 50 and
        /// 30, the first is removed (0 ≤ 100, total 60), the second too (60 ≤ 100, total 110), and
        /// the third stays unless it is past retention.
        /// </summary>
        public List<KeyValuePair<string, CacheEntry>> ReduceSizeByEntriesSize(int size, bool retentionCleanupRequired, DateTimeOffset maxRetentionDate)
        {
            List<KeyValuePair<string, CacheEntry>> entriesRemoved = new List<KeyValuePair<string, CacheEntry>>();

            lock (this.syncRoot)
            {
                // The ordering is built over a list snapshot, so removing from the dictionary
                // inside the loop does not disturb the sequence being walked.
                var orderedEntries = this.GetPrioritizedEntries();

                var count = orderedEntries.Count();
                var currentSize = 0;
                for (int i = 0; i < count; i++)
                {
                    var entry = orderedEntries.ElementAt(i);
                    var removeDueToQuota = currentSize <= size;
                    var removeDueToRetention = retentionCleanupRequired && (entry.Value.LastAccessed <= maxRetentionDate);

                    // The order is oldest first, so once an entry is neither within quota nor
                    // expired, no later entry can be expired either; stopping here is enough.
                    if (!removeDueToQuota && !removeDueToRetention)
                    {
                        break;
                    }

                    entriesRemoved.Add(entry);
                    classLogger.WriteInfoDelegate(() => string.Format(CultureInfo.InvariantCulture, "Removing metadata item for url :: {0} in keyString = {1}, diskUri = {2}", entry.Value.OriginalUri, entry.Value.KeyString, entry.Value.DiskUri));
                    this.CacheEntriesDictionary.Remove(entry.Key);
                    currentSize += entry.Value.Size;
                }
            }

            return entriesRemoved;
        }

        /// <summary>
        /// Same walk as ReduceSizeByEntriesSize, but the quota counts entries. The test runs before
        /// each add, so with n = 2 the counts 0, 1 and 2 all pass and three entries are removed,
        /// plus any expired entries that follow.
        /// </summary>
        public List<KeyValuePair<string, CacheEntry>> ReduceSizeByEntriesCount(int n, bool retentionCleanupRequired, DateTimeOffset maxRetentionDate)
        {
            List<KeyValuePair<string, CacheEntry>> entriesRemoved = new List<KeyValuePair<string, CacheEntry>>();

            lock (this.syncRoot)
            {
                var orderedEntries = this.GetPrioritizedEntries();
                var count = orderedEntries.Count();

                for (int i = 0; i < count; i++)
                {
                    var entry = orderedEntries.ElementAt(i);
                    var removeDueToQuota = entriesRemoved.Count <= n;
                    var removeDueToRetention = retentionCleanupRequired && (entry.Value.LastAccessed <= maxRetentionDate);

                    if (!removeDueToQuota && !removeDueToRetention)
                    {
                        break;
                    }

                    entriesRemoved.Add(entry);
                    classLogger.WriteInfoDelegate(() => string.Format(CultureInfo.InvariantCulture, "Removing metadata item for url :: {0} in keyString = {1}, diskUri = {2}", entry.Value.OriginalUri, entry.Value.KeyString, entry.Value.DiskUri));
                    this.CacheEntriesDictionary.Remove(entry.Key);
                }
            }

            return entriesRemoved;
        }
        /// <summary>
        /// Keeps the old entry's CreationTime on the replacement. The old file is deleted on a
        /// background task that is never awaited, so the method returns before the file is gone and
        /// a failed delete is only logged.
        /// </summary>
        public void UpdateMetaDataEntry(string cacheKeyString, CacheEntry cacheEntry)
        {
            lock (this.syncRoot)
            {
                if (this.CacheEntriesDictionary.ContainsKey(cacheKeyString))
                {
                    var oldEntry = this.CacheEntriesDictionary[cacheKeyString];
                    cacheEntry.CreationTime = oldEntry.CreationTime;
                    this.CacheEntriesDictionary.Remove(oldEntry.KeyString);
                    Task.Run(async () =>
                    {
                        try
                        {
                            await this.CacheFolder.Folder.DeleteFileAsync(
                                oldEntry.FileName,
                                oldEntry.Size,
                                oldEntry.IsImage);
                        }
                        catch (Exception ex)
                        {
                            classLogger.WriteInfoDelegate(() => ex.ToString());
                        }
                    });
                }

                // Dictionary.Add throws on a duplicate key, so any existing entry has to be
                // removed above before this runs.
                this.CacheEntriesDictionary.Add(cacheKeyString, cacheEntry);
            }
        }

        /// <summary>
        /// Returns the removed entry, or null if the key was absent. As in UpdateMetaDataEntry, the
        /// file delete is started in the background and not awaited.
        /// </summary>
        public CacheEntry RemoveEntryFromMetaData(string cacheKeyString)
        {
            CacheEntry entry = null;
            lock (this.syncRoot)
            {
                if (this.CacheEntriesDictionary.ContainsKey(cacheKeyString))
                {
                    classLogger.WriteInfoDelegate(() => string.Format(CultureInfo.InvariantCulture, "Removing {0} from the cache metadata", cacheKeyString));
                    entry = this.CacheEntriesDictionary[cacheKeyString];
                    this.CacheEntriesDictionary.Remove(entry.KeyString);
                    Task.Run(async () =>
                    {
                        try
                        {
                            bool result = await this.CacheFolder.Folder
                                .DeleteFileAsync(entry.FileName,
                                    entry.Size,
                                    entry.IsImage);
                        }
                        catch (Exception ex)
                        {
                            classLogger.WriteExceptionDelegate(() => ex.ToString());
                        }
                    });
                }
            }

            return entry;
        }

        public int GetNumberOfEntries()
        {
            int entryCount;
            lock (this.syncRoot)
            {
                entryCount = this.CacheEntriesDictionary.Count();
            }

            return entryCount;
        }

        /// <summary>
        /// Sums the Size fields of all entries at the moment of the call, as an int.
        /// </summary>
        public int GetTotalSizeInBytes()
        {
            lock (this.syncRoot)
            {
                int size = 0;

                foreach (var entry in this.CacheEntriesDictionary.Values)
                {
                    size += entry.Size;
                }

                return size;
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when there is nothing to remove. Only the index
        /// is cleared; the returned entries let the caller delete the files. The force flag makes
        /// the next Save write out the now-empty index.
        /// </summary>
        public List<KeyValuePair<string, CacheEntry>> DeleteMetaDataEntries()
        {
            lock (this.syncRoot)
            {
                if (this.CacheEntriesDictionary.Count() > 0)
                {
                    var entries = this.CacheEntriesDictionary.ToList();
                    this.CacheEntriesDictionary.Clear();
                    this.metadataForceUpdate = true;
                    return entries;
                }
            }
            return null;
        }

        /// <summary>
        /// Selects the entries whose stored version is lower than the given one. For example, "1.2"
        /// is before "1.10" because Version compares the minor parts numerically, 2 &lt; 10.
        /// Entries with a version that cannot be parsed are kept.
        /// </summary>
        public List<KeyValuePair<string, CacheEntry>> DeleteMetaDataEntriesForVersionsBefore(string version)
        {
            lock (this.syncRoot)
            {
                if (this.CacheEntriesDictionary.Count() > 0)
                {
                    // The matches are copied to a list first, because RemoveEntryFromMetaData
                    // changes the dictionary; it can take syncRoot again because Monitor locks are
                    // reentrant on the same thread.
                    var entries = this.CacheEntriesDictionary.Where(i => IsBeforeVersion(i.Value.Version, version))
                        .ToList();

                    foreach (var entry in entries)
                    {
                        this.RemoveEntryFromMetaData(entry.Value.KeyString);
                    }

                    return entries;
                }
            }

            return null;
        }
        /// <summary>
        /// Blocks the caller, and holds syncRoot, until the background write completes, so no other
        /// member can change the entries during the write.
        /// </summary>
        public void Save(bool forceSave = false)
        {
            lock (this.syncRoot)
            {
                this.SerializeMetadataToDisk(forceSave);
            }
        }

        /// <summary>
        /// Consumes the force flag first. Otherwise it asks whether the greatest entry, by
        /// CacheEntry's own comparison, has a LastAccessed at or after the last write; an empty
        /// index with no force flag reports no change.
        /// </summary>
        private bool HasMetadataBeenUpdatedSinceLastSerialization()
        {
            if (this.metadataForceUpdate)
            {
                this.metadataForceUpdate = false;
                return true;
            }

            var updated = false;
            if (this.cacheEntries.Count > 0)
            {
                var max = this.cacheEntries.Values.Max();
                updated = (DateTimeOffset.Compare(this.lastSerializationTime, max.LastAccessed) <= 0);
            }

            return updated;
        }

        /// <summary>
        /// Returns false if either string fails to parse, which keeps that entry.
        /// </summary>
        private static bool IsBeforeVersion(string entryVersion, string appVersion)
        {
            Version ev, av;
            return Version.TryParse(entryVersion, out ev) &&
                   Version.TryParse(appVersion, out av) &&
                   ev.CompareTo(av) < 0;
        }

        /// <summary>
        /// The event is reset before the write is queued and waited on afterwards.
        /// WriteMetadataToFile sets it at its very end, so WaitOne returns only after the file work
        /// has finished or failed.
        /// </summary>
        internal void SerializeMetadataToDisk(bool forceSerialize)
        {
            if (forceSerialize || this.HasMetadataBeenUpdatedSinceLastSerialization())
            {
                if (this.saveEvent == null)
                {
                    this.saveEvent = new ManualResetEvent(true);
                }

                this.saveEvent.Reset();
                this.SaveAsync(forceSerialize);
                this.saveEvent.WaitOne();
            }
        }

        /// <summary>
        /// Completion of the thread-pool action only means WriteMetadataToFile reached its first
        /// await, because that handler is async void. The save event is what marks the real end of
        /// the write.
        /// </summary>
        internal async void SaveAsync(bool forceSerialize)
        {
            var action = Windows.System.Threading.ThreadPool.RunAsync(this.WriteMetadataToFile);

            await action;
        }

        internal void DeserializeMetadataFromDisk()
        {
            this.Load();
        }

        /// <summary>
        /// Reads the whole file into memory, then parses the header and entries. A wrong identifier
        /// or a newer version loads nothing and is not treated as corruption. Any other exception,
        /// unless it wraps FileNotFoundException, causes the cache folder to be deleted and
        /// recreated empty.
        /// </summary>
        internal void Load()
        {
            bool cacheCorrupt = false;

            classLogger.Write(DiagnosticLogLevel.Info, string.Format(CultureInfo.InvariantCulture, "Beginning deserialization of cache metadata for cache: {0}", this.CacheFolder.Folder.Name));

            if (File.Exists(Path.Combine(this.CacheFolder.Folder.Path, CacheMetadata.MetadataFileName)))
            {
                try
                {
                    using (Stream fileStream = this.CacheFolder.Folder.GetFileStream(CacheMetadata.MetadataFileName))
                    {
                        if (fileStream.Length > 0)
                        {
                            using (MemoryStream memoryStream = new MemoryStream())
                            {
                                // Copying into a memory stream means the file handle is only
                                // needed for the copy; parsing then works on the in-memory bytes.
                                fileStream.CopyTo(memoryStream, 40960);
                                memoryStream.Seek(0, SeekOrigin.Begin);
                                // Strings are read as UTF-16, which matches the Encoding.Unicode
                                // used by the writer.
                                using (BinaryReader reader = new BinaryReader(memoryStream, Encoding.Unicode))
                                {
                                    UInt32 magicNumber = reader.ReadUInt32();
                                    if (CacheMetadata.MetadataFileIdentifier == magicNumber)
                                    {
                                        byte version = reader.ReadByte();
                                        if (CacheMetadata.MetadataFileVersion >= version)
                                        {
                                            int entryCount = reader.ReadInt32();
                                            for (int i = 0; i < entryCount; i++)
                                            {
                                                CacheEntry entry = new CacheEntry(this.CacheFolder);
                                                entry.Deserialize(reader, version);
                                                // Entries without a key are dropped. A repeated key
                                                // overwrites the earlier one, so the last occurrence
                                                // in the file wins.
                                                if (!string.IsNullOrEmpty(entry.KeyString))
                                                {
                                                    this.cacheEntries[entry.KeyString] = entry;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (FileNotFoundException ex)
                {
                    classLogger.WriteInfoDelegate(() => ex.ToString());
                }
                catch (Exception ex)
                {
                    classLogger.WriteInfoDelegate(() => ex.ToString());
                    if (!(ex.InnerException is FileNotFoundException))
                    {
                        cacheCorrupt = true;
                    }
                }
            }

            if (cacheCorrupt == true)
            {
                classLogger.Write(DiagnosticLogLevel.Error, "Cache corrupt. Deleting cache: " + this.CacheFolder.Folder.Name);

                // Entries already read before the failure are discarded, so the index matches the
                // freshly recreated empty folder.
                this.cacheEntries.Clear();
                try
                {
                    this.storageFolder.Folder.Delete();
                }
                catch (Exception ex)
                {
                    classLogger.WriteInfoDelegate(() => ex.ToString());
                }

                this.CreateCacheFolder();
            }

            classLogger.Write(DiagnosticLogLevel.Info, string.Format(CultureInfo.InvariantCulture, "Finished deserialization of cache metadata for cache: {0}", this.CacheFolder.Folder.Name));
        }

        private async Task CreateCacheFolderAsync(CacheFolder rootCacheFolder, bool paramCreateFolder = true)
        {
            this.storageFolder = await CacheFolder.CreateCacheFolderAsync(rootCacheFolder, paramCreateFolder, this.cacheFolderName, !this.createFolder);
        }

        private void CreateCacheFolder()
        {
            this.storageFolder = CacheFolder.CreateCacheFolder(this.storageRootFolder, this.createFolder, this.cacheFolderName);
        }

        /// <summary>
        /// Ascending LastAccessed, so the least recently used entries come first for eviction.
        /// </summary>
        private IOrderedEnumerable<KeyValuePair<string, CacheEntry>> GetPrioritizedEntries()
        {
            var orderedEntries = this.CacheEntriesDictionary.ToList().OrderBy(i => i.Value.LastAccessed);
            return orderedEntries;
        }

        public void Dispose()
        {
            if (this.saveEvent != null)
            {
                this.saveEvent.Dispose();
                this.saveEvent = null;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread while the thread that called Save waits. The timestamp is
        /// taken before writing, so an entry accessed during or after the write compares as changed
        /// at the next save. Errors are logged, and because Set sits outside the try, the waiting
        /// thread is released even when the write fails.
        /// </summary>
        private async void WriteMetadataToFile(IAsyncAction operation)
        {
            classLogger.Write(DiagnosticLogLevel.Info, string.Format(CultureInfo.InvariantCulture, "Beginning serialization of cache metadata for cache: {0}", this.CacheFolder.Folder.Name));

            this.lastSerializationTime = DateTimeOffset.Now.ToUniversalTime();

            try
            {
                // ReplaceExisting rewrites the whole file each time instead of appending.
                StorageFile storageFile = await this.CacheFolder.Folder.CreateFileAsync(CacheMetadata.MetadataFileName, CreationCollisionOption.ReplaceExisting);
                Stream stream = await storageFile.OpenStreamForWriteAsync();

                try
                {
                    BinaryWriter writer = new BinaryWriter(stream, Encoding.Unicode);
                    writer.Write(CacheMetadata.MetadataFileIdentifier);
                    writer.Write(CacheMetadata.MetadataFileVersion);
                    // The entry count is written before the entries, and Load reads exactly that
                    // many entries back.
                    writer.Write(this.cacheEntries.Count);
                    foreach (KeyValuePair<string, CacheEntry> entry in this.cacheEntries)
                    {
                        entry.Value.Serialize(writer);
                    }
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                classLogger.Write(DiagnosticLogLevel.Exception, "Exception: message:" + e.Message + "; stack: " + e.StackTrace);
            }

            classLogger.Write(DiagnosticLogLevel.Info, string.Format(CultureInfo.InvariantCulture, "Finished serialization of cache metadata for cache: {0}", this.CacheFolder.Folder.Name));
            this.saveEvent.Set();
        }
    }
}
