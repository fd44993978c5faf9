using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Resources;

namespace Platform.Utilities
{
    /// <summary>
    /// Reads Zip file.
    /// </summary>
    public class UnZipper
    {
        /// <summary>
        /// Not owned by this class: it is never disposed here, and both methods move its position.
        /// </summary>
        private Stream stream;
        /// <summary>
        /// Initializes a new instance of the <see cref="UnZipper"/> class.
        /// </summary>
        /// <param name="zipFileStream">The stream for the zip file.</param>
        public UnZipper(Stream zipFileStream)
        {
            this.stream = zipFileStream;
        }

        /// <summary>
        /// Gets a file stream for a file contained in the zip file.
        /// </summary>
        /// <param name="filename">Name of the file for which to get a file stream.</param>
        /// <returns>The file stream for the requested file.</returns>
        public Stream GetFileStream(string filename)
        {
            // Entry names must be relative URIs, e.g. "folder/file.xml".
            Uri uri = new Uri(filename, UriKind.Relative);
            // Given a zip stream, GetResourceStream resolves the URI as an entry inside it and
            // returns null for a missing entry.
            StreamResourceInfo streamResourceInfo = new StreamResourceInfo(this.stream, null);
            StreamResourceInfo info = Application.GetResourceStream(streamResourceInfo, uri);
            if (null != info)
            {
                return info.Stream;
            }

            return null;
        }

        /// <summary>
        /// Gets the names of all the files in the zip file without reading the full zip file.
        /// </summary>
        /// <returns>The names of files in the zip file.</returns>
        public IEnumerable<string> GetFileNamesInZip()
        {
            BinaryReader reader = new BinaryReader(this.stream);
            // Rewinds first, so each enumeration starts at the first entry; the stream must
            // support seeking.
            this.stream.Seek(0, SeekOrigin.Begin);
            string filename = null;
            // Deferred: nothing is read until the first item is requested, and enumeration stops
            // at the first header that does not parse.
            while (ParseFileHeader(reader, out filename))
            {
                yield return filename;
            }
        }

        /// <summary>
        /// Parses the local file header and update position in the stream to the next header. For detail about the
        /// format of ZIP file, please read: http://www.pkware.com/documents/casestudies/APPNOTE.TXT.
        /// </summary>
        /// <param name="reader">The stream reader to use .</param>
        /// <param name="filename">Will be set to null if no entry can be parsed.</param>
        /// <returns>True if parsed successfully.</returns>
        private static bool ParseFileHeader(BinaryReader reader, out string filename)
        {
            filename = null;
            if (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                // Reading stops at the first record that is not a local file header, such as the
                // central directory.
                int sign = reader.ReadInt32();
                if (sign == 0x04034b50)
                {
                    // magic signature of local file header. Other value meaning things like central directory entries.
                    reader.BaseStream.Seek(14, SeekOrigin.Current);

                    // Move to compressed size.
                    int compressedSize = reader.ReadInt32();
                    int uncompressedSize = reader.ReadInt32();
                    short filenameSize = reader.ReadInt16();
                    short extraFieldsSize = reader.ReadInt16();
                    filename = new string(reader.ReadChars(filenameSize));
                    if (string.IsNullOrEmpty(filename))
                    {
                        return false;
                    }

                    // Skips the extra field and the compressed data to land on the next header.
                    reader.BaseStream.Seek(extraFieldsSize + compressedSize, SeekOrigin.Current);
                    // Entries with an uncompressed size of 0, such as directories, are skipped by
                    // moving on to the next header.
                    return 0 == uncompressedSize ? ParseFileHeader(reader, out filename) : true;
                }
            }

            return false;
        }
    }
}
