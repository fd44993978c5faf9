/*
 * Pulls a typed payload out of an SdiResponse by scanning its results for scenario entries,
 * filtering them by league, and returning the first whose Response casts to the requested type;
 * every failure path yields null.
 */
using ValmeTec.Sports.Services.TypeDefs;
using ValmeTec.Sports.Services.TypeDefs.Request;
using Microsoft.AppEx.Sports.Schemas.Sdi;
using Microsoft.AppEx.Sports.SportsEnums;

namespace ValmeTec.Sports.Services.Utilities
{
    /// <summary>
    ///   This class employs a parser for the response from SDI web api.
    ///   It takes specific models needed and casts it into the response received from the backend.
    /// </summary>
    internal static class SportsResponseParser
    {
        #region Scenario parsing begin

        public static T GetScenarioResponse<T>(object dataObject, League leagueName = League.USNews, BackendServiceName service = BackendServiceName.None)
            where T : class
        {
            var scenarioResponse = default(T);
            if (dataObject == null)
            {
                return default(T);
            }

            var response = dataObject as SdiResponse;
            if (response == null || response.Results == null)
            {
                return default(T);
            }

            foreach (var sResponse in response.Results)
            {
                var scenario = sResponse as SdiScenarioResponse;
                if (scenario == null)
                {
                    continue;
                }

                // USNews, the default, and SportsEventsPage accept every scenario; otherwise a
                // scenario passes only if its League equals "news" or the enum name, compared
                // case-insensitively, and a null League never matches.
                if (leagueName != League.USNews && leagueName != League.SportsEventsPage
                   && !string.Equals(scenario.League, "news", System.StringComparison.OrdinalIgnoreCase)
                   && !string.Equals(scenario.League, leagueName.ToString(), System.StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }


                // The as cast yields null on a type mismatch, so a scenario from a matching league
                // with the wrong payload type is skipped and the scan continues.
                scenarioResponse = scenario.Response as T;

                if (scenarioResponse != null)
                    break;
            }

            return scenarioResponse;
        }
        #endregion
    }
}
