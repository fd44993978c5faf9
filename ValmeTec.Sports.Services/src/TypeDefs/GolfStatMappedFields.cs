/*
 * Golf stat field keys, starting with default_1 and default_2.
 */
namespace ValmeTec.Sports.Services.TypeDefs
{
    public enum GolfStatMappedFields
    {
        default_1, default_2, MoneyLeaders, WorldRanking, DriveDistance, GreensInRegulation, DrivingAccuracy, Top10Finishes
    }
}
