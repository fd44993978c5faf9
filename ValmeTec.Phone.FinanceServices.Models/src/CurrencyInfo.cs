/*
 * Plain public fields describing one currency and its country.
 */
namespace ValmeTec.Phone.FinanceServices.Models
{
    public class CurrencyInfo
    {
        public string country;

        public string currency;

        public string symbol;

        public string countryCode;
    }
}
