namespace Platform.Configuration.Manifest
{
    /// <summary>
    /// A cache of the manifest and its policy.
    /// </summary>
    public sealed class Cache
    {
        public Cache(DictionaryConfigurationItem item)
        {
            this.Id = item.GetString("Id");
            this.Size = item.GetInt32("Size");
            this.IsBundleCache = item.GetBool("IsBundleCache");
            this.DefaultExpiry = item.GetInt32("DefaultExpiry");
            this.SizeInBytes = item.GetInt32("SizeInBytes");
            this.MaxRetentionTimeDays = item.GetInt32("MaxRetentionTimeDays");
            this.ActiveStartTime = item.GetString("ActiveStartTime");
            this.ExpireAtTime = item.GetString("ExpireAtTime");
            this.ActiveDuration = item.GetInt32("ActiveDuration");
            this.InMemorySize = item.GetInt32("InMemorySize");
        }

        public string Id { get; private set; }

        /// <summary>
        /// Gets the number of entries the cache keeps.
        /// </summary>
        public int Size { get; private set; }

        public bool IsBundleCache { get; private set; }

        /// <summary>
        /// Gets the default expiry of an entry.
        /// </summary>
        public int DefaultExpiry { get; private set; }

        public int SizeInBytes { get; private set; }

        public int MaxRetentionTimeDays { get; private set; }

        /// <summary>
        /// Gets the time of day (UTC) from which the cache's entries may be refreshed.
        /// </summary>
        public string ActiveStartTime { get; private set; }

        /// <summary>
        /// Gets the time of day (UTC) at which the cache's entries expire.
        /// </summary>
        public string ExpireAtTime { get; private set; }

        /// <summary>
        /// Gets the minutes after ActiveStartTime during which entries may be refreshed.
        /// </summary>
        public int ActiveDuration { get; private set; }

        public int InMemorySize { get; private set; }
    }
}
