/*
 * Collection kinds for teams, players and leagues, plus lowercase none.
 */
namespace ValmeTec.Sports.Services.TypeDefs
{
    public enum SportsEntityCollectionType
    {
        MyTeams,
        MyPlayers,
        MyLeagues,
        none
    }
}
