/*
 * Pairs an identifier with an array of KeyStatistics; it has no serialization attributes or logic.
 */
using ValmeTec.Phone.Common;
using ValmeTec.Phone.Common.ViewModels;

namespace ValmeTec.Phone.FinanceServices.Models
{
    public class StockKeyStats : IIdentifierModel
    {
        public string Identifier { get; set; }

        public KeyStatistics[] Stat { get; set; }
    }
}
