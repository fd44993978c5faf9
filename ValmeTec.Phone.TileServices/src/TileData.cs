/*
 * Carries one tile's display values as plain strings. The generators show them as given, and the
 * change percentage's leading sign picks the arrow.
 */
namespace ValmeTec.Phone.TileServices
{
    public class TileData
    {
        public string Date { get; set; }
        public string IndexName { get; set; }
        public string Change { get; set; }
        public string ChangePerc { get; set; }
        public string Ticker { get; set; }
        public string ImageUrl { get; set; }
    }
}
