/*
 * Pairs two arrays, Stks of StockData and MFs of MFFundTileData, as one watch list.
 */
namespace ValmeTec.Phone.FinanceServices.Models
{
    public class WatchListData
    {
        public StockData[] Stks { get; set; }

        public MFFundTileData[] MFs { get; set; }
    }
}
