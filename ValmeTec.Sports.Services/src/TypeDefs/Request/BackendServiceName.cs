/*
 * Versioned backend service names plus None, the parser's default service argument.
 */
namespace ValmeTec.Sports.Services.TypeDefs.Request
{
    public enum BackendServiceName
    {
        AllLeaguesV1,
        LeagueV1,
        TeamV1,
        PlayerV1,
        MatchV1,
        AppConfigV1,
        None
    }
}
