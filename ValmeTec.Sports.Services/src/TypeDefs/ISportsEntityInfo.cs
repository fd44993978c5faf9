/*
 * Contract for a schema object identified by an entity id, its League and its SportsEntityType.
 */
using Microsoft.AppEx.Sports.Schemas;
using Microsoft.AppEx.Sports.SportsEnums;

namespace ValmeTec.Sports.Services.TypeDefs
{
    public interface ISportsEntityInfo : IBaseSchema
    {
        string EntityId { get; }
        League EntityLeague { get; }
        SportsEntityType EntityType { get; }
    }
}
