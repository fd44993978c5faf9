/*
 * Plain data holders for caching: CachePolicy groups a cache's size, expiry and retention
 * settings, and CacheResponse returns a cached entry with its bytes and staleness flags. None of
 * these types does more than store values.
 */
namespace Platform
{
    #region USING DIRECTIVES

    using System;

    #endregion

    internal class CacheTimeSpan
    {
        public TimeSpan ActiveStartTime { get; set; }

        public int ActiveDuration { get; set; }
    }

    internal class CachePolicy
    {
        /// <summary>
        /// Creating the interval here lets callers set its fields without a null check.
        /// </summary>
        public CachePolicy()
        {
            this.CacheUpdateTimeInterval = new CacheTimeSpan();
        }

        public uint Size { get; set; }

        public int DefaultExpiry { get; set; }

        public CacheTimeSpan CacheUpdateTimeInterval { get; set; }

        public TimeSpan ExpireAtTime { get; set; }

        public int SizeInBytes { get; set; }

        public int MaxRetentionTimeDays { get; set; }

        public bool IsCleanupExempt { get; set; }
    }

    internal class CacheResponse
    {
        public bool IsStale { get; set; }

        public byte[] ByteArray { get; set; }

        public bool CanRefreshEntryBasedOnActiveStartTime { get; set; }

        public CacheEntry Entry { get; set; }
    }
}
