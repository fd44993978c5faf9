/*
 * MLB stat field keys, mostly paired American and National variants, plus lowercase and default_
 * entries.
 */
namespace ValmeTec.Sports.Services.TypeDefs
{
    public enum MlbStatMappedFields
    {
        ALdefault_1, NLdefault_1, ALdefault_2, NLdefault_2, AmericanWins, NationalWins, AmericanERA, NationalERA, AmericanSTO, NationalSTO, AmericanBA, NationalBA, AmericanRBI, NationalRBI, AmericanHR, NationalHR, runsbattedin, default_2, homeruns, Wins, default_1, pitcherstrikeouts
    }
}
