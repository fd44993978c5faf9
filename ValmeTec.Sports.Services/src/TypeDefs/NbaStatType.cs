/*
 * NBA per-game stat kinds in lowercase, after two default_ entries.
 */
namespace ValmeTec.Sports.Services.TypeDefs
{
    public enum NbaStatType
    {
        default_1,
        default_2,
        reboundspergame,
        pointspergame,
        assistspergame,
        stealspergame,
        blockspergame,
        fieldgoalpercentagepergame
    }
}
