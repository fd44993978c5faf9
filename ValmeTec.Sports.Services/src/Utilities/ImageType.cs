/*
 * Enumerates image kinds for Player, Team and League, with None as value 3.
 */
namespace ValmeTec.Sports.Services.Utilities
{
    public enum ImageType
    {
        Player,
        Team,
        League,
        None
    }
}
