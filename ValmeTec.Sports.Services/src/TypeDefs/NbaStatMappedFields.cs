/*
 * NBA stat field keys, beginning with default_1 and default_2.
 */
namespace ValmeTec.Sports.Services.TypeDefs
{
    public enum NbaStatMappedFields
    {
        default_1, default_2, Rebounds, Steals, Blocks, fieldsgoalpercentage, Assists
    }
}
