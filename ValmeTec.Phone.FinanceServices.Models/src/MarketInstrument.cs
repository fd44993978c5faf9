namespace ValmeTec.Phone.FinanceServices.Models
{
    /// <summary>
    /// This class represents model when project is working with index data
    /// </summary>
    public class MarketInstrument
    {
        public string Index { get; set; }

        public string IndexRealTime { get; set; }

        public string Name { get; set; }

        public string Country { get; set; }

        public string Region { get; set; }

        public int Order { get; set; }
    }
}
