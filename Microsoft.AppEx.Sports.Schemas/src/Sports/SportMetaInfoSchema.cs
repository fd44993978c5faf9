using System.Runtime.Serialization;

namespace Microsoft.AppEx.Sports.Schemas.Sports
{
    /// <summary>
    /// A sport's id (a Sport name) and its display name.
    /// </summary>
    [DataContract]
    public sealed class SportMetaInfoSchema
    {
        [DataMember]
        public string SportName { get; set; }

        [DataMember]
        public string SportDisplayName { get; set; }
    }
}
