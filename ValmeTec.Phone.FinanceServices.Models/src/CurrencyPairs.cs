/*
 * Mutable pair of name and value strings; the parameterless constructor leaves both null until
 * set.
 */
namespace ValmeTec.Phone.FinanceServices.Models
{
    public class CurrencyPairs
    {
        public CurrencyPairs() {}

        public CurrencyPairs(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set;  }

        public string Value { get; set; }
    }
}
