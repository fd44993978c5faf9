using ValmeTec.Phone.FinanceServices.Models;

namespace ValmeTec.Phone.FinanceServices.Models
{
    /// <summary>
    /// Represents mutual fund details data
    /// </summary>
    public class MFDetailsData : ValmeTec.Phone.Common.ViewModels.IIdentifierModel
    {
        /// <summary>
        /// holds value of instrument
        /// </summary>
        public string Identifier { get; set; }


        /// <summary>
        /// holds value of mutual fund data
        /// </summary> 
        public FundBasicData mutualFundData { get; set; }
       

        /// <summary>
        /// holds value of chart data
        /// </summary>
        public ChartData chartData { get; set; }
    }
}
