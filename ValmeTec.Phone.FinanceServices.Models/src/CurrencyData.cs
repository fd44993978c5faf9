/*
 * Bundles the currency flat-rate list, cross-rate list and converter metadata into one container
 * with no logic of its own.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValmeTec.Phone.FinanceServices.Models
{    
    /// <summary>
    /// Represents Currency data.
    /// </summary>
    public class CurrencyData
    {
        public List<CurrencyFlatRateData> Cfr { get; set; }

        public List<CurrencyCrossRatesData> Ccrd { get; set; }

        public CurrencyConvertorData Ccd { get; set; }

    }
}
