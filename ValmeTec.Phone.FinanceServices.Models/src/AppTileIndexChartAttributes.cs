namespace ValmeTec.Phone.FinanceServices.Models
{
    /// <summary>
    /// Attributes required for getting the chart for the app tile.
    /// </summary>
    public class AppTileIndexChartAttributes
    {
        /// <summary>
        /// Constructs the AppTileIndexChartAttributes.
        /// </summary>
        /// <param name="symbol">Symbol for which chart data needs to be shown on the app tile.</param>
        /// <param name="isEod">indicates whether it is eod chart or intraday chart</param>
        public AppTileIndexChartAttributes(string symbol, bool isEod)
        {
            // Both values are set only here and cannot change afterwards. IsEod true asks for an
            // end-of-day chart, false for an intraday one.
            Symbol = symbol;
            IsEod = isEod;
        }

        /// <summary>
        /// Stockmarket index name.
        /// </summary>
        public string Symbol { get; private set; }

        /// <summary>
        /// Identifies the chart type.
        /// </summary>
        public bool IsEod { get; private set; }
    }
}
