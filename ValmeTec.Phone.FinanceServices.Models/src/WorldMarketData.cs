/*
 * Data-contract model for world market data: a list of regions, each with a list of index items,
 * serialized under short member names and omitting members that hold default values.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ValmeTec.Phone.FinanceServices.Models
{
    [DataContract]
    public class WorldMarketData
    {
        [DataMember(Name = "wm", EmitDefaultValue = false)]
        public List<RegionMarketData> WorldMarketItems { get; set; }

        [DataContract]
        public class RegionMarketData
        {
            [DataMember(Name = "rgn", EmitDefaultValue = false)]
            public string Region { get; set; }

            [DataMember(Name = "itms", EmitDefaultValue = false)]
            public List<MarketIndexData> Items { get; set; }
            public RegionMarketData copy()
            {
                var copy = new RegionMarketData();
                copy.Region = Region;
                copy.Items = new List<MarketIndexData>();
                // Builds a new Items list filled with each item's own copy(), so adding or
                // removing entries on the result leaves the source list unchanged; a null Items
                // throws here.
                foreach (var item in Items) { copy.Items.Add(item.copy()); }
                return copy;
            }
        }
    }
}
