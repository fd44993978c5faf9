/*
 * Groups an ETF's detail data and chart data under one Identifier for IIdentifierModel.
 */
using ValmeTec.Phone.Common.ViewModels;

namespace ValmeTec.Phone.FinanceServices.Models
{
    public class ETFDetailsData : IIdentifierModel
    {
        public string Identifier { get; set; }

        public FullETFData etfDetailsData { get; set; }

        public ChartData etfChartData { get; set; }
    }
}
