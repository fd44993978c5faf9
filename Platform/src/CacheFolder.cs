using System;
using System.IO;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.Storage;
using Platform.Diagnostics;

namespace Platform
{
    /// <summary>
    /// A cache folder is an encapsulation over IsolatedStorageFile, relative Uri of a folder in the store
    /// and absolute uri of a folder.
    /// </summary>
    [System.Diagnostics.DebuggerDisplayAttribute("{FolderUri}")]
    internal class CacheFolder
    {
        /// <summary>
        /// The logger instance.
        /// </summary>
        private static LogCategory classLogger = new LogCategory(typeof(CacheFolder));

        /// <summary>
        /// Prevents a default instance of the CacheFolder class from being created.
        /// </summary>
        private CacheFolder()
        {
        }

        /// <summary>
        /// Gets the absolute folder uri.
        /// </summary>
        public string FolderUri { get; private set; }

        /// <summary>
        /// Gets the relative folder uri.
        /// </summary>
        public string RelativeUri { get; private set; }

        /// <summary>
        /// Gets the ICacheFolder.
        /// </summary>
        public ICacheFolder Folder { get; private set; }

        /// <summary>
        /// Creates the cache folder
        /// </summary>
        /// <param name="folderType">The type of folder.</param>
        /// <param name="subFolder">Cache sub folder</param>
        /// <returns>Cache folder object.</returns>
        public static async Task<CacheFolder> CreateCacheFolderAsync(CacheFolderType folderType, string subFolder)
        {
            // The prefix determines which URI scheme FolderUri uses: ms-appdata for local storage
            // and ms-appx for the installed package.
            string uriPrefix = string.Empty;
            StorageFolder sf = null;

            if (folderType == CacheFolderType.LocalAppData)
            {
                uriPrefix = "ms-appdata:///Local/";
                try
                {
                    // If creation fails, the exception is logged and the code falls through to a
                    // plain open attempt below.
                    sf = await ApplicationData.Current.LocalFolder.CreateFolderAsync(subFolder, CreationCollisionOption.OpenIfExists);
                }
                catch (Exception ex)
                {
                    classLogger.WriteInfoDelegate(() => ex.ToString());                    
                }

                if (sf == null)
                {                    
                    try
                    {
                        // Only FileNotFoundException is caught here, so any other error from
                        // GetFolderAsync reaches the caller.
                        sf = await ApplicationData.Current.LocalFolder.GetFolderAsync(subFolder);
                    }
                    catch (FileNotFoundException ex)
                    {
                        classLogger.WriteInfoDelegate(() => ex.ToString());
                    }        
                }                    
            }
            else
            {
                uriPrefix = "ms-appx:///";
                string path = Path.Combine(Package.Current.InstalledLocation.Path, subFolder );

                // The directory is checked first so that a missing package folder usually gives
                // null without an exception.
                if (Directory.Exists(path))
                {
                    try
                    {
                        sf = await Package.Current.InstalledLocation.GetFolderAsync(subFolder);
                    }
                    catch (FileNotFoundException ex)
                    {
                        classLogger.WriteInfoDelegate(() => ex.ToString());
                    }
                }
            }

            // Null is returned when the folder could neither be created nor opened, so callers
            // must check for it.
            return sf == null ? null : new CacheFolder()
            {
                FolderUri = uriPrefix + subFolder,
                RelativeUri = subFolder,
                Folder = await CacheFolderFactory.GetCacheFolder(sf, false),
            };
        }

        /// <summary>
        /// Creates the cache folder
        /// </summary>
        /// <param name="folder">The folder to create from</param>
        /// <param name="createFolder">if true, creates the folder if it doesn't exist</param>
        /// <param name="subFolder">Cache sub folder</param>
        /// <param name="checkForZipFile">Check for zip file with same name.</param>
        /// <returns>The cache folder, if it can be opened.</returns>
        public static async Task<CacheFolder> CreateCacheFolderAsync(CacheFolder folder, bool createFolder, string subFolder, bool checkForZipFile = false)
        {
            StorageFolder sf = null;

            if (createFolder)
            {
                // Exceptions from creating the folder are not caught in this branch.
                sf = await folder.Folder.CreateFolderAsync(subFolder, CreationCollisionOption.OpenIfExists);
            }
            else
            {
                try
                {
                    sf = await folder.Folder.GetFolderAsync(subFolder);
                }
                catch (FileNotFoundException ex)
                {
                    classLogger.WriteInfoDelegate(() => ex.ToString());
                }
            }

            // FolderUri always uses "/", while RelativeUri uses Path.Combine and so gets the
            // platform separator. The two can differ in separators.
            return sf == null ? null : new CacheFolder()
            {
                FolderUri = folder.FolderUri + "/" + subFolder,
                RelativeUri = Path.Combine(folder.RelativeUri, subFolder),
                Folder = await CacheFolderFactory.GetCacheFolder(sf, checkForZipFile),
            };
        }

        /// <summary>
        /// Creates the cache folder
        /// </summary>
        /// <param name="folder">The folder to create from</param>
        /// <param name="createFolder">if true, creates the folder if it doesn't exist</param>
        /// <param name="subFolder">Cache sub folder</param>
        /// <param name="checkForZipFile">Check for zip file with same name.</param>
        /// <returns>Cache folder object.</returns>
        public static CacheFolder CreateCacheFolder(CacheFolder folder, bool createFolder, string subFolder, bool checkForZipFile = false)
        {
            StorageFolder sf = null;

            if (createFolder)
            {
                sf = folder.Folder.CreateFolder(subFolder, CreationCollisionOption.OpenIfExists);
            }
            else
            {
                try
                {
                    sf = folder.Folder.GetFolder(subFolder);
                }
                catch (FileNotFoundException ex)
                {
                    classLogger.WriteInfoDelegate(() => ex.ToString());
                }
            }
 
            return sf == null ? null : new CacheFolder()
            {
                FolderUri = folder.FolderUri + "/" + subFolder,
                RelativeUri = Path.Combine(folder.RelativeUri, subFolder),
                Folder = CacheFolderFactory.GetCacheFolder(sf, checkForZipFile).Result,
            };
        }
    }
}
