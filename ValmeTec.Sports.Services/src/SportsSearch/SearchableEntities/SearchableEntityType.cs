/*
 * The three entity kinds a search covers: League, Team, Player.
 */
namespace ValmeTec.Sports.Services.SportsSearch.SearchableEntities
{
    public enum SearchableEntityType
    {
        League,
        Team,
        Player
    }
}
