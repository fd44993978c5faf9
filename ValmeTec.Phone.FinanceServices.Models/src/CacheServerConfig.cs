using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace ValmeTec.Phone.FinanceServices.Models
{
    /// <summary>
    /// The data member names map the short keys "DC", "Cache", "Url" and "Markets" onto these
    /// properties.
    /// </summary>
    [DataContract]
    public class CacheServerConfig
    {
        /// <summary>
        /// Data center for the cache server.
        /// </summary>
        [DataMember(Name = "DC")]
        public string DataCenterName
        {
            get;
            set;
        }

        /// <summary>
        /// cache server name.
        /// </summary>
        [DataMember(Name = "Cache")]
        public string CacheServer
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the value of the floor plan http url for the server.
        /// If the user is accessing the cache server from world, this url could be http 
        /// seems to be better from performance reasons.
        /// </summary>
        [DataMember(Name = "Url")]
        public string HttpUrl
        {
            get;
            set;
        }

        /// <summary>
        /// Supported markets
        /// </summary>
        [DataMember(Name = "Markets")]
        public List<string> SupportedMarkets
        {
            get;
            set;
        }

        /// <summary>
        /// Indicates whether the market is supported by the server or not.
        /// </summary>
        /// <param name="market"></param>
        /// <returns></returns>
        public bool IsSupportedMarket(string market)
        {
            // Markets match ignoring case. An entry "All", matched case-sensitively, accepts any
            // market.
            return this.SupportedMarkets.Any(supportedMarket => supportedMarket.Equals(market, StringComparison.OrdinalIgnoreCase) || supportedMarket.Equals("All")); 
        }
    }
}
