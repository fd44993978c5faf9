/*
 * Plain model of four string fields plus a StockData reference, Td, with no serialization
 * attributes.
 */
namespace ValmeTec.Phone.FinanceServices.Models
{
    public class ImageData
    {
        public string Iurl { get; set; }

        public string Ihl { get; set; }

        public string Hurl { get; set; }

        public string Abs { get; set; }

        public StockData Td { get; set; }
    }
}
