using System.Collections.Generic;
using System.Runtime.Serialization;
using System;
using System.Text;

namespace ValmeTec.Phone.FinanceServices.Models
{
    /// <summary>
    /// Data for history of an instrument
    /// </summary>
    [DataContract]
    public class ChartData
    {
        /// <summary>
        /// Start time
        /// </summary>
        [DataMember(Name = "St", EmitDefaultValue = false)]
        public DateTime? StartTime;

        /// <summary>
        /// End time
        /// </summary>
        [DataMember(Name = "Et", EmitDefaultValue = false)]
        public DateTime? EndTime;

        /// <summary>
        /// default constructor.
        /// </summary>
        public ChartData()
        {
            // The serializer skips constructors, so Series can be null after deserialization when
            // the payload omits it.
            Series = new List<DataPoint>();
        }

        /// <summary>
        /// Exchange dataservices use
        /// </summary>
        [DataMember(Name = "Ert", EmitDefaultValue = false)]
        public string ExchangeRealTime { get; set; }

        /// <summary>
        /// Exchange of the equity
        /// </summary>
        [DataMember(Name = "Eeq", EmitDefaultValue = false)]
        public string ExchangeEquity { get; set; }
        /// <summary>
        /// Security type
        /// </summary>
        [DataMember(Name = "SecType", EmitDefaultValue = false)]
        public string SecurityType { get; set; }

        /// <summary>
        /// Ticker symbol of the real time instrument that represents the index
        /// </summary>
        [DataMember(Name = "Tkr", EmitDefaultValue = false)]
        public string Ticker { get; set; }
        /// <summary>
        /// Ticker symbol of the equity instrument that represents the index
        /// </summary>
        [DataMember(Name = "EqTkr", EmitDefaultValue = false)]
        public string EquityTicker { get; set; }

        /// <summary>
        /// Gets or sets the chart type.
        /// </summary>
        /// <value>
        /// The type of the chart.
        /// </value>
        [DataMember(Name = "Ct", EmitDefaultValue = false)]
        public string ChartType { get; set; }

        /// <summary>
        /// Backup for the double
        /// </summary>
        [IgnoreDataMember]
        public double? yesterdayClosePriceDouble { get; set; }

        /// <summary>
        /// Yesterday close price
        /// </summary>
        [DataMember(Name = "Ycp", EmitDefaultValue = false)]
        public double? YesterdayClosePrice 
        {
            get
            {
                // With no explicit close, the first series price stands in. Example: Series[0].P =
                // 50 makes YesterdayClosePrice 50.
                if (yesterdayClosePriceDouble == null && Series != null && Series.Count > 0)
                {
                    return Series[0].P;
                }
                return yesterdayClosePriceDouble;
            }
            set
            {
                // Setting null brings back the fallback to the first series price.
                yesterdayClosePriceDouble = value;
            }
        }

        /// <summary>
        /// Full instrument id.
        /// </summary>
        [DataMember(Name = "Fi", EmitDefaultValue = false)]
        public string FullInstrument { get; set; }

        /// <summary>
        /// Gets or sets the series.
        /// </summary>
        /// <value>
        /// The series.
        /// </value>
        [DataMember(Name = "Series", EmitDefaultValue = false)]
        public List<DataPoint> Series { get; set; }

        /// <summary>
        /// Copies the data object; the series list is shared.
        /// </summary>
        /// <returns></returns>
        public ChartData Copy()
        {
            
            // Series is shared, not cloned. YesterdayClosePrice copies the resolved value, so a
            // fallback price becomes an explicit close in the copy.
            return new ChartData()
            {
                ExchangeRealTime = this.ExchangeRealTime,
                ExchangeEquity = this.ExchangeEquity,
                SecurityType = this.SecurityType,
                Ticker = this.Ticker,
                EquityTicker = this.EquityTicker,
                ChartType = this.ChartType,
                YesterdayClosePrice = this.YesterdayClosePrice,
                FullInstrument = this.FullInstrument,
                Series = this.Series,
                StartTime = this.StartTime,
                EndTime = this.EndTime
            };

        }
        
        
        /// <summary>
        /// Returns the cache string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(base.ToString() + ": ");
            sb.Append("FullInstrument: " + this.FullInstrument + ": ");
            sb.Append("ChartType: " + this.ChartType + ": ");
            sb.Append("YesterdayClosePrice: " + this.YesterdayClosePrice + ": ");
            sb.Append("StartTime: " + this.StartTime + ": ");
            sb.Append("EndTime: " + this.EndTime + ": ");
            // Each point is written using DataPoint's own ToString.
            sb.Append("Series: " + string.Join(",", this.Series ?? new List<DataPoint>()));
            return sb.ToString();
        }

       
    }
}
