namespace Platform
{
    /// <summary>
    /// Enumerates possible cache folder types.
    /// </summary>
    internal enum CacheFolderType
    {
        /// <summary>
        /// The default location for the cache folder.
        /// </summary>
        LocalAppData,

        /// <summary>
        /// A location to store the package data.
        /// </summary>
        LocalPackage
    }
}
