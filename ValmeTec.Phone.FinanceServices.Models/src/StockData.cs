/*
 * Models a quoted instrument for data contract serialization under short keys, with FullStockData
 * extending it by session, pre- and post-trade and locale fields. Null members are omitted from
 * output, and the nullable numbers keep a missing quote distinct from zero. FullRTInstrument joins
 * ExchangeId1, SecurityType and Symbol with dots, and FullInstrument starts from that string and
 * appends exchange and equity symbol parts depending on SecurityType. Both ToString overrides
 * build a diagnostic line of label and value pairs, the derived one appending its fields after the
 * base output.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using ValmeTec.Phone.Common.ViewModels;
using System.Diagnostics.CodeAnalysis;

namespace ValmeTec.Phone.FinanceServices.Models
{
    /// <summary>
    /// Identifier and MoversCategory carry no DataMember and the computed instrument strings are
    /// marked IgnoreDataMember, so none of them is part of the serialized form.
    /// </summary>
    [DataContract]
    public class StockData : IIdentifierModel
    {
        public string Identifier { get; set; }

        public string MoversCategory { get; set; }

        [DataMember(Name = "Sym", EmitDefaultValue = false)]
        public string Symbol { get; set; }
		
		[DataMember(Name = "Cmp", EmitDefaultValue = false)]
        public string CompanyName { get; set; }		

        [DataMember(Name = "Lp", EmitDefaultValue = false)]
        public double? LastPrice { get; set; }

        [DataMember(Name = "Lt", EmitDefaultValue = false)]
        public string LastUpdatedTime { get; set; }

        [DataMember(Name = "Ch", EmitDefaultValue = false)]
        public double? Change { get; set; }

        [DataMember(Name = "Chp", EmitDefaultValue = false)]
        public double? ChangePercent { get; set; }

        [DataMember(Name = "E1", EmitDefaultValue = false)]
        public string ExchangeId1 { get; set; }
        
        [DataMember(Name = "E2", EmitDefaultValue = false)]
        public string ExchangeId2 { get; set; }

        [DataMember(Name = "ExSn", EmitDefaultValue = false)]
        public string ExchangeShortName { get; set; }

        [DataMember(Name = "Pid", EmitDefaultValue = false)]
        public string PerformanceID { get; set; }

        [DataMember(Name = "St", EmitDefaultValue = false)]
        public string SecurityType { get; set; }

        [DataMember(Name = "Eqsm", EmitDefaultValue = false)]
        public string EquitySymbol { get; set; }
        
        [DataMember(Name = "Eqx", EmitDefaultValue = false)]
        public string EquityExchangeId { get; set; }

        [DataMember(Name = "V", EmitDefaultValue = false)]
        public double? Volume { get; set; }


        [DataMember(Name = "Typ", EmitDefaultValue = false)]
        public string Type { get; set; }        


        [DataMember(Name = "It", EmitDefaultValue = false)]
        public string InstrumentType { get; set; }

        [DataMember(Name = "Ld", EmitDefaultValue = false)]
        public string LastUpdatedDate { get; set; }

        [DataMember(Name = "cmpLang", EmitDefaultValue = false)]
        public LanguageValueCollection CompanyNameInLanguages { get; set; }

        [DataMember(Name = "Dh", EmitDefaultValue = false)]
        public double? DayHighPrice { get; set; }

        [DataMember(Name = "Dl", EmitDefaultValue = false)]
        public double? DayLowPrice { get; set; }

        [DataMember(Name = "Yh", EmitDefaultValue = false)]
        public double? YearHighPrice { get; set; }

        [DataMember(Name = "Yl", EmitDefaultValue = false)]
        public double? YearLowPrice { get; set; }

        [DataMember(Name = "avgV", EmitDefaultValue = false)]
        public double? AverageVolume { get; set; }

        [DataMember(Name = "Cts", EmitDefaultValue = false)]
        public int? ConstituentCount { get; set; }


        /// <summary>
        /// Explicitly excluded from serialization, so it stays null after deserializing unless set
        /// in code.
        /// </summary>
        [IgnoreDataMember]
        public string LanguageCode { get; set; }

        [DataMember(Name="Mc", EmitDefaultValue = false)]
        public double? MarketCap { get; set; }

        [DataMember(Name="Eps", EmitDefaultValue = false)]
        public double? EarningsPerShare { get; set; }

        [DataMember(Name="Pe", EmitDefaultValue = false)]
        public double? PERatio { get; set; }

        [DataMember(Name="Dy", EmitDefaultValue = false)]
        public double? DividendYield { get; set; }

        [DataMember(Name="PtB", EmitDefaultValue = false)]
        public double? PriceToBook { get; set; }

        [DataMember(Name="Rm", EmitDefaultValue = false)]
        public double? ReturnMonth { get; set; }

        [DataMember(Name="Ry", EmitDefaultValue = false)]
        public double? ReturnYear { get; set; }

        [DataMember(Name = "Beta", EmitDefaultValue = false)]
        public double? Beta { get; set; }

        [DataMember(Name = "Sec", EmitDefaultValue = false)]
        public string Sector { get; set; }

        [DataMember(Name = "Ind", EmitDefaultValue = false)]
        public string Industry { get; set; }

        [DataMember(Name = "FpEPS", EmitDefaultValue = false)]
        public double? ForwardPriceToEPS { get; set; }

        /// <summary>
        /// Requires SecurityType to be non-null, and Symbol as well when SecurityType is "10",
        /// because Equals is called on them and a null throws NullReferenceException. Only type "1"
        /// with a non-empty ExchangeId2, type "10" when Symbol differs from EquitySymbol, and types
        /// "8" and "17" can get a suffix; every other type returns FullRTInstrument unchanged.
        /// </summary>
        [IgnoreDataMember]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public string FullInstrument
        {
            get
            {
                var stockSymbol = new StringBuilder();
                stockSymbol.Append(this.FullRTInstrument);

                // Example with ExchangeId1 "A", ExchangeId2 "B", Symbol "S" and EquitySymbol "Q":
                // type "1" gives "A.1.S.B.Q", and type "10" gives "A.10.S.A.Q" because that type
                // reuses ExchangeId1. A type "1" with an empty ExchangeId2 matches neither branch
                // and stays "A.1.S".
                if ((this.SecurityType.Equals("1") && !string.IsNullOrEmpty(this.ExchangeId2))
                     ||(this.SecurityType.Equals("10") && !this.Symbol.Equals(this.EquitySymbol)))
                {
                    stockSymbol.Append(".");
                    // Type "10" repeats ExchangeId1 here; type "1" uses ExchangeId2, which the
                    // condition above has already checked is non-empty.
                    stockSymbol.Append(this.SecurityType.Equals("10") ? this.ExchangeId1 : this.ExchangeId2);

                    // For type "10" the outer test already ensured EquitySymbol differs from
                    // Symbol, so this only filters out a null or empty EquitySymbol; with
                    // EquitySymbol null the example above ends as "A.10.S.A".
                    if (!string.IsNullOrEmpty(this.EquitySymbol) && !this.EquitySymbol.Equals(this.Symbol))
                    {
                        stockSymbol.Append(".");
                        stockSymbol.Append(this.EquitySymbol);
                    }
                }
                else if (this.SecurityType.Equals("8") || this.SecurityType.Equals("17"))
                {
                    if (!string.IsNullOrEmpty(this.ExchangeId2))
                    {
                        stockSymbol.Append(".");
                        stockSymbol.Append(this.ExchangeId2);

                        if (!string.IsNullOrEmpty(this.EquitySymbol) && !this.EquitySymbol.Equals(this.Symbol))
                        {
                            stockSymbol.Append(".");
                            stockSymbol.Append(this.EquitySymbol);
                        }
                    }
                }
                return stockSymbol.ToString();
            }
        }

        /// <summary>
        /// Plain concatenation turns a null part into an empty one, so a null SecurityType yields
        /// "A..S" here instead of throwing.
        /// </summary>
        [IgnoreDataMember]
        public string FullRTInstrument
        {
            get { return this.ExchangeId1 + "." + this.SecurityType + "." + this.Symbol; }
        }

        /// <summary>
        /// Starts with object.ToString, which gives the runtime type name, then adds label and
        /// value pairs each ending in ": "; a null nullable number prints as empty. It reads
        /// FullInstrument, so it throws under the same null conditions.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(base.ToString() + ": ");
            sb.Append("FullInstrument: " + FullInstrument + ": ");
            sb.Append("LastPrice: " + LastPrice + ": ");
            sb.Append("LastUpdatedTime: " + LastUpdatedTime + ": ");
            sb.Append("Change: " + Change + ": ");
            sb.Append("ChangePercent: " + ChangePercent + ": ");
            sb.Append("Volume: " + Volume + ": ");
            sb.Append("Type: " + Type + ": ");
            sb.Append("LastUpdatedDate: " + LastUpdatedDate + ": ");
            sb.Append("DayHighPrice: " + DayHighPrice + ": ");
            sb.Append("DayLowPrice: " + DayLowPrice + ": ");
            sb.Append("YearHighPrice: " + YearHighPrice + ": ");
            sb.Append("YearLowPrice: " + YearLowPrice + ": ");
            sb.Append("AverageVolume: " + AverageVolume + ": ");
            sb.Append("MarketCap: " + MarketCap + ": ");
            sb.Append("EarningsPerShare: " + EarningsPerShare + ": ");
            sb.Append("PERatio: " + PERatio + ": ");
            sb.Append("DividendYield: " + DividendYield + ": ");
            sb.Append("PriceToBook: " + PriceToBook + ": ");
            sb.Append("ReturnMonth: " + ReturnMonth + ": ");
            sb.Append("ReturnYear: " + ReturnYear + ": ");

            return sb.ToString();
        }

    }


    /// <summary>
    /// Extends StockData with opening and previous close prices, exchange name, market and trade
    /// status, pre- and post-trade figures, time zone, UTC offset, one-year return and country,
    /// each under its own short key.
    /// </summary>
    [DataContract]
    public class FullStockData : StockData
    {
        [DataMember(Name = "Op", EmitDefaultValue = false)]
        public double? OpeningPrice { get; set; }

        [DataMember(Name = "Pp", EmitDefaultValue = false)]
        public double? PreviousClosePrice { get; set; }

        [DataMember(Name = "Vp", EmitDefaultValue = false)]
        public double? VolumePercentage { get; set; } 

        [DataMember(Name = "Ex", EmitDefaultValue = false)]
        public string ExchangeName { get; set; }  

        /// <summary>
        /// MarketStatus and StockTradeStatus use their own types and, like the other members, are
        /// omitted from output when they hold their default value.
        /// </summary>
        [DataMember(Name = "Opn", EmitDefaultValue = false)]
        public MarketOpenStatus MarketStatus { get; set; }

        [DataMember(Name = "trSts", EmitDefaultValue = false)]
        public StockTradeStatus StockTradeStatus { get; set; }

        [DataMember(Name = "pre", EmitDefaultValue = false)]
        public double? PreTradeValue { get; set; }

        [DataMember(Name = "post", EmitDefaultValue = false)]
        public double? PostTradeValue { get; set; }

        [DataMember(Name = "preCh", EmitDefaultValue = false)]
        public double? PreTradeChange { get; set; }

        [DataMember(Name = "preChp", EmitDefaultValue = false)]
        public double? PreTradeChangePercentage { get; set; }

        [DataMember(Name = "postCh", EmitDefaultValue = false)]
        public double? PostTradeChange { get; set; }

        [DataMember(Name = "postChp", EmitDefaultValue = false)]
        public double? PostTradeChangePercentage { get; set; } 

        [DataMember(Name = "tz", EmitDefaultValue = false)]
        public string TimezoneStr { get; set; }

        [DataMember(Name = "utcOff", EmitDefaultValue = false)]
        public string UTCOffset { get; set; }

        [DataMember(Name = "yrr", EmitDefaultValue = false)]
        public double? OneYearReturnPercentage { get; set; }

        [DataMember(Name = "cntry", EmitDefaultValue = false)]
        public string Country { get; set; }

        /// <summary>
        /// Appends its own label and value pairs after the full base output, so the result also
        /// contains every StockData field and inherits the FullInstrument null precondition.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(base.ToString() + ": ");
            sb.Append("OpeningPrice: " + OpeningPrice + ": ");
            sb.Append("PreviousClosePrice: " + PreviousClosePrice + ": ");
            sb.Append("VolumePercentage: " + VolumePercentage + ": ");
            sb.Append("ExchangeName: " + ExchangeName + ": ");
            sb.Append("PreTradeValue: " + PreTradeValue + ": ");
            sb.Append("PostTradeValue: " + PostTradeValue + ": ");
            sb.Append("PreTradeChange: " + PreTradeChange + ": ");
            sb.Append("PreTradeChangePercentage: " + PreTradeChangePercentage + ": ");
            sb.Append("PostTradeChange: " + PostTradeChange + ": ");
            sb.Append("PostTradeChangePercentage: " + PostTradeChangePercentage + ": ");
            sb.Append("TimezoneStr: " + TimezoneStr + ": ");
            sb.Append("UTCOffset: " + UTCOffset + ": ");
            sb.Append("OneYearReturnPercentage: " + OneYearReturnPercentage + ": ");
            sb.Append("Country: " + Country + ": ");

            return sb.ToString();
        }


    }
}
