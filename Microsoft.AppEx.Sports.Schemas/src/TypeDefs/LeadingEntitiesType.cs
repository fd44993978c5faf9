using System.Collections.Generic;
using System.Runtime.Serialization;
using Microsoft.AppEx.Sports.Schemas.Controls;

namespace Microsoft.AppEx.Sports.Schemas.TypeDefs
{
    /// <summary>
    /// The leaders of one stat, best first; a list control shows them.
    /// </summary>
    [DataContract]
    public sealed class LeadingEntitiesType : IViewControlSchema
    {
        [DataMember]
        public IList<LeadingEntityType> Entities { get; set; }
    }
}
