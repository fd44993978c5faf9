namespace Platform.DataServices
{
    /// <summary>
    /// Represents an XML sheet
    /// </summary>
    public sealed class TransformerData
    {
        /// <summary>
        /// Gets or sets the content as a byte array.
        /// </summary>
        public byte[] ByteArray { get; internal set; }

        /// <summary>
        /// Gets or sets the content as an <code>InputSource</code>.
        /// </summary>
        public InputSource Source { get; internal set; }

        /// <summary>
        /// Creates an instance of TransformerData
        /// </summary>
        public TransformerData()
        {
        }
    }
}
