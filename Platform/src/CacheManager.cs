namespace Platform
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using Diagnostics;
    using Platform.Configuration;
    using Windows.Storage;
    using Manifest = Configuration.Manifest;

    /// <summary>Platform cache manager.</summary>
    internal class CacheManager
    {
        /// <summary>Constant for configuration cache Id.</summary>
        public static readonly string ConfigurationCacheId = "ConfigurationCache";

        /// <summary>Constant for deleting all caches.</summary>
        public static readonly string DeleteAllCacheKey = "Platform_DeleteAllCache";

        /// <summary>Semaphore for accessing the FilesToDelete file. This should not really be necessary, but there's a potential for a race condition without it.</summary> 
        private readonly System.Threading.SemaphoreSlim _filesToDeleteSemaphore = new System.Threading.SemaphoreSlim(1);
        
        /// <summary>
        /// Blocking collection of file paths to delete.
        /// This is used primarily to avoid interference with accessing the file 
        /// system anti-virus software, which might leave files locked for a potentially
        /// indefinite duration.
        /// </summary>
        public ExBlockingCollection<string> FilesToDelete = new ExBlockingCollection<string>();

        /// <summary>Singleton instance.</summary>
        private static readonly Lazy<CacheManager> instance = new Lazy<CacheManager>(() => new CacheManager());

        /// <summary>Class logger.</summary>
        private static LogCategory classLogger = new LogCategory(typeof(CacheManager));

        /// <summary>Dictionary that maps cache Ids to cache objects.</summary>
        private Dictionary<string, ICache> caches = new Dictionary<string, ICache>();

        private Dictionary<string, LocalDataCache> localDataCaches = new Dictionary<string, LocalDataCache>();

        /// <summary>Dictionary that maps cache Ids to bundle cache objects.</summary>
        private Dictionary<string, ICache> bundleCaches = new Dictionary<string, ICache>();

        /// <summary>The CacheManager Root cache folder.</summary>
        private CacheFolder rootCacheFolder;

        /// <summary>The CacheManager Local cache folder.</summary>
        private CacheFolder localCacheFolder;

        /// <summary>The CacheManager Bundle cache folder.</summary>
        private CacheFolder bundleCacheFolder;

        private bool manifestLoaded = false;

         /// <summary>Key object used to lock the cache manager.</summary>
        private object objectLock = new object();

        /// <summary>Key object used to lock the bundle cache manager.</summary>
        private object bundleCachesLock = new object();

        /// <summary>Key object used to lock the cache.</summary>
        private readonly object cacheLock = new object();

        /// <summary>Private constructor to avoid creating unnecessary instances.</summary>
        private CacheManager()
        {
        }

        /// <summary>Gets the singleton instance of this class.</summary>
        /// <value>The singleton instance of this class.</value>
        public static CacheManager Instance
        {
            get
            {
                return instance.Value;
            }
        }

        /// <summary>Gets/Sets the CacheManager caches.</summary>
        /// <value>Dictionary of caches.</value>
        public Dictionary<string, ICache> Caches
        {
            get
            {
                Dictionary<string, ICache> retValue = null;
                lock (this.cacheLock)
                {
                    retValue = this.caches;
                }

                return retValue;
            }

            set
            {
                lock (this.cacheLock)
                {
                    this.caches = value;
                }
            }
        }

        /// <summary>Initializes the CacheManager and create the cache holder.</summary>
        /// <returns>A Task that asynchronously retreives the cache metadata.</returns>
        public async Task Initialize()
        {
            classLogger.Write(DiagnosticLogLevel.Info, "Beginning cache manager initialization.");

            await this.CreateRootCacheFolderAsync();

            classLogger.Write(DiagnosticLogLevel.Info, "Finished cache manager initialization.");
        }

        public void ExecuteMaintenanceTask()
        {
            DictionaryConfigurationItem cache = Platform.Configuration.ConfigurationManager.Custom;
            bool runCacheCleanup = cache.GetDictionary("CacheSettings").GetBool("RunCacheCleanup", true);
            if (runCacheCleanup)
            {
                Platform.DataServices.CacheMaintainenceTask.CleanupCacheNow();
            }
        }

        /// <summary>To initialize all caches from manifest.</summary>
        public void InitializeCaches()
        {
            foreach (Manifest.Cache cacheManifest in Platform.Configuration.ConfigurationManager.Manifest.Caches)
            {
                this.GetCacheByIdAsync(cacheManifest.Id);
            }
        }

        /// <summary>Gets the cache object of a specified cacheId.</summary>
        /// <param name="cacheId">The cacheId.</param>
        /// <param name="isSync">true if synchronous.</param>
        /// <returns>A Task that returns an ICache object.</returns>
        public async Task<ICache> GetCacheByIdAsync(string cacheId, bool isSync = false)
        {
            ICache cache = null;
            classLogger.Write(DiagnosticLogLevel.Info, string.Format(CultureInfo.InvariantCulture, "Beginning GetCache by ID: {0}", cacheId ?? "(null)"));

            bool initializeMetadata = false;
            lock (objectLock)
            {
                if (!this.manifestLoaded && string.Compare(cacheId, ConfigurationCacheId, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    this.LoadManifest();
                }

                if (!string.IsNullOrWhiteSpace(cacheId))
                {
                    if (!this.Caches.TryGetValue(cacheId, out cache) && cacheId == ConfigurationCacheId)
                    {
                        // Create a default cache
                        cache = CreateDefaultCache(ConfigurationCacheId, new CachePolicy { DefaultExpiry = 3600, Size = 50, IsCleanupExempt = true });
                        cache.InitializeCacheMetadata();
                    }

                    if (cache != null && !cache.IsInitializeAsyncInvoked)
                    {
                        // Mark initializeMetadata = true so that at the end of this function, we call 
                        // cache.InitializeCacheMetadata.  We defer InitializeCacheMetadata until after
                        // releasing the objectLock, to reduce the amount of time the lock is held.
                        initializeMetadata = true;
                    }
                }
            }

            if (initializeMetadata)
            {
                if (isSync)
                {
                    cache.InitializeCacheMetadata();
                }
                else
                {
                    await cache.InitializeCacheMetadataAsync();
                }
            }
            
            if (cache == null)
            {
                classLogger.Write(DiagnosticLogLevel.Warning, "No cache found with cache Id " + cacheId);
            }

            classLogger.Write(DiagnosticLogLevel.Info, string.Format(CultureInfo.InvariantCulture, "Finished GetCache by ID: {0}", cacheId ?? "(null)"));

            return cache;
        }

        /// <summary>Synchronously get the cache object for a specified cacheId.</summary>
        /// <param name="cacheId">The cacheId.</param>
        /// <returns>ICache object.</returns>
        public ICache GetCacheById(string cacheId)
        {
            var task = CacheManager.Instance.GetCacheByIdAsync(cacheId, true);
            task.Wait();

            var retValue = task.Result;
            return retValue;
        }

        public async Task<LocalDataCache> GetLocalCacheByIdAsync(string cacheId)
        {
            LocalDataCache cache = null;

            if (this.localCacheFolder == null)
            {
                await this.InitializeLocalCacheFolderAsync();
            }

            bool initializeMetadata = false;
            lock (this.objectLock)
            {
                if (!string.IsNullOrWhiteSpace(cacheId))
                {
                    if (!this.localDataCaches.TryGetValue(cacheId, out cache))
                    {
                        cache = new LocalDataCache(cacheId, null);
                        initializeMetadata = !cache.IsInitializeAsyncInvoked;

                        this.localDataCaches.Add(cacheId, cache);
                    }
                }
            }

            if (initializeMetadata)
            {
                await cache.InitializeCacheMetadataAsync();
            }

            return cache;
        }

        public void OnCheckpoint()
        {
            this.SaveCache();
        }

        public void OnSuspend()
        {
            this.SaveCache();
        }

        public void OnResume()
        {
            this.ExecuteMaintenanceTask();
        }

        internal static async Task DestroyRootCacheFolder()
        {
            try
            {
                classLogger.Write(DiagnosticLogLevel.Warning, "Destroying root cache folder");
                StorageFolder storageFolder = await ApplicationData.Current.LocalFolder.GetFolderAsync("Cache");
                if (storageFolder != null)
                {
                    await storageFolder.DeleteAsync();
                }
            }

            catch (System.IO.FileNotFoundException fnfe)
            {
                classLogger.WriteInfoDelegate(() => fnfe.ToString());
            }
        }

        public async Task CreateRootCacheFolderAsync()
        {
            if (this.rootCacheFolder == null)
            {
                this.rootCacheFolder = await CacheFolder.CreateCacheFolderAsync(CacheFolderType.LocalAppData, "Cache");

                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                object deleteAll;
                if (this.rootCacheFolder != null && settings.TryGetValue<object>(CacheManager.DeleteAllCacheKey, out deleteAll) && deleteAll is bool && (bool)deleteAll)
                {
                    // Clear the setting
                    settings[CacheManager.DeleteAllCacheKey] = false;

                    // Destroy all the data
                    classLogger.Write(DiagnosticLogLevel.Warning, "Deleting all caches because of pending config update, version.xml push, etc");
                    IReadOnlyList<StorageFolder> folders = await this.rootCacheFolder.Folder.GetFoldersAsync();
                    List<Task> deleteAllTasks = new List<Task>();

                    // Store this name because it's used to determine if we should keep the configuration on startup as well
                    string configCacheName = "cache" + CacheManager.ConfigurationCacheId;
                    foreach (StorageFolder folder in folders)
                    {
                        if (folder.Name != configCacheName)
                        {
                            deleteAllTasks.Add(folder.DeleteAsync().AsTask());
                        }
                    }

                    if (deleteAllTasks.Count > 0)
                    {
                        Task.WaitAll(deleteAllTasks.ToArray());
                    }
                }
            }
        }

        /// <summary>Creates the BundleCacheFolder.</summary>
        /// <returns>A Task that asynchronously creates the bundle cache folder.</returns>
        public async Task CreateBundleCacheFolder()
        {
            if (this.bundleCacheFolder == null)
            {
                this.bundleCacheFolder = await CacheFolder.CreateCacheFolderAsync(CacheFolderType.LocalAppData, "BundleCache");
            }
        }

        /// <summary>To initialize local cache folder.</summary>
        /// <returns>A Task that asynchronously create the CacheManager local cache folder.</returns>
        public async Task InitializeLocalCacheFolderAsync()
        {
            this.localCacheFolder = await CacheFolder.CreateCacheFolderAsync(CacheFolderType.LocalPackage, "LocalCache");
        }

        /// <summary>To get CacheManager root cache folder.</summary>
        /// <returns>CacheFolder object.</returns>
        public CacheFolder GetRootCacheFolder()
        {
            return this.rootCacheFolder;
        }

        public CacheFolder GetLocalCacheFolder()
        {
            return this.localCacheFolder;
        }

        /// <summary>To get all caches total size in bytes.</summary>
        /// <returns>Integer for total size in bytes.</returns>
        public int GetSizeOfCaches()
        {
            int cachesSizeInBytes = 0;
            // A copy taken under the lock, as the other readers take it: the caches are added on
            // another thread while the app starts.
            List<ICache> allCaches;
            lock (this.objectLock)
            {
                allCaches = this.Caches.Values.ToList<ICache>();
            }

            foreach (ICache cacheTemp in allCaches)
            {
                cachesSizeInBytes += cacheTemp.TotalSizeInBytes;
            }

            return cachesSizeInBytes;
        }

        public async Task ClearCacheDataForVersionsBefore(string version)
        {
            List<ICache> targetCaches = null;
            lock (this.objectLock)
            {
                targetCaches = this.Caches.Values.ToList<ICache>();
            }

            foreach (ICache cache in targetCaches)
            {
                await cache.DeleteEntriesForVersionsBefore(version);
            }
        }

        internal void AddCache(string cacheId, ICache c)
        {
            if (!this.Caches.ContainsKey(cacheId))
            {
                this.Caches[cacheId] = c;
            }
        }

        private ICache CreateDefaultCache(string cacheId, CachePolicy policy)
        {
            ICache defaultCache = new Cache(cacheId, policy);
            this.Caches.Add(cacheId, defaultCache);
            return defaultCache;
        }

        private void LoadManifest()
        {
            foreach (Manifest.Cache cacheManifest in Platform.Configuration.ConfigurationManager.Manifest.Caches)
            {
                this.LoadCacheManifest(cacheManifest);
            }

            this.manifestLoaded = true;
        }

        public void ReloadManifest()
        {
            var newCaches = new Dictionary<string, ICache>();
            foreach (Manifest.Cache cacheManifest in Platform.Configuration.ConfigurationManager.Manifest.Caches)
            {
                if (!string.IsNullOrWhiteSpace(cacheManifest.Id) && cacheManifest.Size > 0)
                {
                    if (cacheManifest.IsBundleCache)
                    {
                        newCaches[cacheManifest.Id] = new BundleCache(cacheManifest.Id, LoadCachePolicy(cacheManifest));
                    }
                    else
                    {
                        newCaches[cacheManifest.Id] = new Cache(cacheManifest.Id, LoadCachePolicy(cacheManifest));
                    }
                }
            }

            this.Caches = newCaches;
        }

        private void SaveCache()
        {
            List<ICache> cachesCopy = null;
            lock (this.objectLock)
            {
                cachesCopy = this.Caches.Values.ToList();
            }

            foreach (ICache cache in cachesCopy)
            {
                cache.Save(false);
            }

            // Save the FilesToDelete to a file asynchronously and wait and block on this call for the async operation to complete
            this.SaveFilesToDeleteAsync().Wait();
        }

        internal Task SaveFilesToDeleteAsync()
        {
            return Task.Run(async () =>
            {
                if (this.FilesToDelete.Count > 0)
                {
                    // Wait for the Semaphore
                    await this._filesToDeleteSemaphore.WaitAsync();

                    try
                    {
                        using (IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            string[] fileNames = userStore.GetFileNames("Cache/*.del");

                            int fileCount = fileNames.Length;
                            string fileName = "Cache/FilesToDelete" + fileCount.ToString() + ".del";

                            using (IsolatedStorageFileStream stream = userStore.OpenFile(fileName, FileMode.CreateNew, FileAccess.Write))
                            using (StreamWriter sw = new StreamWriter(stream))
                            {
                                foreach (var filePath in this.FilesToDelete)
                                {
                                    sw.WriteLine(filePath);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // We should never throw on save. Just exit gracefully.
                        classLogger.WriteErrorDelegate(() => string.Format("Failure while saving FilesToDelete.del {0}", e.Message));
                    }
                    finally
                    {
                        this._filesToDeleteSemaphore.Release();
                    }
                }
            });
        }

        /// <summary> Loads the cache manifest.</summary>
        /// <param name="cacheManifest">The cache manifest.</param>
        private void LoadCacheManifest(Manifest.Cache cacheManifest)
        {
            if (!string.IsNullOrWhiteSpace(cacheManifest.Id) && cacheManifest.Size > 0)
            {
                if (cacheManifest.IsBundleCache)
                {
                    this.Caches[cacheManifest.Id] = new BundleCache(cacheManifest.Id, LoadCachePolicy(cacheManifest));
                }
                else
                {
                    this.Caches[cacheManifest.Id] = new Cache(cacheManifest.Id, LoadCachePolicy(cacheManifest));
                }
            }
        }

        private static CachePolicy LoadCachePolicy(Manifest.Cache cacheManifest)
        {
            CachePolicy cachePolicy = new CachePolicy();
            cachePolicy.Size = (uint)cacheManifest.Size;
            cachePolicy.DefaultExpiry = cacheManifest.DefaultExpiry;
            cachePolicy.SizeInBytes = cacheManifest.SizeInBytes;
            cachePolicy.MaxRetentionTimeDays = cacheManifest.MaxRetentionTimeDays;
            TimeSpan activeStartTime = TimeSpan.Zero;
            if (TimeSpan.TryParse(cacheManifest.ActiveStartTime, out activeStartTime))
            {
                DateTime dtUtc = new DateTime(activeStartTime.Ticks, DateTimeKind.Utc);
                activeStartTime = dtUtc.TimeOfDay;
                classLogger.WriteInfoDelegate(() => 
                    string.Format(CultureInfo.InvariantCulture, "LoadCachePolicy: Parsed time is {2},  ActiveStartTime is {1}, cacheid is {0}", 
                        cacheManifest.Id, activeStartTime, dtUtc.ToString()));
            }

            TimeSpan expiresAt = TimeSpan.Zero;
            if (TimeSpan.TryParse(cacheManifest.ExpireAtTime, out expiresAt))
            {
                DateTime dtUtc = new DateTime(expiresAt.Ticks, DateTimeKind.Utc);
                expiresAt = dtUtc.TimeOfDay;
                classLogger.WriteInfoDelegate(() => 
                    string.Format(CultureInfo.InvariantCulture, "LoadCachePolicy: Parsed time is {2}, ExpiresAtTime is {1}, cacheid is {0}", 
                        cacheManifest.Id, expiresAt, dtUtc.ToString()));
            }

            cachePolicy.CacheUpdateTimeInterval.ActiveStartTime = activeStartTime;
            cachePolicy.CacheUpdateTimeInterval.ActiveDuration = cacheManifest.ActiveDuration;
            cachePolicy.ExpireAtTime = expiresAt;

            return cachePolicy;
        }
    }
}
