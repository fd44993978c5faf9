using System.Runtime.Serialization;

namespace ValmeTec.Phone.FinanceServices.Models
{
    /// <summary>
    /// A fund's holdings; FundBasicData.Hlds lists their data points. Nothing reads their members,
    /// so none are declared.
    /// </summary>
    [DataContract]
    public class MFHolding
    {
        [DataContract]
        public class MFHoldingDataPoint
        {
        }
    }
}
