namespace Platform
{
    using System;
    using System.Globalization;
    using System.IO;
    using Platform.Diagnostics;

    /// <summary>
    /// Every cached object item is identified by a CacheEntry. It holds the key for the
    /// cache object, the Url of the object in disk store, the file name of the object,
    /// the original Url of the object and the server response headers for the object.
    /// </summary>
    [System.Diagnostics.DebuggerDisplayAttribute("Key = {KeyString}, Uri = {DiskUri}")]
    internal class CacheEntry : IComparable<CacheEntry>
    {
        /// <summary>
        /// The logger instance.
        /// </summary>
        private static LogCategory classLogger = new LogCategory(typeof(CacheEntry));

        /// <summary>
        /// Initializes a new instance of the CacheEntry class
        /// </summary>
        /// <param name="folder">The cache folder.</param>
        public CacheEntry(CacheFolder folder)
        {
            // The folder is needed by Deserialize for old file formats, where size and access time
            // come from the file on disk.
            this.CacheFolder = folder;
        }

        /// <summary>
        /// Gets or sets the creation time of cached object.
        /// </summary>
        public DateTimeOffset CreationTime { get; set; }

        /// <summary>
        /// Gets or sets the time when the cached object was last updated.
        /// </summary>
        public DateTimeOffset UpdateTime { get; set; }

        /// <summary>
        /// Gets or sets the last known location of the cached object in IsolatedStorageFile.
        /// </summary>
        public string DiskUri { get; set; }

        /// <summary>
        /// Gets or sets the file name of the cached object item.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets the original uri of the cached object item.
        /// </summary>
        public string OriginalUri { get; set; }

        /// <summary>
        /// Gets the cache folder.
        /// </summary>
        public CacheFolder CacheFolder { get; private set; }

        /// <summary>
        /// Gets or sets key as a string.
        /// </summary>
        public string KeyString { get; set; }

        /// <summary>
        /// Gets or sets error caught while serving the request for this cache object.
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// Gets or sets expiry date/time sent in response from server when this object was obtained. 
        /// Used by the cache client to determine whether to refresh the cache object when
        /// returning it to its client.
        /// </summary>
        public DateTimeOffset? ServerExpiryTime { get; set; }

        /// <summary>
        /// Gets or sets last modified date/time sent in response from server when this object was obtained.
        /// </summary>
        public DateTimeOffset? ServerLastModifiedTime { get; set; }

        /// <summary>
        /// Gets or sets eTag sent in response from server when this object was obtained.
        /// </summary>
        public string ETag { get; set; }

        /// <summary>
        /// Gets or sets version of the object.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the size of the cache entry.
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// Gets or sets the last access time of this cache entry.
        /// </summary>
        public DateTimeOffset LastAccessed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the entry was created by prefetch.
        /// </summary>
        public bool IsPrefetch { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the entry is for images.
        /// </summary>
        public bool IsImage { get; set; }

        /// <summary>
        /// Serializes this cache entry object and writes to the given binary writer.
        /// </summary>
        /// <param name="binaryWriter">Binary writer to serialize this cache entry to.</param>
        public void Serialize(BinaryWriter binaryWriter)
        {
            // The field order here must match Deserialize exactly, since the format has no field
            // tags. Only UTC ticks are written, so the offset is lost and reads come back at
            // offset zero.
            binaryWriter.Write(this.CreationTime.UtcTicks);
            binaryWriter.Write(this.UpdateTime.UtcTicks);
            // Null strings are written as empty, because BinaryWriter.Write(string) does not
            // accept null.
            binaryWriter.Write(this.DiskUri ?? string.Empty);
            binaryWriter.Write(this.OriginalUri ?? string.Empty);
            binaryWriter.Write(this.KeyString ?? string.Empty);
            binaryWriter.Write(this.Error ?? string.Empty);
            // A null expiry is written as the MinValue sentinel. A real expiry equal to MinValue
            // would read back as null.
            binaryWriter.Write(
                this.ServerExpiryTime != null && this.ServerExpiryTime.HasValue ?
                    this.ServerExpiryTime.Value.UtcTicks : DateTimeOffset.MinValue.UtcTicks);
            if (this.ServerLastModifiedTime != null && this.ServerLastModifiedTime.HasValue)
            {
                // Last-modified is stored as text in the current culture and parsed with the same
                // culture on read. Writing and reading under different cultures can fail to parse,
                // and Deserialize catches that failure.
                binaryWriter.Write(this.ServerLastModifiedTime.Value.UtcTicks.ToString(CultureInfo.CurrentCulture));
            }
            else
            {
                binaryWriter.Write(string.Empty);
            }

            binaryWriter.Write(this.ETag ?? string.Empty);
            binaryWriter.Write(this.Version ?? string.Empty);
            // Size and LastAccessed are read back only for format version 3 and later. IsPrefetch
            // and IsImage are read back only for version 5 and later.
            binaryWriter.Write(this.Size);
            binaryWriter.Write(this.LastAccessed.UtcTicks);
            binaryWriter.Write(this.IsPrefetch);
            binaryWriter.Write(this.IsImage);
        }

        /// <summary>
        /// Deserializes a cache entry object from the given binary reader.
        /// </summary>
        /// <param name="binaryReader">Binary reader to read from cache entry from.</param>
        /// <param name="fileFormatVersion">The version of the metadata file format.</param>
        public void Deserialize(BinaryReader binaryReader, byte fileFormatVersion)
        {
            long creationTime = binaryReader.ReadInt64();
            this.CreationTime = new DateTimeOffset(creationTime, TimeSpan.Zero);
            long updateTime = binaryReader.ReadInt64();
            this.UpdateTime = new DateTimeOffset(updateTime, TimeSpan.Zero);
            this.DiskUri = binaryReader.ReadString();
            // FileName is the part after the first backslash. If there is no backslash, IndexOf
            // returns -1 and the whole DiskUri is used.
            this.FileName = this.DiskUri.Substring(this.DiskUri.IndexOf('\\') + 1);
            this.OriginalUri = binaryReader.ReadString();
            this.KeyString = binaryReader.ReadString();
            this.Error = binaryReader.ReadString();
            long expTicks = binaryReader.ReadInt64();
            // The sentinel check mirrors Serialize.
            this.ServerExpiryTime = expTicks == DateTimeOffset.MinValue.UtcTicks ?
                (DateTimeOffset?)null : new DateTimeOffset(expTicks, TimeSpan.Zero);
            string lastModifiedTimeString = binaryReader.ReadString();

            if (string.IsNullOrEmpty(lastModifiedTimeString))
            {
                this.ServerLastModifiedTime = null;
            }
            else
            {
                try
                {
                    // A bad ticks string gives null here rather than failing the whole entry.
                    this.ServerLastModifiedTime = new DateTimeOffset(
                        long.Parse(lastModifiedTimeString, CultureInfo.CurrentCulture), TimeSpan.Zero);
                }
                catch (Exception e)
                {
                    // something is wrong with the entry but we don't know what - just swallow the exception and set it
                    // to null - we don't want to fail full object reading and delete the entire cache
                    classLogger.WriteInfoDelegate(() => e.ToString());
                    this.ServerLastModifiedTime = null;
                }
            }

            this.ETag = binaryReader.ReadString();
            this.Version = binaryReader.ReadString();

            // Read the data that has been removed in the version 4.
            if (fileFormatVersion >= 2 && fileFormatVersion < 4)
            {
                // read the authorized cache keys
                binaryReader.ReadString();

                // declare file locations cache array
                int numberOfLocations = binaryReader.ReadInt32();

                // The values read in this block are thrown away. They are read only to advance the
                // stream past fields that versions 2 and 3 contain.
                for (int count = 0; count < numberOfLocations; count++)
                {
                    string fileLocation = binaryReader.ReadString();
                }

                // vary forward headers
                bool varyHeaders = binaryReader.ReadBoolean();
            }

            if (fileFormatVersion >= 3)
            {
                this.Size = binaryReader.ReadInt32();
                this.LastAccessed = new DateTimeOffset(binaryReader.ReadInt64(), TimeSpan.Zero);
            }
            else
            {
                // Versions before 3 did not store size or access time, so they are read from the
                // file. .Result blocks the calling thread until the file query finishes.
                Tuple<int, DateTimeOffset> fileSizeAndLastAccessed = this.CacheFolder.Folder.GetFileSizeAndLastAccessedTime(this.FileName).Result;
                this.Size = fileSizeAndLastAccessed.Item1;
                this.LastAccessed = fileSizeAndLastAccessed.Item2.ToUniversalTime();
            }

            // For versions before 5, IsPrefetch and IsImage keep their default of false.
            if (fileFormatVersion >= 5)
            {
                this.IsPrefetch = binaryReader.ReadBoolean();
                this.IsImage = binaryReader.ReadBoolean();
            }
        }

        /// <summary>
        /// Implements System.IComparable&lt;T&gt;.CompareTo method.
        /// </summary>
        /// <param name="other">The object to be compared.</param>
        /// <returns>Returns a signed integer value.</returns>
        public int CompareTo(CacheEntry other)
        {
            // Entries sort by last access time, oldest first. A null other throws.
            return this.LastAccessed.CompareTo(other.LastAccessed);
        }
    }
}
