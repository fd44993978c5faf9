/*
 * Soccer stat field keys, led by default_1 and default_2.
 */
namespace ValmeTec.Sports.Services.TypeDefs
{
    public enum SoccerStatMappedFields
    {
        default_1, default_2, Goals, Assists, Saves, CleanSheet, YellowCards, RedCards
    }
}
