using System.Runtime.Serialization;

namespace Microsoft.AppEx.Sports.Schemas.Sports
{
    /// <summary>
    /// A league's id (a League name) and its display name.
    /// </summary>
    [DataContract]
    public sealed class LeagueMetaInfoSchema
    {
        [DataMember]
        public string LeagueName { get; set; }

        [DataMember]
        public string LeagueDisplayName { get; set; }
    }
}
