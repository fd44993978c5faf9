/*
 * Every member but HashCode is a string, so scores, dates, times and records arrive as the service
 * formats them and are never parsed here, and an absent one stays null. The serializer reads each
 * member under its property name, so renaming a property such as Tv or FoxMatchupPageUrl changes
 * the name the reply must use.
 */
using System.Runtime.Serialization;

namespace Microsoft.AppEx.Sports.Schemas.TypeDefs
{
    /// <summary>
    /// One game of a team's schedule, as text, seen from the team's side.
    /// </summary>
    [DataContract]
    public sealed class TeamScheduleInfo
    {
        [DataMember]
        public string TeamScore { get; set; }

        [DataMember]
        public string AtOrVs { get; set; }

        [DataMember]
        public string WinLoss { get; set; }

        [DataMember]
        public string OpponentScore { get; set; }

        [DataMember]
        public string OpponentTeamIcon { get; set; }

        [DataMember]
        public string OpponentTeamLocalId { get; set; }

        [DataMember]
        public string OpponentTeamRecord { get; set; }

        [DataMember]
        public string Status { get; set; }

        /// <summary>
        /// The game's time and date are kept apart, in GameTime and GameDate, as two separate
        /// strings.
        /// </summary>
        [DataMember]
        public string GameTime { get; set; }

        [DataMember]
        public string Tv { get; set; }

        [DataMember]
        public string GameScore { get; set; }

        [DataMember]
        public string GameCode { get; set; }

        [DataMember]
        public string GlobalGameId { get; set; }

        [DataMember]
        public string TeamLocalId { get; set; }

        [DataMember]
        public string TeamName { get; set; }

        [DataMember]
        public string OpponentTeamName { get; set; }

        [DataMember]
        public string GameDate { get; set; }

        [DataMember]
        public string TeamAndOpponentGameScore { get; set; }

        [DataMember]
        public string DisplayStatus { get; set; }

        [DataMember]
        public string FoxMatchupPageUrl { get; set; }

        [DataMember]
        public string ClickTarget { get; set; }

        [DataMember]
        public string FinalStateInfo { get; set; }

        /// <summary>
        /// HashCode is the only number in the contract; a reply without it leaves it 0.
        /// </summary>
        [DataMember]
        public long HashCode { get; set; }
    }
}
