/*
 * Sports entity kinds including Match and Today, with Unknown last.
 */
namespace ValmeTec.Sports.Services.TypeDefs
{
    public enum SportsEntityType
    {
        Team,
        Player,
        League,
        Match,
        Today,
        Unknown
    }
}
