/*
 * One team's standing, carried inside a LeagueFavoriteTeamsDataSchema list that can arrive as a
 * scenario answer's Response. The data contract serializer reads each DataMember under its
 * property name. A member missing from the reply is left null, or 0 for HashCode.
 */
using System.Runtime.Serialization;

namespace Microsoft.AppEx.Sports.Schemas.League
{
    /// <summary>
    /// One favourite team's record, rank and streak, as text.
    /// </summary>
    [DataContract]
    public sealed class FavoriteTeamInfo
    {
        /// <summary>
        /// Localid's lower-case "id" is the name this member is read under, so renaming the
        /// property changes what the reply must contain.
        /// </summary>
        [DataMember]
        public string Localid { get; set; }

        [DataMember]
        public string FullTeamName { get; set; }

        [DataMember]
        public string Wins { get; set; }

        [DataMember]
        public string Losses { get; set; }

        [DataMember]
        public string Ties { get; set; }

        [DataMember]
        public string OverTimeLosses { get; set; }

        [DataMember]
        public string TotalPoints { get; set; }

        [DataMember]
        public string DivisionName { get; set; }

        [DataMember]
        public string DivisionRank { get; set; }

        [DataMember]
        public string OverallRank { get; set; }

        [DataMember]
        public string StreakKind { get; set; }

        [DataMember]
        public string StreakGames { get; set; }

        [DataMember]
        public string ImageUrl { get; set; }

        [DataMember]
        public long HashCode { get; set; }
    }
}
