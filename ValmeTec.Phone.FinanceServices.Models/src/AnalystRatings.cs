using System.Runtime.Serialization;
namespace ValmeTec.Phone.FinanceServices.Models
{
    /// <summary>
    /// Data for analyst ratings data
    /// </summary>
    [DataContract]
    public class AnalystRatings
    {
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
        /// Growth
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Gr { get; set; }

        /// <summary>
        /// Profitability
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Pr { get; set; }

        /// <summary>
        /// Consensus
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Cr { get; set; }

        /// <summary>
        /// Link to the web page 
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Lnk { get; set; }

        /// <summary>
        /// retrieves analyst facts and rating
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Rp { get; set; }

    }
}
