using System.Runtime.Serialization;

namespace ValmeTec.Phone.FinanceServices.Models
{
    [DataContract]
    public class CashReserves
    {
        public CashReserves()
        {
            
        }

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
        /// Security ticker symbol
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Tkr { get; set; }

        /// <summary>
        /// Security type
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Sec { get; set; }


        /// <summary>
        /// cashreserve Details
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public CashReservesDetails[] Cr { get; set; }


        /// <summary>
        /// One entry per year. Null Yr or Tc values are left out when serialized.
        /// </summary>
        [DataContract]
        public class CashReservesDetails
        {
            public CashReservesDetails()
            {
                
            }

            /// <summary>
            /// Year
            /// </summary>
            [DataMember(EmitDefaultValue = false)]
            public int? Yr { get; set; }

            /// <summary>
            /// Total cash
            /// </summary>
            [DataMember(EmitDefaultValue = false)]
            public double? Tc { get; set; }
        }

    
    }
    
}
