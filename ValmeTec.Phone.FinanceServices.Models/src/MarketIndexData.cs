/*
 * Data-contract model for one market index quote, serialized with short lowercase names; Region
 * and Order are marked IgnoreDataMember, so they exist only in memory.
 */
using System.Runtime.Serialization;

namespace ValmeTec.Phone.FinanceServices.Models
{
    [DataContract]
    public class MarketIndexData
    {
        [DataMember(Name = "idx", EmitDefaultValue = false)]
        public string Index { get; set; }

        [DataMember(Name = "idxFull", EmitDefaultValue = false)]
        public string IndexComplete { get; set; }

        [DataMember(Name = "nm", EmitDefaultValue = false)]
        public string Name { get; set; }

        [DataMember(Name = "lvl", EmitDefaultValue = false)]
        public double? Level { get; set; }

        [DataMember(Name = "ch", EmitDefaultValue = false)]
        public double? Change { get; set; }

        [DataMember(Name = "chp", EmitDefaultValue = false)]
        public double? ChangePercent { get; set; }

        [DataMember(Name = "cntry", EmitDefaultValue = false)]
        public string Country { get; set; }

        [IgnoreDataMember]
        public string Region { get; set; }

        [IgnoreDataMember]
        public int Order { get; set; }

        /// <summary>
        /// Serialized as the opn member; with EmitDefaultValue = false it is omitted when it holds
        /// the default value of MarketOpenStatus.
        /// </summary>
        [DataMember(Name = "opn", EmitDefaultValue = false)]
        public MarketOpenStatus MarketStatus { get; set; }

        /// <summary>
        /// Copies the fields one by one, including the ignored Region and Order, so in-memory
        /// values survive the copy; MarketStatus is assigned directly and is shared if its type is
        /// a reference type.
        /// </summary>
        public MarketIndexData copy()
        {
            MarketIndexData newData = new MarketIndexData();
            newData.Index = Index;
            newData.Name = Name;
            newData.Level = Level;
            newData.Change = Change;
            newData.ChangePercent = ChangePercent;
            newData.Country = Country;
            newData.Region = Region;
            newData.Order = Order;
            newData.MarketStatus = MarketStatus;
            return newData;
        }
    }
}
