/*
 * Games reach the client in LeagueScheduleSchema.WeekSchedule, one entry per game. Scores, channel
 * and date-time are kept as the service's strings and are not parsed here, so an absent value
 * stays null.
 */
using System.Runtime.Serialization;

namespace Microsoft.AppEx.Sports.Schemas.League
{
    /// <summary>
    /// One game of a league schedule. The leading flags, league and hash are filled in by the
    /// client.
    /// </summary>
    [DataContract]
    public sealed class LeagueScheduleMatchInfo
    {
        [DataMember]
        public string Status { get; set; }

        [DataMember]
        public string GameCode { get; set; }

        [DataMember]
        public string GameDateTime { get; set; }

        [DataMember]
        public string ChannelInfo { get; set; }

        [DataMember]
        public string HomeTeamName { get; set; }

        [DataMember]
        public string HomeTeamScore { get; set; }

        [DataMember]
        public string VisitingTeamName { get; set; }

        [DataMember]
        public string VisitingTeamScore { get; set; }

        /// <summary>
        /// A bool missing from the reply reads as false, so both leading flags stay false until the
        /// client sets them.
        /// </summary>
        [DataMember]
        public bool HomeTeamLeading { get; set; }

        [DataMember]
        public bool VisitingTeamLeading { get; set; }

        [DataMember]
        public string League { get; set; }

        [DataMember]
        public long HashCode { get; set; }
    }
}
