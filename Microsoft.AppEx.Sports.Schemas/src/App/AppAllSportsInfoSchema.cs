using System.Collections.Generic;
using System.Runtime.Serialization;
using Microsoft.AppEx.Sports.Schemas.Sports;

namespace Microsoft.AppEx.Sports.Schemas.App
{
    /// <summary>
    /// The all-sports configuration: the leagues and sports the service covers and the leagues a
    /// new user starts with.
    /// </summary>
    [DataContract]
    public sealed class AppAllSportsInfoSchema
    {
        [DataMember]
        public IList<LeagueMetaInfoSchema> LeaguesInfo { get; set; }

        [DataMember]
        public IList<SportMetaInfoSchema> SportsInfo { get; set; }

        [DataMember]
        public IList<string> DefaultLeagues { get; set; }

        [DataMember]
        public long HashCode { get; set; }
    }
}
