namespace Platform.Configuration
{
    using Diagnostics;
    using System;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// BinaryConfigurationFileItem
    /// </summary>
    internal class BinaryConfigurationFileItem
    {
        /// <summary>
        /// Type.
        /// </summary>
        public enum ItemType : byte
        {
            /// <summary>
            /// Dictionary.
            /// </summary>
            Dictionary = 0x01,

            /// <summary>
            /// List.
            /// </summary>
            List = 0x02,

            /// <summary>
            /// String.
            /// </summary>
            String = 0x03,

            /// <summary>
            /// Integer 32.
            /// </summary>
            Int32 = 0x04,

            /// <summary>
            /// Bool.
            /// </summary>
            Bool = 0x05
        };

        // Debug marker
        private const byte Magic = 0xfc;

        /// <summary>
        /// This stays null for scalar items and for items whose marker was wrong. It holds an array
        /// of count entries only for Dictionary and List.
        /// </summary>
        private BinaryConfigurationFileItem[] childItems;
        
        private static LogCategory classLogger = new LogCategory(typeof(BinaryConfigurationFileItem));

        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryConfigurationFileItem"/> class.
        /// </summary>
        public BinaryConfigurationFileItem()
        {
            // Key and StringValue start empty rather than null, so items without a key or string
            // read as empty.
            this.Key = string.Empty;
            this.StringValue = string.Empty;
        }

        /// <summary>
        /// Gets or sets the type.
        /// <value>
        /// Returns the <see cref="ItemType">Type</see>.
        /// </value>
        public ItemType Type { get; set; }

        /// <summary>
        /// Gets or sets the key.
        /// <value>
        /// Returns the key.
        /// </value>
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the item has a key.
        /// <value>
        /// Returns if item has key or not.
        /// </value>
        public bool HasKey { get; set; }

        /// <summary>
        /// Gets or sets the string value.
        /// <value>
        /// Returns the string value.
        /// </value>
        public string StringValue { get; set; }

        /// <summary>
        /// Gets or sets the integer 32 value.
        /// <value>
        /// Returns the int32 value.
        /// </value>
        public int Int32Value { get; set; }

        /// <summary>
        /// Gets or sets the boolean value.
        /// <value>
        /// Returns the boolean value.
        /// </value>
        public bool BoolValue { get; set; }

        /// <summary>
        /// Gets a value indicating whether the item is a collection.
        /// <value>
        /// Returns if the item is a collection.
        /// </value>
        public bool IsCollection
        {
            get { return this.Type == ItemType.Dictionary || this.Type == ItemType.List; }
        }

        /// <summary>
        /// Gets the childItems.
        /// <value>
        /// Returns the child items.
        /// </value>
        public BinaryConfigurationFileItem[] ChildItems
        {
            get { return this.childItems; }
        }

        /// <summary>
        /// Deserilaize
        /// </summary>
        /// <param name="reader">BinaryReader stream</param>
        public void Deserialize(BinaryReader reader)
        {
            // Each item begins with a marker byte. A mismatch leaves this item with its defaults
            // and returns without consuming more bytes, so the next sibling is read from a
            // misaligned position.
            byte debugMarker = reader.ReadByte();
            if (debugMarker != Magic)
            {
                classLogger.Write(DiagnosticLogLevel.Error, "Unknown configuration item marker: " + debugMarker.ToString(CultureInfo.InvariantCulture));
                return;
            }

            // The type byte is cast unchecked, so unknown values survive here and are only logged
            // later by CreateConfigurationItem.
            this.Type = (ItemType)reader.ReadByte();
            this.HasKey = reader.ReadBoolean();

            if (this.HasKey)
            {
                // ReadString expects a 7-bit-encoded length prefix followed by UTF-8 bytes.
                this.Key = reader.ReadString();
            }

            if (this.Type == ItemType.Bool)
            {
                this.BoolValue = reader.ReadBoolean();
            }
            else if (this.Type == ItemType.Int32)
            {
                // Little-endian, 4 bytes.
                this.Int32Value = reader.ReadInt32();
            }
            else if (this.Type == ItemType.String)
            {
                this.StringValue = reader.ReadString();
            }
            else
            {
                if (!this.IsCollection)
                {
                    // An unknown type has no payload to read, so parsing of this item stops after
                    // its key. Following bytes are then read as the next item.
                    return;
                }

                // The count is a 16-bit value, so a collection holds at most 65535 children. Zero
                // gives an empty array, not null.
                ushort count = reader.ReadUInt16();
                this.childItems = new BinaryConfigurationFileItem[count];
                for (int i = 0; i < count; i++)
                {
                    this.childItems[i] = new BinaryConfigurationFileItem();
                    // Children are read depth-first and recursively. Nesting depth is limited only
                    // by the stack.
                    this.childItems[i].Deserialize(reader);
                }
            }
        }

        /// <summary>
        /// Create configuration item.
        /// </summary>
        /// <param name="fileItem">Binary configuration file item.</param>
        /// <returns>Object of configuration item.</returns>
        public static object CreateConfigurationItem(BinaryConfigurationFileItem fileItem)
        {
            object configurationItem = null;
            // A null item, such as the null result of a rejected file, is reported as an invalid
            // configuration file.
            if (fileItem == null)
            {
                throw new PlatformException(PlatformExceptionCode.InvalidConfigurationFile);
            }

            switch (fileItem.Type)
            {
                case BinaryConfigurationFileItem.ItemType.Bool:
                    configurationItem = new BooleanConfigurationItem(fileItem.BoolValue);
                    break;
                case BinaryConfigurationFileItem.ItemType.Dictionary:
                    configurationItem = DictionaryConfigurationItem.ParseItem(fileItem);
                    break;
                case BinaryConfigurationFileItem.ItemType.Int32:
                    configurationItem = new Int32ConfigurationItem(fileItem.Int32Value);
                    break;
                case BinaryConfigurationFileItem.ItemType.List:
                    configurationItem = ListConfigurationItem.ParseItem(fileItem);
                    break;
                case BinaryConfigurationFileItem.ItemType.String:
                    configurationItem = new StringConfigurationItem(fileItem.StringValue);
                    break;
                default:
                    // Unknown types are logged and yield null rather than throwing.
                    classLogger.Write(DiagnosticLogLevel.Error, "Configuration error: Unknown configuration item: " + fileItem.Type);
                    break;
            }

            return configurationItem;
        }
    }
}
