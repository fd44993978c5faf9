/*
 * Defines data contracts that bundle several market data lists into one object. TodayEquity
 * carries movers, a watch list and full stock quotes, while TodayCCB holds commodity, currency and
 * bond lists that TodayCCBWR and TodayCCBE inherit and extend. All members are omitted from output
 * when null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ValmeTec.Phone.FinanceServices.Models
{
    [DataContract]
    public class TodayEquity
    {
        [DataMember(EmitDefaultValue = false)]
        public List<MoversData> Mov { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public WatchListData Wl { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<FullStockData> Rtd { get; set; }
    }

    [DataContract]
    public class TodayCCBWR : TodayCCB
    {
        [DataMember(EmitDefaultValue = false)]
        public List<MarketIndexData> Wmd { get; set; }

        /// <summary>
        /// Uses the same key, Rtd, that TodayEquity uses for FullStockData, but here it holds
        /// national average rates.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public RatesEntity.NationalAverageRate[] Rtd { get; set; }
    }

    [DataContract]
    public class TodayCCBE : TodayCCB
    {
        [DataMember(EmitDefaultValue = false)]
        public StockData[] Etfs { get; set; }
    }

    [DataContract]
    public class TodayCCB
    {
        [DataMember(EmitDefaultValue = false)]
        public List<CommodityData> Cmdt { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<CurrencyFlatRateData> Cur { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<BondData> Bnd { get; set; }
    }
}
