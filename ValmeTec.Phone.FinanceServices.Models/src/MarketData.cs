/*
 * Three status enums for market sessions, trading phases and chart generation, each with Unknown
 * as the zero default.
 */
namespace ValmeTec.Phone.FinanceServices.Models
{
    public enum MarketOpenStatus
    {
        Unknown = 0,
        Open,
        Closed
    }

    public enum StockTradeStatus
    {
        Unknown = 0,
        PreTrading,
        PostTrading
    }

    public enum ChartGenerationStatus
    {
        Unknown = 0,
        Created,
        Reuse,
        BadData,
        CreationDelayNotExpired,
        CreationError
    }
}
