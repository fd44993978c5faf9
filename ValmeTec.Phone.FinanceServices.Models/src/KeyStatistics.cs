/*
 * Data-contract model of a company's key statistics, serialized under short names; every member
 * sets EmitDefaultValue = false, so each null string or nullable double is dropped from the output
 * rather than written as null.
 */
using System.Runtime.Serialization;

namespace ValmeTec.Phone.FinanceServices.Models
{
    [DataContract]
    public class KeyStatistics
    {
        [DataMember(Name = "Nm", EmitDefaultValue = false)]
        public string Name { get; set; }

        /// <summary>
        /// No member applies scaling, rounding or range checks; values are stored and serialized
        /// exactly as set.
        /// </summary>
        [DataMember(Name = "Sp", EmitDefaultValue = false)]
        public double? StockPrice { get; set; }

        [DataMember(Name = "Mc", EmitDefaultValue = false)]
        public double? MarketCap { get; set; }

        [DataMember(Name = "Rw", EmitDefaultValue = false)]
        public double? ReturnWeek { get; set; }

        [DataMember(Name = "Rm", EmitDefaultValue = false)]
        public double? ReturnMonth { get; set; }

        [DataMember(Name = "Ry", EmitDefaultValue = false)]
        public double? ReturnYear { get; set; }

        [DataMember(Name = "Pe", EmitDefaultValue = false)]
        public double? PeRatio { get; set; }

        [DataMember(Name = "Dy", EmitDefaultValue = false)]
        public double? DividendYieldPercentage { get; set; }

        /// <summary>
        /// AnalystRatings is kept as a string rather than a number, so it is serialized as text.
        /// </summary>
        [DataMember(Name = "Ar", EmitDefaultValue = false)]
        public string AnalystRatings { get; set; }

        /// <summary>
        /// This member keeps the short name De both as the property and as the serialized name.
        /// </summary>
        [DataMember(Name = "De", EmitDefaultValue = false)]
        public double? De { get; set; }

        [DataMember(Name = "Nmp", EmitDefaultValue = false)]
        public double? NetMarginPercentage { get; set; }

        [DataMember(Name = "Roe", EmitDefaultValue = false)]
        public double? ReturnOnEquity { get; set; }

        [DataMember(Name = "Eps", EmitDefaultValue = false)]
        public double? EarningsPerShare { get; set; }

        /// <summary>
        /// Name, AnalystRatings and this member are the only strings; every other statistic is a
        /// nullable double.
        /// </summary>
        [DataMember(Name = "Eeq", EmitDefaultValue = false)]
        public string ExchangeEquity { get; set; }

        [DataMember(Name = "Roa", EmitDefaultValue = false)]
        public double? RoaTTM { get; set; }

        [DataMember(Name = "FpEPS", EmitDefaultValue = false)]
        public double? ForwardPriceToEPS { get; set; }

        [DataMember(Name = "PtS", EmitDefaultValue = false)]
        public double? PriceToSales { get; set; }

        [DataMember(Name = "PtB", EmitDefaultValue = false)]
        public double? PriceToBook { get; set; }

        /// <summary>
        /// Serialized as Rv5YrGrth; with EmitDefaultValue = false a null value is omitted, but 0.0
        /// is still written because it is not the default for double?.
        /// </summary>
        [DataMember(Name = "Rv5YrGrth", EmitDefaultValue = false)]
        public double? Revenue5YearGrowth { get; set; }

        [DataMember(Name = "Beta", EmitDefaultValue = false)]
        public double? Beta { get; set; }
    }
}
