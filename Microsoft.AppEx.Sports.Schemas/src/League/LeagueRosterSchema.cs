using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Microsoft.AppEx.Sports.Schemas.League
{
    /// <summary>
    /// A league's teams, each with its players when players were asked for.
    /// </summary>
    [DataContract]
    public sealed class LeagueRosterSchema
    {
        [DataMember]
        public IList<TeamRoster> Teams { get; set; }
    }
}
