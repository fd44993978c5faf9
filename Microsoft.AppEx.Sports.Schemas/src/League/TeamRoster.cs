using System.Collections.Generic;
using System.Runtime.Serialization;
using Microsoft.AppEx.Sports.Schemas.TypeDefs;

namespace Microsoft.AppEx.Sports.Schemas.League
{
    /// <summary>
    /// A team in a league roster: its id in the league, its id across leagues, its names and its
    /// players.
    /// </summary>
    [DataContract]
    public sealed class TeamRoster
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string GlobalId { get; set; }

        [DataMember]
        public string FullName { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public IList<Player> Players { get; set; }
    }
}
