/*
 * Reads a binary configuration format from a storage file, from a named entry in a stitch archive,
 * or from a byte array. Each public entry point puts the bytes into a MemoryStream and passes it
 * to the private Load, which does all the parsing. Load checks a four-byte marker and a one-byte
 * version, then skips a 16-byte field. It then lets BinaryConfigurationFileItem deserialize the
 * item tree from the rest of the stream. A wrong marker or version returns null, while any
 * exception during reading becomes a PlatformException with InvalidConfigurationFile.
 */
namespace Platform.Configuration
{
    using Diagnostics;
    using Platform.Configuration.Manifest;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Threading.Tasks;
    using Utilities;
    using Windows.Storage;
    using System.Globalization;
    
    /// <summary>
    /// BinaryConfigurationFile class.
    /// BinaryConfigurationFile provides binary configuration file parsing functionality.
    /// </summary>
    internal static class BinaryConfigurationFile
    {
        private static LogCategory classLogger = new LogCategory(typeof(BinaryConfigurationFile));  
        /// <summary>
        /// The first four bytes of a valid file must equal this value when BinaryReader reads them
        /// as a little-endian UInt32, so on disk they appear as AB F8 FE ED.
        /// </summary>
        private const uint Magic = 0xedfef8ab;
        /// <summary>
        /// The only accepted format version, stored in the fifth byte of the file.
        /// </summary>
        private const byte Version = 0x01;
        
        /// <summary>
        /// Load asynchronously.
        /// </summary>
        /// <param name="configurationFile">Configuration file.</param>
        /// <param name="validateHash">If true will validate the hash.</param>
        /// <returns>Configuration file item.</returns>
        public static async Task<BinaryConfigurationFileItem> LoadAsync(StorageFile configurationFile, bool validateHash = false)
        {
            // The path is logged before the file is opened, so a failure while opening can still
            // be traced to the file.
            classLogger.Write(DiagnosticLogLevel.Info, string.Format(CultureInfo.InvariantCulture, "Beginning loading configuration from file: {0}", configurationFile.Path));
            
            BinaryConfigurationFileItem configurationFileItem = null;

            using (var sourceStream = (await configurationFile.OpenStreamForReadAsync()))
            using (var memoryStream = new MemoryStream())
            {
                // The whole file is copied into memory so the private Load gets a MemoryStream;
                // 40960 is the copy buffer size in bytes.
                sourceStream.CopyTo(memoryStream, 40960);
                // CopyTo leaves the position at the end of the stream, so it is rewound before
                // parsing.
                memoryStream.Seek(0, SeekOrigin.Begin);
                configurationFileItem = Load(memoryStream, validateHash);
            }

            classLogger.Write(DiagnosticLogLevel.Info, "Finished loading configuration from file.");

            return configurationFileItem;
        }

        /// <summary>
        /// Load stitched.
        /// </summary>
        /// <param name="stitchFile">Stitch file.</param>
        /// <param name="configurationFile">Configuration file.</param>
        /// <param name="validateHash">If true will validate hash.</param>
        /// <returns>Configuration file item.</returns>
        public static BinaryConfigurationFileItem LoadStitched(StorageFile stitchFile, string configurationFile, bool validateHash = false)
        {
            classLogger.Write(DiagnosticLogLevel.Info, "Beginning loading configuration from stitch file: Configuration\\" + configurationFile);

            BinaryConfigurationFileItem configurationFileItem = null;

            using (var archive = new FilesArchiveReader(stitchFile))
            {
                // GetFile yields the whole entry as a byte array, which is written into a new
                // stream and rewound before parsing.
                var configurationFileContent = archive.GetFile(configurationFile);
                using (var memoryStream = new MemoryStream())
                {
                    memoryStream.Write(configurationFileContent, 0, configurationFileContent.Length);
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    configurationFileItem = Load(memoryStream, validateHash);
                }
            }

            classLogger.Write(DiagnosticLogLevel.Info, "Finished loading configuration from stitch file.");
            return configurationFileItem;
        }

        /// <summary>
        /// Loads configuration asynchronously as a byte Array.
        /// </summary>
        /// <param name="configurationFile">Configuration file.</param>
        /// <param name="validateHash">If true will validate the hash.</param>
        /// <returns>Configuration file item.</returns>
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals")]
        public static BinaryConfigurationFileItem Load(byte[] configurationFile, bool validateHash = true)
        {
            BinaryConfigurationFileItem configurationFileItem = null;

            // Unlike the other entry points, this overload defaults validateHash to true.
            using (var memoryStream = new MemoryStream(configurationFile))
            {
                configurationFileItem = Load(memoryStream, validateHash);
            }

            return configurationFileItem;
        }

        /// <summary>
        /// Load.
        /// </summary>
        /// <param name="memoryStream">Take a memory stream as the input to load rather than compleicated objects.</param>
        /// <param name="validateHash">If true will validate hash.</param>
        /// <returns>Configuration file item.</returns>
        private static BinaryConfigurationFileItem Load(MemoryStream memoryStream, bool validateHash)
        {
            BinaryConfigurationFileItem configurationFileItem = null;
            // Seeking here makes parsing start at the marker whatever position the caller left the
            // stream at.
            memoryStream.Seek(0, SeekOrigin.Begin);

            try
            {
                // Disposing the BinaryReader also disposes memoryStream, so the stream is not
                // usable after Load returns.
                using (BinaryReader binaryReader = new BinaryReader(memoryStream))
                {
                    uint fileMagic = binaryReader.ReadUInt32();
                    // A mismatch is logged, with the marker in decimal, and null is returned
                    // rather than an exception.
                    if (fileMagic != Magic)
                    {
                        classLogger.Write(DiagnosticLogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Unknown binary configuration file marker: {0}", fileMagic));
                        return configurationFileItem;
                    }

                    byte fileVersion = binaryReader.ReadByte();
                    // A version mismatch also returns null, so callers must check for null as well
                    // as handle PlatformException.
                    if (fileVersion != Version)
                    {
                        classLogger.Write(DiagnosticLogLevel.Error, string.Format(CultureInfo.InvariantCulture, string.Format(CultureInfo.InvariantCulture, "The binary configuration file version is not supported. File version: {0}", fileVersion)));
                        return configurationFileItem;
                    }

                    // No access to SHA256Managed Hash algorithmn.
                    binaryReader.ReadBytes(16);

                    // At this point 21 header bytes have been consumed (4 marker, 1 version, 16
                    // skipped), so the root item starts at offset 21.
                    configurationFileItem = new BinaryConfigurationFileItem();
                    // Deserialize reads the root item and, for dictionaries and lists, its
                    // children recursively from the same reader.
                    configurationFileItem.Deserialize(binaryReader);
                }
            }
            catch (Exception)
            {
                classLogger.Write(DiagnosticLogLevel.Error, "The configuration file is invalid. Error reading configuration file.");
                // Any read failure, such as EndOfStreamException on a truncated file, is replaced
                // by this exception, and the original exception is not kept.
                throw new PlatformException(PlatformExceptionCode.InvalidConfigurationFile);
            }

            // This is null only after a marker or version mismatch; otherwise it is the root item.
            return configurationFileItem;
        }
    }
}
