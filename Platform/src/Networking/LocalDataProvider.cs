using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Platform.Diagnostics;
using Windows.ApplicationModel;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using Platform.DataServices;

namespace Platform.Networking
{
    /// <summary>
    ///     Provides access to locally stored data files.    
    /// </summary>
    internal class LocalDataProvider : IDataProvider
    {
        private static readonly LogCategory classLogger = new LogCategory(typeof(LocalDataProvider));

        /// <summary>
        ///  The byte buffer for the file content
        /// </summary>
        byte[] dataBuffer;

        /// <summary>  
        ///   File path for the data file
        /// </summary> 
        private string filePath;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataFilePath">The path of the local data file</param>
        public LocalDataProvider(string dataFilePath)
        {
            this.filePath = dataFilePath;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="folder">The folder in which the StorageFile is searched</param>
        /// <param name="fileName">The relative filename of the local data</param>
        internal LocalDataProvider(StorageFolder folder, string fileName)
        {
            // Blocks the calling thread until the file lookup finishes, so filePath is set when
            // construction returns. If the file is missing, filePath stays null, and the logged
            // message shows no path.
            Task.Run(async () =>
                         {
                             try
                             {
                                 var file = await folder.GetFileAsync(fileName);
                                 filePath = file.Path;
                             }
                             catch (FileNotFoundException)
                             {
                                 classLogger.WriteExceptionDelegate(
                                     () =>
                                     string.Format(CultureInfo.InvariantCulture, "Local data provider file not found : {0}",
                                                   filePath));
                             }
                         }).Wait();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="file">StorageFile</param>
        internal LocalDataProvider(StorageFile file)
        {
            this.filePath = file.Path;
        }

        #region IDataProvider Members

        /// <summary>
        ///  Gets the provider response asynchronously.
        /// </summary>
        /// <param name="dataProviderRequest">Data Provider request</param>
        /// <param name="progress">object that will hold the provider progress.</param>
        /// <param name="previousETag">The etag of the previously downloaded file</param>
        /// <param name="lastModifiedDateTimeOffset">The last modified date time of the previously downloaded file</param>
        /// <param name="waitBeforeRetry">The time to wait before retrying the request</param>
        /// <param name="cancel">CancellationToken object to cancel download</param>
        /// <returns>
        /// Data Provider Response
        /// </returns>
        public Task<DataProviderResponse> GetProviderResponseAsync(DataProviderRequest dataProviderRequest,
                                                                   IProgress<QueryServiceProgress> progress,
                                                                   string previousETag,
                                                                   DateTimeOffset? lastModifiedDateTimeOffset,
                                                                   int waitBeforeRetry,
                                                                   CancellationToken cancel = default(CancellationToken))
        {
            // Progress, ETag, last-modified and retry arguments have no meaning for a local file
            // and are dropped. Every overload ends in the same cached read.
            return GetProviderResponseAsync(dataProviderRequest, cancel);
        }

        /// <summary>
        /// Gets the provider response asynchronously.
        /// </summary>
        /// <param name="dataProviderRequest">Data Provider request</param>
        /// <param name="progress">object that will hold the provider progress.</param>
        /// <param name="previousETag">The etag of the previously downloaded file</param>
        /// <param name="lastModifiedDateTimeOffset">The last modified date time of the previously downloaded file</param>
        /// <param name="cancel">CancellationToken object to cancel download</param>
        /// <returns>
        /// Data Provider Response
        /// </returns>
        public Task<DataProviderResponse> GetProviderResponseAsync(DataProviderRequest dataProviderRequest,
                                                                   IProgress<QueryServiceProgress> progress,
                                                                   string previousETag,
                                                                   DateTimeOffset? lastModifiedDateTimeOffset,
                                                                   CancellationToken cancel = default(CancellationToken))
        {
            return GetProviderResponseAsync(dataProviderRequest, cancel);
        }

        /// <summary>
        /// Gets the provider response asynchronously.
        /// </summary>
        /// <param name="dataProviderRequest">Data Provider request</param>
        /// <param name="previousETag">etag value of the previously downloaded file</param>
        /// <param name="lastModifiedDateTimeOffset">last modified datetime of the previously downloaded file</param>
        /// <param name="cancel">CancellationToken object to cancel download</param>
        /// <returns>
        /// Data Provider Response
        /// </returns>
        public Task<DataProviderResponse> GetProviderResponseAsync(DataProviderRequest dataProviderRequest,
                                                                   string previousETag,
                                                                   DateTimeOffset? lastModifiedDateTimeOffset,
                                                                   CancellationToken cancel = default(CancellationToken))
        {
            return GetProviderResponseAsync(dataProviderRequest, cancel);
        }

        /// <summary>
        /// Gets the provider response asynchronously
        /// </summary>
        /// <param name="dataProviderRequest">Data Provider request</param>
        /// <param name="cancel">CancellationToken object to cancel download</param>
        /// <returns>
        /// Data Provider Response
        /// </returns>
        public async Task<DataProviderResponse> GetProviderResponseAsync(DataProviderRequest dataProviderRequest, CancellationToken cancel = default(CancellationToken))
        {
            var dataProviderResponse = new DataProviderResponse();
            // The file is read only on the first call. Later calls, and calls after Deserialize
            // filled the buffer, return the cached bytes without touching storage.
            if (this.dataBuffer == null && this.filePath != null)
            {
                // Read local file
                try
                {
                    StorageFile file;
                    // A path starting with "ms-appdata:" is loaded as an application URI. A rooted
                    // path is opened directly. Any other path is looked up relative to the
                    // installed package folder.
                    if (this.filePath.StartsWith("ms-appdata:"))
                    {
                        // We are trying to retrieve a file from ms-appdata
                        file = await StorageFile.GetFileFromApplicationUriAsync(new Uri(this.filePath));
                    }
                    else if (Path.IsPathRooted(this.filePath))
                    {
                        // We are trying to retrieve a file from an absolute path
                        file = await StorageFile.GetFileFromPathAsync(this.filePath);
                    }
                    else
                    {
                        // We are trying to retrieve a file from the application package
                        file = await Package.Current.InstalledLocation.GetFileAsync(filePath);
                    }
                    // If the file is not found, dataBuffer stays null and the response carries a
                    // null ByteArray rather than throwing. The cancel token is never observed
                    // while reading.
                    dataBuffer = await LoadFromFile(file);
                }
                catch (FileNotFoundException)
                {
                    classLogger.WriteExceptionDelegate(() =>
                                                       string.Format(CultureInfo.InvariantCulture, "Local data provider file not found : {0}",
                                                                     filePath));
                }
            }
            dataProviderResponse.ByteArray = this.dataBuffer;
            return dataProviderResponse;
        }

        /// <summary>
        /// Verify if the device has a network connection.
        /// </summary>
        /// <returns>
        /// Returns true always for local providers
        /// </returns>
        public bool IsConnected()
        {
            return true;
        }

        /// <summary>
        /// Verify if the device connectivity is considered to be good.
        /// </summary>
        /// <returns>
        ///  Returns true always for local providers
        /// </returns>
        public bool HasGoodConnectivity()
        {
            return true;
        }

        /// <summary>
        /// Returns the file path for the local data provider.
        /// </summary>
        /// <returns>
        /// File path for the local data provider
        /// </returns>
        public string GetFilePath()
        {
            // Always prefixes the package install path, even when filePath is an ms-appdata URI or
            // already absolute. Example: install path C:\App plus "data\a.xml" gives
            // "C:\App\data\a.xml".
            return string.Format(CultureInfo.InvariantCulture, @"{0}\{1}", Package.Current.InstalledLocation.Path, filePath);
        }

        #endregion

        #region IXmlSerializable

        /// <summary>
        /// Engine calls this to persist the object state.
        /// This gets called by the data provider XmlSerializable implementation.
        /// </summary>
        /// <returns>The serialized object state.</returns>
        public XElement Serialize()
        {
            // The buffer is decoded as UTF-8 and stored as CDATA. This needs dataBuffer to be
            // loaded first; if it is null, GetString throws.
            return new XElement(
                "DataProvider",
                new XAttribute("Type", "Local"),
                new XCData(Encoding.UTF8.GetString(this.dataBuffer, 0, this.dataBuffer.Length)));
        }

        /// <summary>
        /// Walk the current XML node to restore a objects state from previously stored state.
        /// This gets called by the data provider XmlSerializable implementation.
        /// </summary>
        /// <param name="element">The xml element for the data provider being deserialized.</param>
        public void Deserialize(XElement element)
        {
            if (element != null)
            {
                // Walk through the xml to a particular element.
                if (element.Name == "LocalDataProvider" || element.Name == "DataProvider")
                {
                    // Re-encodes the element text as UTF-8. That matches Serialize's decoding only
                    // when the original file bytes were valid UTF-8.
                    dataBuffer = Encoding.UTF8.GetBytes(element.Value);
                }
            }
        }

        /// <summary>
        /// Helper Method to copy a stream to byte array.
        /// </summary>
        /// <param name="stream">Input Stream</param>
        /// <param name="length">Length of the Stream </param>
        /// <returns>Copy the stream to a byte array and then return that array.</returns>
        private async Task<byte[]> LoadStream(IInputStream stream, uint length)
        {
            var reader = new DataReader(stream);

            // Loads exactly length bytes. A stream shorter than the reported size makes ReadBytes
            // fail, because it fills the whole array.
            await reader.LoadAsync(length);

            // Writes into the shared field as well as returning it, so the cache is set even when
            // the caller discards the result.
            this.dataBuffer = new byte[length];
            reader.ReadBytes(this.dataBuffer);
            return this.dataBuffer;
        }

        /// <summary>
        /// Helper method to update the DataBuffer with the file content.
        /// </summary>
        /// <param name="file">File on disc.</param>
        /// <returns>Load the file and returns the buffer asynchronously</returns>
        private async Task<byte[]> LoadFromFile(StorageFile file)
        {
            // A null file returns whatever buffer is already cached, possibly null.
            if (file != null)
            {
                // Get the file as a stream.
                using (var fileStream = await file.OpenReadAsync())
                {
                    // Read the entire file into our buffer.
                    var basicProperties = await file.GetBasicPropertiesAsync();
                    // The file size is narrowed to uint. A file of 4 GB or more would wrap to a
                    // smaller length.
                    var fileSize = (uint)basicProperties.Size;
                    this.dataBuffer = await LoadStream(fileStream, fileSize);
                }
            }
            return this.dataBuffer;
        }
        #endregion
    }
}
