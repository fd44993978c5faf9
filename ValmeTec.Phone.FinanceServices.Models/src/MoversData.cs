using System.Runtime.Serialization;

namespace ValmeTec.Phone.FinanceServices.Models
{
    /// <summary>
    /// The movers of an index or of the day (IndexDetails "Mvs", IndexItem.Mvs, TodayEquity.Mov).
    /// Nothing reads its members, so none are declared; the serializer skips what the feed holds.
    /// </summary>
    [DataContract]
    public class MoversData
    {
    }
}
