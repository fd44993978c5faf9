/*
 * NHL stat field keys, all lowercase, led by default_1 and default_2.
 */
namespace ValmeTec.Sports.Services.TypeDefs
{
    public enum NhlStatMappedFields
    {
        default_1, default_2, points, plusminus, assists, goals, goalsagainstaverage, savepercentage, wins
    }
}
