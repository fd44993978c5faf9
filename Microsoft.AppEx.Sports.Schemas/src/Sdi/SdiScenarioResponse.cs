using System.Runtime.Serialization;
using Microsoft.AppEx.Sports.Schemas.App;
using Microsoft.AppEx.Sports.Schemas.Common;
using Microsoft.AppEx.Sports.Schemas.League;
using Microsoft.AppEx.Sports.Schemas.News;
using Microsoft.AppEx.Sports.Schemas.TypeDefs;

namespace Microsoft.AppEx.Sports.Schemas.Sdi
{
    /// <summary>
    /// One scenario's answer for a league ("news" for any league). Response is the scenario's
    /// schema; its JSON object names its type with "__type" ("PageSchema:#Microsoft.AppEx.Sports.Schemas.Common").
    /// </summary>
    [DataContract]
    [KnownType(typeof(AppAllSportsInfoSchema))]
    [KnownType(typeof(PageSchema))]
    [KnownType(typeof(LeagueRosterSchema))]
    [KnownType(typeof(LeagueFavoriteTeamsDataSchema))]
    [KnownType(typeof(LeagueScheduleSchema))]
    [KnownType(typeof(LeadingEntitiesType))]
    [KnownType(typeof(NewsResponse))]
    public sealed class SdiScenarioResponse
    {
        [DataMember]
        public string League { get; set; }

        [DataMember]
        public object Response { get; set; }
    }
}
