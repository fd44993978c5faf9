using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Microsoft.AppEx.Sports.Schemas.Sdi
{
    /// <summary>
    /// A sports service reply: one result per scenario asked for. A result is a scenario response
    /// (its JSON object names its type as "__type":"SdiScenarioResponse:#Microsoft.AppEx.Sports.Schemas.Sdi")
    /// or, for the search grammar, a string.
    /// </summary>
    [DataContract]
    [KnownType(typeof(SdiScenarioResponse))]
    public sealed class SdiResponse
    {
        [DataMember]
        public IList<object> Results { get; set; }
    }
}
