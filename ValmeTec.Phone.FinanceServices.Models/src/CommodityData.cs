using System.Runtime.Serialization;
using ValmeTec.Phone.Common.ViewModels;
using System.Text;

namespace ValmeTec.Phone.FinanceServices.Models
{
    /// <summary>
    /// Data for commodity
    /// </summary>
    [DataContract]
    public class CommodityData : IIdentifierModel
    {
        /// <summary>
        /// Quote identifier
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// The real time instrument that represents the commodity in the system.
        /// </summary>
        [DataMember(Name = "ci", EmitDefaultValue = false)]
        public string CommodityInstrument { get; set; }

        /// <summary>
        /// Display name for the commodity
        /// </summary>
        [DataMember(Name = "Dn", EmitDefaultValue = false)]
        public string DisplayName { get; set; }
        /// <summary>
        /// Display name in english
        /// </summary>
        [DataMember(Name = "EnDn", EmitDefaultValue = false)]
        public string EnglishDisplayName { get; set; }
        /// <summary>
        /// Original display name for the commodity
        /// </summary>
        [IgnoreDataMember]
        public string ActualName { get; set; }

        /// <summary>
        /// Latest/current price on the instrument, the value is not normalized
        /// </summary>
        [DataMember(Name = "Lp", EmitDefaultValue = false)]
        public double? LastPrice { get; set; }

        /// <summary>
        /// Price change since the close of the previous day, the value is not normalized
        /// </summary>
        [DataMember(Name = "C", EmitDefaultValue = false)]
        public double? PriceChange { get; set; }

        /// <summary>
        /// Price change in percentage since the close of the previous day
        /// </summary>
        [DataMember(Name = "Cp", EmitDefaultValue = false)]
        public double? ChangePercentage { get; set; }

        /// <summary>
        /// Commodity category
        /// </summary>
        [DataMember(Name = "Cat", EmitDefaultValue = false)]
        public string Category { get; set; }

        /// <summary>
        /// Current month for the commodity.
        /// </summary>
        [DataMember(Name = "Cm", EmitDefaultValue = false)]
        public int? CurrentMonth { get; set; }

        /// <summary>
        /// Current year for the commodity.
        /// </summary>
        [DataMember(Name = "Cy", EmitDefaultValue = false)]
        public int? CurrentYear { get; set; }

        /// <summary>
        /// Performs a deep copy of the object 
        /// </summary>
        /// <returns></returns>
        public CommodityData copy() 
        {
            // Identifier is not copied. ActualName is copied even though it is not serialized.
            return new CommodityData() 
            { 
                CommodityInstrument = this.CommodityInstrument, 
                DisplayName = this.DisplayName, 
                EnglishDisplayName = this.EnglishDisplayName, 
                ActualName = this.ActualName,
                LastPrice = this.LastPrice, 
                PriceChange = this.PriceChange, 
                ChangePercentage = this.ChangePercentage, 
                Category = this.Category, 
                CurrentMonth = this.CurrentMonth, 
                CurrentYear = this.CurrentYear
            };
        }

        /// <summary>
        /// Formats the object as a string.
        /// </summary>
        /// <returns/>
        public override string ToString()
        {
            // Every field is written, including ActualName, which serialization ignores.
            StringBuilder sb = new StringBuilder();
            sb.Append(base.ToString() + ": ");
            sb.Append("CommodityInstrument: " + this.CommodityInstrument + ": ");
            sb.Append("DisplayName: " + this.DisplayName + ": ");
            sb.Append("ActualName: " + this.ActualName + ": ");
            sb.Append("LastPrice: " + this.LastPrice + ": ");
            sb.Append("PriceChange: " + this.PriceChange + ": ");
            sb.Append("ChangePercentage: " + this.ChangePercentage + ": ");
            sb.Append("CurrentMonth: " + this.CurrentMonth + ": ");
            sb.Append("CurrentYear: " + this.CurrentYear + ": ");
            sb.Append("Category: " + this.Category + ": ");
            return sb.ToString();
        }
    }
}
