namespace Platform
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using Windows.Storage;
    using Windows.Storage.FileProperties;

    /// <summary>
    /// Interface to encapsulate services expected from the cache folder.
    /// </summary>
    internal interface ICacheFolder
    {
        /// <summary>
        /// Gets the name of the folder.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the path of the folder.
        /// </summary>
        string Path { get; }

        /// <summary>
        /// Gets the file stream given a file name.
        /// </summary>
        Stream GetFileStream(string fileName);

        /// <summary>
        /// Reads a file into a byte array.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <returns>A task containing the bytes of the file, null if file is not found.</returns>
        Task<byte[]> ReadFileAsync(string fileName);

        /// <summary>
        /// Returns if the file specified by the given file name exists.
        /// </summary>
        /// <param name="fileName">The name of the file to test for existance.</param>
        /// <returns>True if the file exists, else false.</returns>
        Task<bool> FileExistsAsync(string fileName);

        /// <summary>
        /// Gets the child subfolders in the parent folder.
        /// </summary>
        /// <returns>The child subfolders.</returns>
        Task<IReadOnlyList<StorageFolder>> GetFoldersAsync();

        /// <summary>
        /// Deletes the folder and its contents.
        /// </summary>
        Task DeleteAsync();

        /// <summary>
        /// Deletes the folder and its contents.
        /// </summary>
        void Delete();

        /// <summary>
        /// Move the specified file to this folder.
        /// </summary>
        /// <param name="file">The file to move.</param>
        Task MoveFileAsync(StorageFile file);

        /// <summary>
        /// Create a new file given its name.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="option">The creation collision settings to use.</param>
        Task<StorageFile> CreateFileAsync(string fileName, CreationCollisionOption option);

        /// <summary>
        /// Delete the file given its name and size.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="size">The file size.</param>
        /// <param name="isImage">Whether or not the file is an image file</param>
        /// <param name="cancel">The CancellationToken to respect.</param>
        Task<bool> DeleteFileAsync(string fileName, int size=0, bool isImage = false, CancellationToken cancel = default(CancellationToken));

        /// <summary>
        /// Write the cache entry of the given name
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="byteArray">byte array in memory to be written to the file</param> 
        /// <param name="cancel">The CancellationToken to respect.</param>
        Task<StorageFile> WriteFileAsync(string fileName, byte[] byteArray, CancellationToken cancel = default(CancellationToken));

        /// <summary>
        /// Create a new folder given its name.
        /// </summary>
        /// <param name="folderName">Name of the folder.</param>
        /// <param name="option">The creation collision settings to use.</param>
        Task<StorageFolder> CreateFolderAsync(string folderName, CreationCollisionOption option);

        /// <summary>
        /// Create a new folder given its name.
        /// </summary>
        /// <param name="folderName">Name of the folder.</param>
        /// <param name="option">The creation collision settings to use.</param>
        StorageFolder CreateFolder(string folderName, CreationCollisionOption option);

        /// <summary>
        /// Returns the folder given its name.
        /// </summary>
        /// <param name="folderName">Name of the folder.</param>
        /// <returns>the folder given its name.</returns>
        Task<StorageFolder> GetFolderAsync(string folderName);

        /// <summary>
        /// Returns the folder given its name.
        /// </summary>
        /// <param name="folderName">Name of the folder.</param>
        /// <returns>the folder given its name.</returns>
        StorageFolder GetFolder(string folderName);

        /// <summary>
        /// Find all files with the specified extension in a folder.
        /// </summary>
        /// <param name="extension">The extensions to look for.</param>
        /// <returns>An enumerable containing all the files with the extension in the given folder.</returns>
        Task<IReadOnlyList<StorageFile>> FindFilesWithExtension(string[] extension);

        /// <summary>
        /// Returns the file size and the last accessed time.
        /// </summary>
        /// <param name="fileName">The name of the file.</param>
        /// <returns>A tuple of File Size and Last Accessed time of a given file.</returns>
        Task<Tuple<int, DateTimeOffset>> GetFileSizeAndLastAccessedTime(string fileName);
    }
}
