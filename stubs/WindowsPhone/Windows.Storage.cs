// Stand-in for WinRT's Windows.Storage (files, folders, streams) and Windows.ApplicationModel.Package
// on the phone, over the real file system. ApplicationData.Current.LocalFolder is the app's isolated
// store (one folder, as on the phone); Package.Current.InstalledLocation is the app's package folder.
// Phone paths name sub-folders with '\', which is read as the separator here.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;

namespace Windows.Storage
{
    /// <summary>
    /// Imitates WinRT storage over the .NET file system, where folders and files are thin wrappers
    /// around a path. Their async methods run the file work through Task.Run and hand it out
    /// through AsyncInfo.Run. Name collisions go through one shared helper that either throws,
    /// keeps the path or picks a free numbered name. Streams wrap a FileStream, which DataReader
    /// and the stream extensions unwrap again.
    /// </summary>
    public enum CreationCollisionOption
    {
        GenerateUniqueName = 0,
        ReplaceExisting = 1,
        FailIfExists = 2,
        OpenIfExists = 3,
    }

    public enum NameCollisionOption
    {
        GenerateUniqueName = 0,
        ReplaceExisting = 1,
        FailIfExists = 2,
    }

    public enum StorageDeleteOption
    {
        Default = 0,
        PermanentDelete = 1,
    }

    public enum FileAccessMode
    {
        Read = 0,
        ReadWrite = 1,
    }

    public interface IStorageItem
    {
        string Name { get; }
        string Path { get; }
    }

    public interface IStorageFile : IStorageItem
    {
    }

    public sealed class ApplicationData
    {
        static readonly Lazy<ApplicationData> current = new Lazy<ApplicationData>(() => new ApplicationData());

        ApplicationData()
        {
            // The isolated store of the real .NET is the app's local folder; its root is not public.
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                string root = (string)typeof(IsolatedStorageFile).GetProperty("RootDirectory", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(store);
                LocalFolder = new StorageFolder(root);
                TemporaryFolder = new StorageFolder(global::System.IO.Path.Combine(root, "..", "TempState"));
            }
        }

        public static ApplicationData Current => current.Value;

        public StorageFolder LocalFolder { get; }

        public StorageFolder TemporaryFolder { get; }
    }

    public sealed class StorageFolder : IStorageItem
    {
        internal StorageFolder(string path)
        {
            Path = global::System.IO.Path.GetFullPath(path).TrimEnd(global::System.IO.Path.DirectorySeparatorChar);
            Directory.CreateDirectory(Path);
        }

        public string Name => global::System.IO.Path.GetFileName(Path);

        public string Path { get; }

        internal string PathOf(string name) => global::System.IO.Path.Combine(Path, name.Replace('\\', global::System.IO.Path.DirectorySeparatorChar));

        public static IAsyncOperation<StorageFolder> GetFolderFromPathAsync(string path) => Run(() =>
        {
            if (!Directory.Exists(path))
                throw new FileNotFoundException("The folder does not exist.", path);
            return new StorageFolder(path);
        });

        public IAsyncOperation<StorageFolder> GetFolderAsync(string name) => GetFolderFromPathAsync(PathOf(name));

        public IAsyncOperation<StorageFolder> CreateFolderAsync(string desiredName, CreationCollisionOption options) => Run(() =>
        {
            string path = Unique(PathOf(desiredName), options, Directory.Exists(PathOf(desiredName)) || File.Exists(PathOf(desiredName)));
            if (options == CreationCollisionOption.ReplaceExisting && Directory.Exists(path))
                Directory.Delete(path, true);
            return new StorageFolder(path);
        });

        public IAsyncOperation<IReadOnlyList<StorageFolder>> GetFoldersAsync() =>
            Run(() => (IReadOnlyList<StorageFolder>)Directory.GetDirectories(Path).OrderBy(path => path, StringComparer.Ordinal).Select(path => new StorageFolder(path)).ToList());

        public IAsyncOperation<StorageFile> GetFileAsync(string name) => StorageFile.GetFileFromPathAsync(PathOf(name));

        public IAsyncOperation<StorageFile> CreateFileAsync(string desiredName, CreationCollisionOption options) => Run(() =>
        {
            string path = Unique(PathOf(desiredName), options, File.Exists(PathOf(desiredName)) || Directory.Exists(PathOf(desiredName)));
            if (options != CreationCollisionOption.OpenIfExists || !File.Exists(path))
                File.WriteAllBytes(path, new byte[0]);
            return new StorageFile(path);
        });

        public IAsyncAction DeleteAsync() => DeleteAsync(StorageDeleteOption.Default);

        /// <summary>
        /// The option is ignored and the folder is always deleted permanently, whereas Default in
        /// WinRT moves the item to the Recycle Bin.
        /// </summary>
        public IAsyncAction DeleteAsync(StorageDeleteOption option) => Run(() =>
        {
            if (!Directory.Exists(Path))
                throw new FileNotFoundException("The folder does not exist.", Path);
            Directory.Delete(Path, true);
        });

        /// <summary>The name to create under the collision option when one exists already.</summary>
        internal static string Unique(string path, CreationCollisionOption option, bool exists)
        {
            if (!exists)
                return path;
            switch (option)
            {
                case CreationCollisionOption.FailIfExists:
                    throw new IOException("Cannot create a file when that file already exists: " + path);
                case CreationCollisionOption.GenerateUniqueName:
                    string stem = global::System.IO.Path.Combine(global::System.IO.Path.GetDirectoryName(path), global::System.IO.Path.GetFileNameWithoutExtension(path));
                    string candidate = path;
                    for (int number = 2; File.Exists(candidate) || Directory.Exists(candidate); number++)
                        candidate = string.Format("{0} ({1}){2}", stem, number, global::System.IO.Path.GetExtension(path));
                    return candidate;
                default:
                    return path;
            }
        }

        internal static IAsyncOperation<T> Run<T>(Func<T> work) => AsyncInfo.Run(token => Task.Run(work, token));

        internal static IAsyncAction Run(Action work) => AsyncInfo.Run(token => Task.Run(work, token));
    }

    public sealed class StorageFile : IStorageFile
    {
        internal StorageFile(string path)
        {
            Path = path;
        }

        public string Name => global::System.IO.Path.GetFileName(Path);

        public string Path { get; }

        public static IAsyncOperation<StorageFile> GetFileFromPathAsync(string path) => StorageFolder.Run(() =>
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("The file does not exist.", path);
            return new StorageFile(path);
        });

        /// <summary>ms-appx:/// names the app's package, ms-appdata:///local/ and ///temp/ its data folders.</summary>
        public static IAsyncOperation<StorageFile> GetFileFromApplicationUriAsync(Uri uri)
        {
            string path = Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'), folderName = path.Split('/')[0].ToLowerInvariant();
            StorageFolder folder;
            if (uri.Scheme == "ms-appx")
                folder = ApplicationModel.Package.Current.InstalledLocation;
            else if (uri.Scheme == "ms-appdata" && folderName == "local")
                folder = ApplicationData.Current.LocalFolder;
            else if (uri.Scheme == "ms-appdata" && folderName == "temp")
                folder = ApplicationData.Current.TemporaryFolder;
            else
                throw new ArgumentException("Not an application URI: " + uri, nameof(uri));
            if (uri.Scheme == "ms-appdata")
                path = path.Substring(path.IndexOf('/') + 1);
            return folder.GetFileAsync(path);
        }

        public IAsyncAction DeleteAsync() => DeleteAsync(StorageDeleteOption.Default);

        /// <summary>
        /// Here too the option is ignored and the file is always deleted permanently, unlike
        /// WinRT's Default.
        /// </summary>
        public IAsyncAction DeleteAsync(StorageDeleteOption option) => StorageFolder.Run(() =>
        {
            if (!File.Exists(Path))
                throw new FileNotFoundException("The file does not exist.", Path);
            File.Delete(Path);
        });

        public IAsyncAction MoveAsync(StorageFolder destinationFolder) => StorageFolder.Run(() =>
        {
            string target = Target(destinationFolder, Name, NameCollisionOption.FailIfExists);
            // The StorageFile keeps its old Path after the move, unlike WinRT, where the object is
            // updated to refer to the new location.
            File.Move(Path, target, true);
        });

        public IAsyncOperation<StorageFile> CopyAsync(StorageFolder destinationFolder, string desiredNewName, NameCollisionOption option) => StorageFolder.Run(() =>
        {
            string target = Target(destinationFolder, desiredNewName, option);
            File.Copy(Path, target, true);
            return new StorageFile(target);
        });

        static string Target(StorageFolder folder, string name, NameCollisionOption option)
        {
            string path = folder.PathOf(name);
            return StorageFolder.Unique(path, (CreationCollisionOption)option, File.Exists(path));
        }

        public IAsyncOperation<IRandomAccessStream> OpenAsync(FileAccessMode accessMode) => StorageFolder.Run(() =>
            (IRandomAccessStream)new RandomAccessStream(accessMode == FileAccessMode.Read
                ? OpenForRead(Path)
                : new FileStream(Path, FileMode.Open, FileAccess.ReadWrite, FileShare.Read | FileShare.Delete)));

        public IAsyncOperation<IRandomAccessStreamWithContentType> OpenReadAsync() => StorageFolder.Run(() =>
            (IRandomAccessStreamWithContentType)new RandomAccessStream(OpenForRead(Path)));

        public IAsyncOperation<BasicProperties> GetBasicPropertiesAsync() => StorageFolder.Run(() =>
        {
            FileInfo info = new FileInfo(Path);
            if (!info.Exists)
                throw new FileNotFoundException("The file does not exist.", Path);
            return new BasicProperties { Size = (ulong)info.Length, DateModified = info.LastWriteTimeUtc };
        });

        /// <summary>The file opened for reading, leaving others free to write or delete it.</summary>
        internal static FileStream OpenForRead(string path) => new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
    }
}

namespace Windows.Storage.FileProperties
{
    public sealed class BasicProperties
    {
        public ulong Size { get; internal set; }
        public DateTimeOffset DateModified { get; internal set; }
    }
}

namespace Windows.Storage.Streams
{
    public interface IInputStream : IDisposable
    {
    }

    public interface IOutputStream : IDisposable
    {
    }

    public interface IRandomAccessStream : IInputStream, IOutputStream
    {
    }

    public interface IRandomAccessStreamWithContentType : IRandomAccessStream
    {
    }

    /// <summary>A WinRT stream over a .NET stream.</summary>
    internal sealed class RandomAccessStream : IRandomAccessStreamWithContentType
    {
        internal RandomAccessStream(Stream stream)
        {
            Stream = stream;
        }

        internal Stream Stream { get; }

        public void Dispose() => Stream.Dispose();
    }

    public sealed class DataReader : IDisposable
    {
        readonly Stream stream;
        readonly MemoryStream loaded = new MemoryStream();

        public DataReader(IInputStream inputStream)
        {
            stream = inputStream.AsStreamForRead(0);
        }

        public uint UnconsumedBufferLength => (uint)(loaded.Length - loaded.Position);

        /// <summary>Reads up to count more bytes from the stream into the reader's buffer.</summary>
        public IAsyncOperation<uint> LoadAsync(uint count) => AsyncInfo.Run(async token =>
        {
            byte[] buffer = new byte[count];
            int total = 0, read;
            while (total < count && (read = await stream.ReadAsync(buffer, total, (int)count - total, token)) > 0)
                total += read;
            long position = loaded.Position;
            loaded.Seek(0, SeekOrigin.End);
            loaded.Write(buffer, 0, total);
            loaded.Position = position;
            return (uint)total;
        });

        public void ReadBytes(byte[] value)
        {
            if (UnconsumedBufferLength < value.Length)
                throw new InvalidOperationException("The operation attempted to access data outside the valid range.");
            loaded.Read(value, 0, value.Length);
        }

        public void Dispose() => stream.Dispose();
    }
}

namespace Windows.ApplicationModel
{
    public sealed class Package
    {
        public static Package Current { get; } = new Package();

        public StorageFolder InstalledLocation => new StorageFolder(Microsoft.Phone.PhoneStore.PackageFolder);
    }
}

namespace System.IO
{
    public static class WindowsRuntimeStorageExtensions
    {
        public static Task<Stream> OpenStreamForReadAsync(this IStorageFile windowsRuntimeFile) =>
            Task.Run(() => (Stream)StorageFile.OpenForRead(windowsRuntimeFile.Path));

        public static Task<Stream> OpenStreamForWriteAsync(this IStorageFile windowsRuntimeFile) =>
            Task.Run(() => (Stream)new FileStream(windowsRuntimeFile.Path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read | FileShare.Delete));
    }

    public static class WindowsRuntimeStreamExtensions
    {
        /// <summary>
        /// The buffer size is ignored and the wrapped .NET stream itself is returned; only streams
        /// made in this stub can be converted, since the cast throws for any other IInputStream
        /// that the library would accept.
        /// </summary>
        public static Stream AsStreamForRead(this IInputStream windowsRuntimeStream, int bufferSize) => ((RandomAccessStream)windowsRuntimeStream).Stream;

        public static Stream AsStreamForWrite(this IOutputStream windowsRuntimeStream) => ((RandomAccessStream)windowsRuntimeStream).Stream;
    }
}
