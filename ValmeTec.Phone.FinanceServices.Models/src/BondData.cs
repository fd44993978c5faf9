using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ValmeTec.Phone.FinanceServices.Models
{
    /// <summary>
    /// Data for bond, it is the full/detail quote for bonds.
    /// </summary>
    [DataContract]
    public class BondData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BondData"/> class.
        /// </summary>
        public BondData()
        {
            // The data contract serializer does not run constructors. A deserialized instance
            // therefore has a null Data when the payload omits it.
            Data = new List<BondDetailData>();
        }

        /// <summary>
        /// Bond name.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Dn { get; set; }
        /// <summary>
        /// Name of the instrument
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string An { get; set; }

        /// <summary>
        /// Instrument type.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string T { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string St { get; set; }
        /// <summary>
        /// Original display name for the instrument
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Eeq { get; set; }
        /// <summary>
        /// The real time instrument that represents the currency/commodity/index in the system.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Ert { get; set; }

        /// <summary>
        /// Collection of <see cref="BondDetailData"/>.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public List<BondDetailData> Data { get; set; }

        /// <summary>
        /// BondDetailDataRealTime
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public List<BondDetailDataRealTime> BondDetailRealTime { get; set; }

        /// <summary>
        /// Custom hash code.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>. 
        ///   </returns>
        public override int GetHashCode()
        {
            // Keeps Object's reference-based hash code, so two instances with equal fields hash
            // differently.
            return base.GetHashCode();
        }

        /// <summary>
        /// Represents the stub for Bondingstore which would be used for data binding.
        /// </summary>
        [DataContract]
        public class BondDetailDataRealTime
        {
  
            /// <summary>
            /// value of Y , ToSN and YPct
            /// </summary>
            [DataMember(EmitDefaultValue = false)]
            public double? Y { get; set; }
            /// <summary>
            /// Formatted message indicating time of quote
            /// </summary>
            [DataMember(EmitDefaultValue = false)]
            public string Fm { get; set; }
            /// <summary>
            /// Time of Quote T
            /// </summary>
            [DataMember(EmitDefaultValue = false)]
            public string T { get; set; }

            /// <summary>
            /// Copy the values
            /// </summary>
            /// <returns>brieft copy</returns>
            public BondDetailDataRealTime copy()
            {
                // A field-by-field copy. All fields are strings or nullable doubles, so the copy
                // shares no mutable state with the source.
                return new BondDetailDataRealTime() { Y = this.Y, Fm = this.Fm, T= this.T };
            }
        }
    }
}
