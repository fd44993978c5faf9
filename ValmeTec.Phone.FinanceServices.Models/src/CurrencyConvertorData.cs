using System;
namespace ValmeTec.Phone.FinanceServices.Models
{
    /// <summary>
    /// Metdata for currency convertor
    /// </summary>
    public class CurrencyConvertorData
    {
        /// <summary>
        /// Currency details array
        /// </summary>
        public CurrencyDetailsData[] Cdl { get; set; }
        /// <summary>
        /// Cross reference array
        /// </summary>
        public Double[][] Cr { get; set; }
        /// <summary>
        /// Two entries are equal when their Cur codes match, compared case-sensitively. The other
        /// fields do not count.
        /// </summary>
        public class CurrencyDetailsData : IEquatable<CurrencyDetailsData>
        {
            /// <summary>
            /// Country name
            /// </summary>
            public string Nm { get; set; }
            /// <summary>
            /// Country alphnumeric code
            /// </summary>
            public string Ctry { get; set; }
            /// <summary>
            /// Currency alphanumeric code
            /// </summary>
            public string Cur { get; set; }
            /// <summary>
            /// Currency symbol code
            /// </summary>
            public string Sym { get; set; }
            /// <summary>
            /// Currency name
            /// </summary>
            public string CurrencyName { get; set; }

            /// <summary>
            /// These are plain fields rather than properties.
            /// </summary>
            public string localizedCountry;
            public string localizedCurrency;

            public bool Equals(CurrencyDetailsData other)
            {
                return this.Cur.Equals(other.Cur);
            }
        }
    }
}
