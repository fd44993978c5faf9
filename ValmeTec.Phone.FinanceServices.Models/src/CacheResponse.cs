using System;
using System.Linq;

namespace ValmeTec.Phone.FinanceServices.Models
{
    /// <summary>
    /// T must be a class because Data uses an "as" cast.
    /// </summary>
    public class CacheResponse<T> where T : class
    {
        /// <summary>
        /// Holds the data from the cache response.
        /// </summary>
        public T Data
        {
            get
            {
                if (this.CacheData == null)
                    return null;

                // Stored data of another type yields null, which makes HasValue false.
                return this.CacheData.Data as T;
            }
        }

        /// <summary>
        /// Cache data information.
        /// </summary>
        public CacheData CacheData
        {
            get;
            set;
        }

        /// <summary>
        /// Total latency for the cache response
        /// </summary>
        public long Latency
        {
            get;
            set;
        }

        /// <summary>
        /// Cache server with which connection was established.
        /// </summary>
        public string CacheServer
        {
            get;
            set;
        }

        public bool IsExpired
        {
            get
            {
                // A missing CacheData counts as expired.
                return this.CacheData == null || this.CacheData.CacheExpireDateTime < DateTime.UtcNow;
            }
        }

        /// <summary>
        /// returns whether the data is valid or not
        /// </summary>
        public bool IsValidCache
        {
            get
            {
                // Valid only when data of type T is present and the expiry time has not passed.
                return this.HasValue && !this.IsExpired;
            }
        }

        public bool HasValue
        {
            get
            {
                return this.Data != null;
            }
        }

        public bool IsCacheGetException
        {
            get;
            set;
        }
    }
}
