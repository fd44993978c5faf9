/*
 * Holds the market settings as a data contract: the current market, default watchlist symbols,
 * home page indices and an exchange list. The constructor stores the given list references as they
 * are. Deserialization does not run the constructor, so the fields then come only from the
 * serialized data.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ValmeTec.Phone.TileServices
{
    [DataContract]
    public class GlobSettings
    {
        [DataMember]
        public string currentMarket;

        [DataMember]
        public List<string> DefaultWatchlistSymbols;

        [DataMember]
        public List<IndicesSymbolInfo> HomePageIndices;

        [DataMember]
        public List<string> ExchangeList ;

        public GlobSettings(string currentMarket, List<string> DefaultWatchlistSymbols, List<IndicesSymbolInfo> HomePageIndices, List<string> ExchangeList)
        {
            this.currentMarket = currentMarket;
            this.DefaultWatchlistSymbols = DefaultWatchlistSymbols;
            this.HomePageIndices = HomePageIndices;
            this.ExchangeList = ExchangeList;
        }
    }
}
