/*
 * Wraps a Windows Runtime StorageFolder as an ICacheFolder so that cache code can read, write,
 * list, move and delete files through one object. Most members forward to the folder's async
 * storage calls. Some members first test for the file with System.IO File.Exists on the folder's
 * path. The synchronous members block the caller on .Result or .Wait. A failed file delete puts
 * the file's path, relative to the app's local folder, into CacheManager.Instance.FilesToDelete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;

namespace Platform
{
    internal static  class CacheFolderFactory
    {
        /// <summary>
        /// ret starts as null, so the null check always passes and every call returns a new
        /// RegularFolder around folder.
        /// </summary>
        public static async Task<ICacheFolder> GetCacheFolder(
            StorageFolder folder,
            bool checkForZipFile)
        {
            ICacheFolder ret = null;

            if (ret == null)
            {
                ret = new RegularFolder(folder);
            }
            return ret;
        }

        /// <summary>
        /// Every member works on the one StorageFolder given to the constructor, which is also kept
        /// in the public Folder field.
        /// </summary>
        private class RegularFolder : ICacheFolder
        {
            /// <summary>
            /// A single logger is shared by all instances; it logs missing files at info level and
            /// failed deletes at error level.
            /// </summary>
            private static readonly Platform.Diagnostics.LogCategory classLogger =
                new Platform.Diagnostics.LogCategory(typeof(RegularFolder));

            public StorageFolder Folder;
            public RegularFolder(StorageFolder folder)
            {
                Folder = folder;
            }

            /// <summary>
            /// Blocks the calling thread until the lookup and the open finish; a failure arrives
            /// wrapped in an AggregateException from Task.Result.
            /// </summary>
            public Stream GetFileStream(
                string fileName
                                       )
            {
                StorageFile file = Folder.GetFileAsync(fileName).AsTask().Result;
                return file.OpenStreamForReadAsync().Result;
            }

            /// <summary>
            /// Returns null instead of throwing when File.Exists reports no file at the combined
            /// path; otherwise it returns the whole file content.
            /// </summary>
            public async Task<byte[]> ReadFileAsync(
                string fileName)
            {
                byte[] ret = null;
                if (File.Exists(System.IO.Path.Combine(Folder.Path, fileName)))
                {
                    var file = await Folder.GetFileAsync(fileName);
                    using (var inputStream = await file.OpenStreamForReadAsync())
                    {
                        if (inputStream != null)
                        {
                            using (BinaryReader binaryReader = new BinaryReader(inputStream))
                            {
                                // The read length comes from the file's basic properties: a
                                // 1,024-byte file gives ReadBytes(1024) and a 1,024-byte array, or
                                // fewer bytes if the stream ends first.
                                var fileProperties = await file.GetBasicPropertiesAsync();
                                ret = binaryReader.ReadBytes(
                                    (int)fileProperties.Size
                                    );
                            }
                        }
                    }
                }
                return ret;
            }

            /// <summary>
            /// Only FileNotFoundException is caught, logged and turned into false; any other error
            /// from GetFileAsync reaches the caller.
            /// </summary>
            public async Task<bool> FileExistsAsync(string fileName)
            {
                bool ret = false;
                try
                {
                    var file = await Folder.GetFileAsync(fileName);
                    if (file != null)
                        ret = true;

                }
                catch (FileNotFoundException e)
                {
                    classLogger.WriteInfoDelegate(() => { return e.ToString(); });
                }
                return ret;
            }

            public async Task<IReadOnlyList<StorageFolder>> GetFoldersAsync()
            {
                return await this.Folder.GetFoldersAsync();
            }

            public async Task DeleteAsync()
            {
                await this.Folder.DeleteAsync();
            }

            public async Task MoveFileAsync(
                StorageFile file
                                           )
            {
                await file.MoveAsync(this.Folder);
            }

            public async Task<StorageFile> CreateFileAsync(
                string fileName,
                CreationCollisionOption option
                                                          )
            {
                return await this.Folder.CreateFileAsync(fileName, option);
            }

            /// <summary>
            /// Returns true when the file no longer exists afterwards: it was already absent, it
            /// was deleted, or it vanished before lookup. Returns false only when some other
            /// exception is caught, and that includes cancellation through cancel.
            /// </summary>
            public async Task<bool> DeleteFileAsync(
                string fileName,
                int size = 0,
                bool isImage = false,
                CancellationToken cancel = new CancellationToken()
                                                   )
            {
                StorageFile file = null;
                bool ret = false;
                try
                {

                    // Checking with File.Exists first turns an absent file into success without
                    // the cost of a storage lookup that would throw.
                    if (!File.Exists(
                        System.IO.Path.Combine(
                            this.Folder.Path,
                            fileName
                            )
                        )
                        )
                    {
                        ret = true;
                    }
                    else
                    {
                        file = await this.Folder.GetFileAsync(fileName).AsTask(
                            cancel
                            );
                            
                        // PermanentDelete removes the file outright instead of moving it to the
                        // Recycle Bin.
                        await file.DeleteAsync(
                            StorageDeleteOption.PermanentDelete
                            ).AsTask(
                            cancel
                            );
                        ret = true;
                    }
                }
                catch (FileNotFoundException e)
                {
                    classLogger.WriteInfoDelegate(() => { return e.ToString(); });
                    ret = true;
                }
                catch (Exception e)
                {
                    classLogger.WriteErrorDelegate(
                        () => { return String.Format("Failed to delete file {0} from folder {1} with exception {2}", fileName, Folder.Name, e.Message); }
                        );
                    // file is set only when GetFileAsync succeeded, so only files that were
                    // actually found are queued for a later delete.
                    if (file != null)
                    {
                        // Removing the local folder path plus its separator leaves a relative
                        // path, e.g. "<local>\cache\a.bin" becomes "cache\a.bin".
                        string relativePath = file.Path.Replace(
                            ApplicationData.Current.LocalFolder.Path + System.IO.Path.DirectorySeparatorChar,
                            String.Empty
                            );
                        // Backslashes become forward slashes, so the queued entry in the example
                        // reads "cache/a.bin".
                        relativePath = relativePath.Replace("\\", "/");
                        CacheManager.Instance.FilesToDelete.AddThreadSafe(relativePath);
                    }
                }
                return ret;
            }

            /// <summary>
            /// ReplaceExisting overwrites any file of the same name; the created StorageFile is
            /// returned after the bytes are written.
            /// </summary>
            public async Task<StorageFile> WriteFileAsync(
                string fileName,
                byte[] byteArray,
                CancellationToken cancel = new CancellationToken()
                                                         )
            {
                var file =
                    await this.Folder.CreateFileAsync(
                        fileName,
                        CreationCollisionOption.ReplaceExisting
                        ).AsTask(
                        cancel
                                 );
                if (file != null)
                {
                    using (var stream =
                        await file.OpenAsync(
                            FileAccessMode.ReadWrite
                            ).AsTask(
                                cancel
                                     )
                        )
                    {
                        if (stream != null)
                        {

                            // Disposing the BinaryWriter flushes the bytes and closes the wrapped
                            // stream before the outer stream's using block ends.
                            using (BinaryWriter binaryWriter =
                                new BinaryWriter(
                                    stream.AsStreamForWrite()
                                    )
                                  )
                            {
                                binaryWriter.Write(byteArray);
                            }
                        }
                    }
                }
                return file;
            }

            public string Name
            {
                get
                {
                    return this.Folder.Name;
                }
            }

            public string Path
            {
                get
                {
                    return this.Folder.Path;
                }
            }

            public async Task<StorageFolder> CreateFolderAsync(string folderName, CreationCollisionOption option)
            {
                return await this.Folder.CreateFolderAsync(folderName, option);
            }

            public async Task<StorageFolder> GetFolderAsync(string folderName)
            {
                return await this.Folder.GetFolderAsync(folderName);
            }
            /// <summary>
            /// CreateFolder, GetFolder and Delete are blocking forms of the async members above and
            /// wait on the calling thread.
            /// </summary>
            public StorageFolder CreateFolder(string folderName, CreationCollisionOption option)
            {
                return this.Folder.CreateFolderAsync(folderName, option).AsTask().Result;
            }

            public StorageFolder GetFolder(string folderName)
            {
                return this.Folder.GetFolderAsync(folderName).AsTask().Result;
            }

            public void Delete()
            {
                this.Folder.DeleteAsync().AsTask().Wait();
            }

            /// <summary>
            /// Only extension[0] is used, as a Directory.GetFiles search pattern such as "*.bin";
            /// it searches the top folder only, and an empty array throws IndexOutOfRangeException.
            /// </summary>
            public async Task<IReadOnlyList<StorageFile>> FindFilesWithExtension(string[] extension)
            {
                var fileNames = System.IO.Directory.GetFiles(this.Folder.Path,extension[0]).Select(System.IO.Path.GetFileName);
                var filesList = new List<StorageFile>();
                foreach (var fileName in fileNames)
                {
                    // Each name that System.IO found is looked up again through the storage API so
                    // that the method can return StorageFile objects.
                    var file = await this.Folder.GetFileAsync(fileName);
                    if (file != null)
                    {
                        filesList.Add(file);
                    }
                }
                return (filesList);
            }

            /// <summary>
            /// The tuple holds the size cast to int and the file's DateModified value, not its last
            /// access time.
            /// </summary>
            public async Task<Tuple<int, DateTimeOffset>> GetFileSizeAndLastAccessedTime(string fileName)
            {
                var file = await this.Folder.GetFileAsync(fileName);
                var fileProperties = await file.GetBasicPropertiesAsync();
                return
                    new Tuple<int, DateTimeOffset>((int)fileProperties.Size, fileProperties.DateModified);

            }

            
        }
    }
}
