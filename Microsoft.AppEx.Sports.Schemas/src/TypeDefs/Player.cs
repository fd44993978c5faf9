/*
 * A roster player with two ids, Id and GlobalId, like the TeamRoster that lists it; all four
 * members are strings.
 */
using System.Runtime.Serialization;

namespace Microsoft.AppEx.Sports.Schemas.TypeDefs
{
    /// <summary>
    /// A player in a team roster.
    /// </summary>
    [DataContract]
    public sealed class Player
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string GlobalId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string LastName { get; set; }
    }
}
