using System.Runtime.Serialization;

namespace Microsoft.AppEx.Sports.Schemas.Common
{
    /// <summary>
    /// One cluster of a page: its id (a league id on the scoreboard) and its name.
    /// </summary>
    [DataContract]
    public sealed class ClusterConfigSchema
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
