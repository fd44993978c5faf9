namespace Platform
{
    using System;
    using Windows.Foundation;
#if WINDOWS_APP    
      using Windows.Foundation.Metadata;
#else
    using System.Runtime.InteropServices;
#endif

    /// <summary>
    /// This interface encapsulates the a set of services with certain security and privacy implications.
    /// </summary>
    [Windows.Foundation.Metadata.GuidAttribute(0xC61A8C2F, 0x08D9, 0x5BB7, 0x5C, 0x16, 0x5B, 0x31, 0x0E, 0x33, 0x9F, 0x77)]
    public interface ICacheAccessor
    {
        /// <summary>
        /// Delete all cache entries.
        /// </summary>
        /// <returns>An IAsyncAction so that the caller can await on the operation to complete.</returns>
        IAsyncAction DeleteAllEntries();

        /// <summary>
        /// Deletes all entries with a version before the specified version.
        /// </summary>
        /// <param name="version">A version string in the form x.x</param>
        /// <returns>An IAsyncAction so that the caller can await on the operation to complete.</returns>
        IAsyncAction DeleteEntriesForVersionsBefore(string version);

        /// <summary>
        /// Returns the ID of the cache.
        /// </summary>
        /// <returns>the ID of the cache.</returns>
        string GetId();
    }
}
