/*
 * Data-contract model for one index with its constituents' StockData and movers data, serialized
 * as Idx, Cl and Mvs.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ValmeTec.Phone.Common.ViewModels;

namespace ValmeTec.Phone.FinanceServices.Models
{
    [DataContract]
    public class IndexDetails : IIdentifierModel
    {
        /// <summary>
        /// Identifier has no DataMember attribute, so the data contract serializer leaves it out.
        /// </summary>
        public string Identifier { get; set; }

        [DataMember(Name = "Idx", EmitDefaultValue = false)]
        public string Index { get; set; }

        [DataMember(Name = "Cl", EmitDefaultValue = false)]
        public List<StockData> ConstituentsList { get; set; }

        [DataMember(Name = "Mvs", EmitDefaultValue = false)]
        public MoversData MoversData { get; set; }
    }
}
