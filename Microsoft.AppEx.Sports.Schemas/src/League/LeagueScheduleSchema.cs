using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Microsoft.AppEx.Sports.Schemas.League
{
    /// <summary>
    /// A league's games for the current time frame (a week or a day).
    /// </summary>
    [DataContract]
    public sealed class LeagueScheduleSchema
    {
        [DataMember]
        public bool NoGameToday { get; set; }

        [DataMember]
        public bool HasLiveGame { get; set; }

        [DataMember]
        public IList<LeagueScheduleMatchInfo> WeekSchedule { get; set; }

        [DataMember]
        public int CurrentTimeFrame { get; set; }

        [DataMember]
        public int CurrentTimeFrameWindowFirstItemIndex { get; set; }

        [DataMember]
        public long TimeStamp { get; set; }
    }
}
