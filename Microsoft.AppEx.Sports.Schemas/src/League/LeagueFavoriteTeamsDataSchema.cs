using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Microsoft.AppEx.Sports.Schemas.League
{
    /// <summary>
    /// The standing of the user's favourite teams in one league.
    /// </summary>
    [DataContract]
    public sealed class LeagueFavoriteTeamsDataSchema
    {
        [DataMember]
        public IList<FavoriteTeamInfo> FavoriteTeamsInfo { get; set; }
    }
}
