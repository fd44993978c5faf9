/*
 * Combines a FullStockData and a FundBasicData into one ETF record.
 */
namespace ValmeTec.Phone.FinanceServices.Models
{
    public class FullETFData
    {
        public FullStockData Rtdta { get; set; }

        public FundBasicData Eqdta { get; set; }
    }
}
