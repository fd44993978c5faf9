namespace ValmeTec.Phone.FinanceServices.Models
{
    /// <summary>
    /// Ttl is nullable so that a missing value can be told apart from zero.
    /// </summary>
    public class CacheControlInfo
    {
        /// <summary>
        /// Name of the cache control feature
        /// </summary>
        public string Name;

        /// <summary>
        /// Type of the cache control feature
        /// </summary>
        public string Type;

        /// <summary>
        /// TTL value for the cache package.
        /// </summary>
        public int? Ttl;
    }
}
