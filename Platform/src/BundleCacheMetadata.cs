namespace Platform
{
    using System;
    using System.IO;
    using System.Text;
    using System.Threading.Tasks;

    using Windows.Foundation;
    using Windows.Storage;
    using Windows.System.Threading;
    using System.Threading;
    using Platform;
    using Platform.Diagnostics;

    /// <summary>
    /// Maintains the metadata for a bundle cache. Stores the namespace
    /// where the bundles are cached and the store though which we
    /// save/fetch the actual bundle data
    /// </summary>
    internal class BundleCacheMetadata : IDisposable
    {
        // The file name under which the metadata for this bundle
        // is serialized and written to disk
        public static readonly string MetadataFileName = "_BundleCacheMetadata.bin";

        // The file and version identifier for the metadata.
        private const uint MetadataFileIdentifier = 0xAB7F0D13;
        private const byte MetadataFileVersion = 2;
        public const byte MetadataFileVersionWithDependencies = 2;

        /// <summary>
        /// The CacheLogger for the BundleCache class
        /// </summary>
        private static LogCategory classLogger = new LogCategory(typeof(BundleCacheMetadata));
        private readonly string CACHE_POSTFIX_O = ".0";
        private readonly string CACHE_POSTFIX_1 = ".1";

        // The cache metadata for the bundle
        private string cacheFolderName;

        /// <summary>
        /// Gets the CacheFolder instance this BundleCacheMetaData uses
        /// for I/O operations
        /// </summary>
        internal CacheFolder storageFolder;

        // The Store to persist contents to
        internal CacheFolder storageRootFolder;

        // The ID of the active cache. This ID has to be the same of the folder
        // under which the cache is stored as it is used to derive the path for
        // cache entries
        private string activeCacheId;

        // The ID of the inactive cache. This ID has to be the same of the folder
        // under which the cache is stored as it is used to derive the path for
        // cache entries
        private string inActiveCacheId;

        // Whether any data we haven't serialized has been updated in this
        // metadata object
        private bool bundleCacheMetadataChanged;

        // Whether the data we have has been loaded from disk
        private bool isMetadataLoaded = false;

        // The DateTimeOffset when this metadata was last serialized.
        private DateTimeOffset lastSerializationTime;

        // The lock instance to synchronize access of BundleCache object
        private object objectLock = new Object();

        private bool createFolder;

        // Has InitializeAsync been executed
        internal bool isInitializeAsyncInvoked = false;

        private ManualResetEvent saveEvent;

        ///<summary>
        /// constructor
        /// </summary>
        public BundleCacheMetadata(string bundleId, CacheFolder rootCacheFolder, bool createFolder = true)
        {
            cacheFolderName = "bundleCache." + bundleId;
            this.createFolder = createFolder;
            this.storageRootFolder = rootCacheFolder;
            // Must run before the Cache objects are built, since their IDs and storage folder come
            // from Initialize.
            Initialize(bundleId);
            this.ActiveCache = new Cache(this.activeCacheId, this.storageFolder);
            this.InActiveCache = new Cache(this.inActiveCacheId, this.storageFolder);
            this.isInitializeAsyncInvoked = false;
        }

        /// <summary>
        /// Initializes member variables for this instance. As part of this we also deserialize
        /// any cache metadata that we might have persisted out to disk.
        /// </summary>
        public async Task InitializeAsync()
        {
            if (storageRootFolder != null)
            {
                await CreateCacheFolderAsync(storageRootFolder, this.createFolder);
            }

            // InitializeAsync and Initialize share isMetadataLoaded, so the metadata file is read
            // at most once per instance even if both run.
            lock (objectLock)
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
                            // Set in finally so a throwing load is not retried on every later
                            // initialization.
                            this.isMetadataLoaded = true;
                        }
                    }
                }
            }
        }

        public void Initialize(string bundleId)
        {
            if (storageRootFolder != null)
            {
                CreateCacheFolder();
            }

            lock (objectLock)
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
            // Runs after loading so that IDs read from disk win; if either is missing both are
            // reset together, e.g. bundle "abc" gives "abc.0" active and "abc.1" inactive.
            if (string.IsNullOrWhiteSpace(this.activeCacheId) || string.IsNullOrWhiteSpace(this.inActiveCacheId))
            {
                this.activeCacheId = bundleId + this.CACHE_POSTFIX_O;
                this.inActiveCacheId = bundleId + this.CACHE_POSTFIX_1;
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

        public Cache ActiveCache
        {
            get;
            private set;
        }

        public Cache InActiveCache
        {
            get;
            private set;
        }

        public void Save(bool forceSave = false)
        {
            // Metadata and both caches are saved under one lock so a concurrent SwitchCaches
            // cannot swap the caches between the writes.
            lock (this.objectLock)
            {
                this.SerializeMetadataToDisk(forceSave);

                this.ActiveCache.Save(forceSave);
                this.InActiveCache.Save(forceSave);
            }
        }

        private bool HasMetadataBeenUpdatedSinceLastSerialization()
        {
            return this.bundleCacheMetadataChanged;
        }

        internal void SerializeMetadataToDisk(bool forceSerialize)
        {
            // Without forceSerialize, disk is written only when a switch has happened since the
            // last write.
            if (forceSerialize || this.HasMetadataBeenUpdatedSinceLastSerialization())
            {
                if (this.saveEvent == null)
                {
                    this.saveEvent = new ManualResetEvent(true);
                }
                // The event is reset before the work item starts and WaitOne blocks the caller
                // until WriteMetadataWorkItem sets it, making the save synchronous for callers.
                this.saveEvent.Reset();
                this.SaveAsync(forceSerialize);
                // The write work item sets the event whether or not the write succeeds.
                this.saveEvent.WaitOne();
            }
        }

        /// <summary>
        /// async void: exceptions here are not observed by SerializeMetadataToDisk; completion is
        /// signalled only through saveEvent.
        /// </summary>
        internal async void SaveAsync(bool forceSerialize)
        {
            await Windows.System.Threading.ThreadPool.RunAsync(new WorkItemHandler(WriteMetadataWorkItem));
        }

        /// <summary>
        /// Deserializes the metadata for this cache from the disk (if any is present)
        /// </summary>
        internal void DeserializeMetadataFromDisk()
        {
            Load();
        }

        internal void Load()
        {
            bool bDeleteFolder = false;
            try
            {
                using (Stream contentStream = this.CacheFolder.Folder.GetFileStream(MetadataFileName))
                using (MemoryStream memStream = new MemoryStream())
                {
                    // Copies in 40960-byte chunks (0x00A << 12 = 10 * 4096) so the whole file is
                    // in memory before parsing; a short or truncated file then fails in
                    // BinaryReader rather than mid-stream.
                    contentStream.CopyTo(memStream, 0x00A << 12);
                    memStream.Seek(0, SeekOrigin.Begin);
                    using (BinaryReader reader = new BinaryReader(memStream, System.Text.Encoding.Unicode))
                    {
                        uint fileIndentifier = reader.ReadUInt32();
                        // A wrong identifier is not treated as damage: the folder is kept and the
                        // IDs stay unset.
                        if (MetadataFileIdentifier == fileIndentifier)
                        {
                            byte cacheFileVersion = reader.ReadByte();
                            // Files with a newer version than this code writes are ignored,
                            // leaving the IDs empty so Initialize falls back to the default
                            // ".0"/".1" pair.
                            if (MetadataFileVersion >= cacheFileVersion)
                            {
                                this.activeCacheId = reader.ReadString();
                                this.inActiveCacheId = reader.ReadString();
                            }
                        }
                    }
                }
            }
            catch (FileNotFoundException)
            {
                classLogger.WriteInfoDelegate(() => { return "File not found"; });
            }
            catch (Exception e)
            {
                classLogger.WriteExceptionDelegate(() => { return e.ToString(); });
                // Any failure other than a missing file, including one wrapping a
                // FileNotFoundException as its inner exception only when that is absent, marks the
                // folder as damaged and it is deleted and rebuilt.
                if (e.InnerException == null || !(e.InnerException is FileNotFoundException))
                {
                    bDeleteFolder = true;
                }
            }

            if (bDeleteFolder)
            {
                try
                {
                    // Deletion blocks on the async call; a failure here is only logged so that the
                    // folder is still recreated below.
                    this.storageFolder.Folder.DeleteAsync().Wait();
                }
                catch (Exception e)
                {
                    classLogger.WriteExceptionDelegate(() => { return e.ToString(); });
                }

                CreateCacheFolder();
            }
        }

        private async Task CreateCacheFolderAsync(CacheFolder rootCacheFolder, bool paramCreateFolder = true)
        {
            this.storageFolder = await CacheFolder.CreateCacheFolderAsync(rootCacheFolder, paramCreateFolder, this.cacheFolderName, checkForZipFile: false);
        }

        private void CreateCacheFolder()
        {
            this.storageFolder = CacheFolder.CreateCacheFolder(storageRootFolder, this.createFolder, this.cacheFolderName, checkForZipFile: false);
        }

        internal void SwitchCaches()
        {
            Cache tmpCache;
            // The swap and the ID fields change together under the lock so serialized IDs always
            // match the Cache objects.
            lock (this.objectLock)
            {
                // Switch the cache object instances over.
                tmpCache = this.ActiveCache;
                string activeCacheId = this.ActiveCache.CacheId;

                this.ActiveCache = this.InActiveCache;
                this.activeCacheId = this.ActiveCache.CacheId;

                this.InActiveCache = tmpCache;
                this.inActiveCacheId = this.InActiveCache.CacheId;

                try
                {
                    // The cache that was active becomes inactive and its entries and metadata
                    // folder are removed, so the next fill starts empty.
                    this.InActiveCache.DeleteMetaDataEntries();
                    this.InActiveCache.GetCacheMetadataFolder().Folder.Delete();
                }
                finally
                {
                    // Set in finally so the swapped IDs are persisted on the next Save even if the
                    // cleanup throws.
                    this.bundleCacheMetadataChanged = true;
                }
            }
        }

        public void Dispose()
        {
            if (this.saveEvent != null)
            {
                this.saveEvent.Dispose();
                this.saveEvent = null;
            }

            // Both caches are always created in the constructor, so they are disposed
            // unconditionally.
            this.ActiveCache.Dispose();
            this.InActiveCache.Dispose();
        }

        private async void WriteMetadataWorkItem(IAsyncAction operation)
        {
            try
            {
                this.lastSerializationTime = DateTimeOffset.UtcNow;
                // Open the stream for write
                StorageFile newCacheMetadataFile = await this.CacheFolder.Folder.CreateFileAsync(BundleCacheMetadata.MetadataFileName, CreationCollisionOption.ReplaceExisting);
                using (Stream stream = await newCacheMetadataFile.OpenStreamForWriteAsync())
                {
                    BinaryWriter writer = new BinaryWriter(stream, System.Text.Encoding.Unicode);

                    // Layout must match Load: uint identifier, byte version, then the active and
                    // inactive IDs as length-prefixed strings in Unicode.
                    writer.Write(BundleCacheMetadata.MetadataFileIdentifier);
                    writer.Write(BundleCacheMetadata.MetadataFileVersion);
                    writer.Write(this.activeCacheId);
                    writer.Write(this.inActiveCacheId);
                }

                // Cleared only after a successful write, so a failed save leaves the metadata marked
                // as changed.
                this.bundleCacheMetadataChanged = false;
            }
            catch (Exception e)
            {
                classLogger.WriteExceptionDelegate(() => { return e.ToString(); });
            }
            finally
            {
                // Signals the waiting SerializeMetadataToDisk once the write has ended and its stream
                // is disposed, whether or not the write succeeded.
                this.saveEvent.Set();
            }
        }
    }
}
