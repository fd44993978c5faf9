using System.Runtime.Serialization;

namespace ValmeTec.Phone.FinanceServices.Models
{
    /// <summary>
    /// Cross rates of a currency (CurrencyData.Ccrd), beside its flat rates. Nothing reads its
    /// members, so none are declared.
    /// </summary>
    [DataContract]
    public class CurrencyCrossRatesData
    {
    }
}
