namespace Platform
{
    /// <summary>
    /// Enum to specifiy if the data encapsulated by a <see cref="ResponseData"/> object should be
    /// treated as a compressed stream.
    /// </summary>
    public enum DataSourceFormat
    {
        /// <summary>
        /// Don't specify that a data stream is compressed.
        /// </summary>
        None, 

        /// <summary>
        /// Specify that the data stream is GZip compressed.
        /// </summary>
        GZip,
    }
}
