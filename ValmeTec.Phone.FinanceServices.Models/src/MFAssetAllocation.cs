using System.Runtime.Serialization;

namespace ValmeTec.Phone.FinanceServices.Models
{
    /// <summary>
    /// A fund's asset allocation (FundBasicData.Ahld). Nothing reads its members, so none are
    /// declared.
    /// </summary>
    [DataContract]
    public class MFAssetAllocation
    {
    }
}
