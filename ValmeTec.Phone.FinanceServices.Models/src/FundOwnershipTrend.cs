/*
 * Data-contract model pairing four string fields with an array of nested detail entries; each
 * member sets EmitDefaultValue = false, so any null value is left out of the serialized output.
 */
using System.Runtime.Serialization;

namespace ValmeTec.Phone.FinanceServices.Models
{
    [DataContract]
    public class FundOwnershipTrend
    {
        [DataMember(EmitDefaultValue = false)]
        public string Eeq { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Ert { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Tkr { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Sec { get; set; }

        /// <summary>
        /// A null array leaves the whole member out of the output, and each entry's nullable Rt and
        /// ChP are likewise dropped when null.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public FundOwnershipTrendDetails[] Fot { get; set; }
        [DataContract]
        public class FundOwnershipTrendDetails
        {
            [DataMember(EmitDefaultValue = false)]
            public string Tf { get; set; }

            [DataMember(EmitDefaultValue = false)]
            public int? Rt { get; set; }

            [DataMember(EmitDefaultValue = false)]
            public double? ChP { get; set; }
        }
    }
}
