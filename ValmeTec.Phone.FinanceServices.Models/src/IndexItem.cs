/*
 * Plain IIdentifierModel model pairing an index name with a StockData entry, MoversData and a
 * LocalName string, without serialization attributes.
 */
using ValmeTec.Phone.Common.ViewModels;

namespace ValmeTec.Phone.FinanceServices.Models
{
    public class IndexItem : IIdentifierModel
    {
        public string Identifier { get; set; }

        public StockData Cl { get; set; }

        public string Idx { get; set; }

        public MoversData Mvs { get; set; }

        public string LocalName { get; set; }
    }
}
