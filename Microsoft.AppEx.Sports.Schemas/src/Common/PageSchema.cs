using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Microsoft.AppEx.Sports.Schemas.Common
{
    /// <summary>
    /// An entity or scoreboard page: its clusters in order.
    /// </summary>
    [DataContract]
    public sealed class PageSchema
    {
        [DataMember]
        public IList<ClusterConfigSchema> Clusters { get; set; }

        [DataMember]
        public long HashCode { get; set; }
    }
}
