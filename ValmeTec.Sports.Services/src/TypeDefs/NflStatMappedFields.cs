/*
 * NFL stat field keys in mixed casing, led by default_1 and default_2.
 */
namespace ValmeTec.Sports.Services.TypeDefs
{
    public enum NflStatMappedFields
    {
        default_1, default_2, rushing, tackles, TotalTackles, sacks, interceptions
    }
}
