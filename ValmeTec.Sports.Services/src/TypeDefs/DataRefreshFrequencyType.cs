/*
 * Refresh cadences from Live through Weekly, plus a lowercase unknown.
 */
namespace ValmeTec.Sports.Services.TypeDefs
{
    public enum DataRefreshFrequencyType
    {
        Live,
        NearLive,
        Daily,
        Weekly,
        unknown
    }
}
