/*
 * Carries revenue and profit figures in a data contract; every member has EmitDefaultValue set to
 * false, so null values are left out of the serialized output. Rap holds RevenueAndProfitsDetails
 * entries, whose figures are nullable so an absent value reads as null rather than zero.
 */
using System.Runtime.Serialization;

namespace ValmeTec.Phone.FinanceServices.Models
{
    [DataContract]
    public class RevenueAndProfits
    {
        [DataMember(EmitDefaultValue = false)]
        public string Eeq { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Ert { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Tkr { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Sec { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public RevenueAndProfitsDetails[] Rap { get; set; }

        /// <summary>
        /// Serialized names differ from the property names, for example Revenue travels as Rv and
        /// MonthNumber as MtNum.
        /// </summary>
        [DataContract]
        public class RevenueAndProfitsDetails
        {
            [DataMember(Name= "Rv", EmitDefaultValue = false)]
            public double? Revenue { get; set; }

            [DataMember(Name = "Ni", EmitDefaultValue = false)]
            public double? NetIncome { get; set; }

            [DataMember(Name = "Pm", EmitDefaultValue = false)]
            public double? ProfitMargin { get; set; }

            [DataMember(Name = "Mt", EmitDefaultValue = false)]
            public string Month { get; set; }

            [DataMember(Name = "MtNum", EmitDefaultValue = false)]
            public int? MonthNumber { get; set; }

            [DataMember(Name = "Yr", EmitDefaultValue = false)]
            public int? Year { get; set; }
        }
    }
}
