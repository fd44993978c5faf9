using System;
using System.Linq;
using Platform.Configuration.Manifest;

namespace Platform.Configuration.Manifest
{
    /// <summary>
    /// Networking configuration
    /// </summary>
    public sealed class Networking
    {
        /// <summary>
        /// configuration item
        /// </summary>
        private DictionaryConfigurationItem configurationItem;

        /// <summary>
        /// Request Timeout
        /// </summary>
        private int timeout = -1;

        /// <summary>
        /// delay before a retry
        /// </summary>
        private int retryDelay = -1;

        /// <summary>
        /// Number of times a failed request can be retried.
        /// </summary>
        private int retryCount = -1;

        /// <summary>
        /// enable auto refresh
        /// </summary>
        private bool? enableAutoRefresh = null;

        /// <summary>
        /// Maximum number of concurrent requests
        /// </summary>
        private int? maxConcurrentCount = null;

        /// <summary>
        /// initialization
        /// </summary>
        /// <param name="item"></param>
        public Networking(DictionaryConfigurationItem item)
        {
            // A null item is replaced by the shared empty item, so every getter can read without a
            // null check and falls back to its default.
            this.configurationItem = item ?? DictionaryConfigurationItem.Empty;
            
            // clear the values so they are re-calculated next time the getter is called
            this.timeout = this.retryDelay = this.retryCount = -1;
            this.enableAutoRefresh = null;
            this.maxConcurrentCount = null;
        }

        /// <summary>
        /// Gets the Connection establishment timeout in seconds.
        /// </summary>
        public int Timeout
        {
            get
            {
                // -1 marks "not yet read". If the stored value is itself -1, the lookup repeats on
                // every call, but the result is the same.
                if (this.timeout == -1)
                {
                    // The value is read once and cached, so later changes to the configuration
                    // item are not seen by this instance. With no "Timeout" entry the result is
                    // 30.
                    this.timeout = this.configurationItem.GetInt32("Timeout", 30);
                }

                return this.timeout;
            }
        }

        /// <summary>
        /// Gets the RetryDelay in Seconds.
        /// </summary>
        public int RetryDelay
        {
            get
            {
                if (this.retryDelay == -1)
                {
                    // The value is clamped to at least 10 seconds. A configured 3 gives 10, a
                    // missing entry gives 30, and 45 stays 45.
                    this.retryDelay = Math.Max(this.configurationItem.GetInt32("RetryDelay", 30), 10);
                }

                return this.retryDelay;
            }
        }

        /// <summary>
        /// Gets the retry count on errors.
        /// </summary>
        public int RetryCount
        {
            get
            {
                if (this.retryCount == -1)
                {
                    // With no "RetryCount" entry, a failed request is retried once.
                    this.retryCount = this.configurationItem.GetInt32("RetryCount", 1);
                }

                return this.retryCount;
            }
        }

        /// <summary>
        /// Gets the whether auto refreshing is enabled.
        /// </summary>
        public bool EnableAutoRefresh
        {
            get
            {
                // A nullable bool is used so that a cached false can be told apart from "not yet
                // read".
                if (!(this.enableAutoRefresh.HasValue))
                {
                    // Auto refresh defaults to on when the key is absent.
                    this.enableAutoRefresh = this.configurationItem.GetBool("EnableAutoRefresh", true);
                }

                return this.enableAutoRefresh.Value;
            }
        }

        /// <summary>
        /// Gets the Maximum Number of Concurrent Requests
        /// </summary>
        public int? MaxConcurrentCount
        {
            get
            {
                // This getter is not cached, so the item is read again on every call.
                int value = this.configurationItem.GetInt32("MaxConcurrentCount");

                // Zero or negative values are ignored. Once a positive value has been seen, it is
                // kept even if a later read gives zero, and until then the result is null.
                if (value > 0)
                {
                    this.maxConcurrentCount = value;
                }

                return this.maxConcurrentCount;
            }
        }
    }

    /// <summary>
    /// Prefetch setting
    /// </summary>
    public sealed class PrefetchSetting
    {

        /// <summary>
        /// the configuration item
        /// </summary>
        private DictionaryConfigurationItem configurationItem = null;

        /// <summary>
        /// Initializes a new instance of the PrefetchSetting class.
        /// </summary>
        /// <param name="item">Configuration item</param>
        public PrefetchSetting(DictionaryConfigurationItem item)
        {
            this.configurationItem = item ?? DictionaryConfigurationItem.Empty;
        }

        /// <summary>
        /// Gets the Interval to determine if there are outstanding requets that can be prefetched.
        /// </summary>
        public int PrefetchIntervalInMilliseconds
        { 
            get
            {
                // The millisecond key takes precedence. With only "PrefetchIntervalInSeconds" = 5,
                // the result is 5000.
                if (this.configurationItem.HasItem("PrefetchIntervalInMilliseconds"))
                {
                    return this.configurationItem.GetInt32("PrefetchIntervalInMilliseconds");
                }
                else
                {
                    // No overflow check is made here. A seconds value above about 2,147,483 wraps
                    // the int in an unchecked context.
                    return 1000 * this.configurationItem.GetInt32("PrefetchIntervalInSeconds");
                }
            }
        }

        /// <summary>
        /// Gets the maximum outstanding requests to prefetch.
        /// </summary>
        public int NumberOfConcurrentPrefetches
        {
            get
            {
                return this.configurationItem.GetInt32("NumberOfConcurrentPrefetches");
            }
        }

        /// <summary>
        /// Gets the max outstanding requests on the fetcher to allow prefetch to start.
        /// </summary>
        public int NumberOfMaxConcurrentFetchesToAllowPrefetch
        {
            get
            {
                return this.configurationItem.GetInt32("NumberOfMaxConcurrentFetchesToAllowPrefetch");
            }
        }
    }

    /// <summary>
    /// Prefetching configuration
    /// </summary>
    public sealed class Prefetching
    {
        /// <summary>
        /// the configuration item
        /// </summary>
        private DictionaryConfigurationItem configurationItem = null;

        /// <summary>
        /// high cost prefetch settings
        /// </summary>
        private PrefetchSetting highCost = null;

        /// <summary>
        /// conservative prefetch settings
        /// </summary>
        private PrefetchSetting conservative = null;

        /// <summary>
        /// standard prefetch settings
        /// </summary>
        private PrefetchSetting standard = null;

        /// <summary>
        /// initialization
        /// </summary>
        /// <param name="item"></param>
        public Prefetching(DictionaryConfigurationItem item)
        {
            this.configurationItem = item ?? DictionaryConfigurationItem.Empty;
        }

        /// <summary>
        /// Gets a value indicating whether prefetching is enabled or not.
        /// </summary>
        public bool EnablePrefetching
        {
            get
            {
                // No default is passed, so the result when "Enable" is absent depends on GetBool's
                // own default.
                return this.configurationItem.GetBool("Enable");
            }
        }

        /// <summary>
        /// Gets the high cost prefetch settings
        /// </summary>
        public PrefetchSetting HighCostSetting
        {
            get
            {
                // Each sub-setting is created lazily on first access and reused afterwards, so
                // every caller shares one instance.
                if (this.highCost == null)
                {
                    // When the "HighCost" dictionary is missing, a null from GetDictionary is
                    // turned into the empty item by the PrefetchSetting constructor.
                    this.highCost = new PrefetchSetting(this.configurationItem.GetDictionary("HighCost"));
                }

                return this.highCost;
            }
        }

        /// <summary>
        /// Gets the conservative prefetch settings
        /// </summary>
        public PrefetchSetting ConservativeSetting
        {
            get
            {
                if (this.conservative == null)
                {
                    this.conservative = new PrefetchSetting(this.configurationItem.GetDictionary("Conservative"));
                }

                return this.conservative;
            }
        }

        /// <summary>
        /// Gets the standard prefetch settings
        /// </summary>
        public PrefetchSetting StandardSetting
        {
            get
            {
                if (this.standard == null)
                {
                    this.standard = new PrefetchSetting(this.configurationItem.GetDictionary("Standard"));
                }

                return this.standard;
            }
        }
    }

    /// <summary>
    /// Process Listener configuration
    /// </summary>
    [System.Diagnostics.DebuggerDisplayAttribute("Process Listener Name = {Name}")]
    public sealed class ProcessListener
    {
        /// <summary>
        /// Gets the Name of the process listener.
        /// </summary>
        public string Name { get; internal set; }
    }
}
