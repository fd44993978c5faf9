namespace ValmeTec.Phone.FinanceServices.Models
{
    /// <summary>
    /// Settings for one cache scenario. Peak and non-peak intervals are kept apart so they can
    /// differ by time of day.
    /// </summary>
    public class CacheScenarioConfig
    {
        /// <summary>
        /// Cache scenario information.
        /// </summary>
        public CacheScenario CacheScenario
        {
            get;
            set;
        }

        /// <summary>
        /// Format of the cache key
        /// </summary>
        public string CacheKeyFormat
        {
            get;
            set;
        }

        /// <summary>
        /// Default market
        /// </summary>
        public string DefaultMarket
        {
            get;
            set;
        }

        /// <summary>
        /// Network Boost peak hour interval.
        /// </summary>
        public int PeakCacheInterval
        {
            get;
            set;
        }

        /// <summary>
        /// Network boost non peak hour interval.
        /// </summary>
        public int NonPeakCacheInterval
        {
            get;
            set;
        }
    }
}
