/*
 * Soccer tiers zero to six, whose integer values match their numbers, then None as 7.
 */
namespace ValmeTec.Sports.Services.TypeDefs
{
    public enum SoccerTier
    {
        soccerTier0, soccerTier1, soccerTier2, soccerTier3, soccerTier4, soccerTier5, soccerTier6, None
    }
}
