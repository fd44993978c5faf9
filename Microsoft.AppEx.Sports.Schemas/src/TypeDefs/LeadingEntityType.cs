using System.Runtime.Serialization;

namespace Microsoft.AppEx.Sports.Schemas.TypeDefs
{
    /// <summary>
    /// One leader of a stat; a blank rank is filled in from its place in the list.
    /// </summary>
    [DataContract]
    public sealed class LeadingEntityType
    {
        [DataMember]
        public string Rank { get; set; }
    }
}
