/*
 * Reads an archive whose start is a UTF-8 text index of "name:offset:length" lines, with offset
 * and length in hexadecimal, and serves each named entry's bytes from the same open stream. The
 * constructor blocks until that index is parsed into a name-to-header map. GetFile and GetFiles
 * then seek into the stream by absolute offset. Dispose closes the stream, after which entries can
 * no longer be read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Windows.Storage;

namespace Platform.Utilities
{
    internal class FilesArchiveReader : IDisposable
    {
        private Stream stream;
        private StorageFile archiveFile;
        /// <summary>
        /// Keyed by entry name; a repeated name keeps the later header.
        /// </summary>
        private Dictionary<string, FileHeader> files = new Dictionary<string, FileHeader>();
        /// <summary>
        /// Serialises the seek-and-read pair in GetFile so concurrent calls cannot move each
        /// other's stream position.
        /// </summary>
        private object syncRoot = new object();

        public FilesArchiveReader(StorageFile file)
        {
            this.archiveFile = file;
            // Runs the async read on the thread pool and waits for it, so the object is fully
            // indexed once construction returns.
            Task.WaitAll(Task.Run(() => this.ReadArchiveAsync()));
        }

        private async Task ReadArchiveAsync()
        {
            this.stream = await this.archiveFile.OpenStreamForReadAsync();
            StreamReader reader = new StreamReader(this.stream, Encoding.UTF8);

            while (true)
            {
                string headerString = reader.ReadLine();
                try
                {
                    // A null line at end of stream, or a line lacking two colon-separated hex
                    // fields, throws here and ends the index; e.g. "a.txt:1F:A" gives offset 31
                    // and length 10.
                    FileHeader fileHeader = new FileHeader(headerString);
                    // An empty name, as from a blank line, also marks the end of the index.
                    if (string.IsNullOrEmpty(fileHeader.FileName))
                    {
                        break;
                    }

                    this.files[fileHeader.FileName] = fileHeader;
                }
                catch (Exception)
                {
                    break;
                }
            }
        }

        public bool Contains(string fileName)
        {
            return this.files.ContainsKey(fileName);
        }

        public byte[] GetFile(string fileName)
        {
            if (!this.files.ContainsKey(fileName))
            {
                throw new ArgumentException("File Archive does not contain the specified file");
            }

            FileHeader header = this.files[fileName];
            byte[] dataBuffer = new byte[header.Length];
            lock (this.syncRoot)
            {
                this.stream.Seek(header.Offset, SeekOrigin.Begin);
                int totalBytesReadToBuffer = 0;
                // Read may return fewer bytes than asked, so this loops; if the stream ends early,
                // the rest of the buffer stays zero.
                while (totalBytesReadToBuffer < header.Length)
                {
                    long chunkSizeToRead = (header.Length - totalBytesReadToBuffer);
                    int bytesReadInChunk = this.stream.Read(dataBuffer, totalBytesReadToBuffer, (int)(Int32.MaxValue < chunkSizeToRead ? Int32.MaxValue : chunkSizeToRead));
                    if (bytesReadInChunk <= 0)
                    {
                        break;
                    }

                    totalBytesReadToBuffer += bytesReadInChunk;
                }
            }

            return dataBuffer;
        }

        /// <summary>
        /// Reads every entry fully into memory, in the dictionary's enumeration order.
        /// </summary>
        public List<KeyValuePair<string, byte[]>> GetFiles()
        {
            var files = new List<KeyValuePair<string, byte[]>>();
            foreach (var fileName in this.files.Keys)
            {
                files.Add(new KeyValuePair<string, byte[]>(fileName, this.GetFile(fileName)));
            }

            return files;
        }

        public void Dispose()
        {
            if (null != this.stream)
            {
                this.stream.Dispose();
                this.stream = null;
            }
        }

        // Define the fields need to be persisted for each file
        private class FileHeader
        {
            public string FileName { get; private set; }
            public long Offset { get; private set; }
            public long Length { get; private set; }

            public FileHeader(string s)
            {
                string[] fileHeader = s.Split(new char[] { ':' });
                this.FileName = fileHeader[0];
                this.Offset = Int64.Parse(fileHeader[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                this.Length = Int64.Parse(fileHeader[2], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
        }
    }
}
