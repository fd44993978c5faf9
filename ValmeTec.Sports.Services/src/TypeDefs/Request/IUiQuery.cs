/*
 * Exposes what a UI query carries: target league, validity, response and cache handling, its
 * backend queries and its scenario.
 */
using System.Collections.Generic;
using Microsoft.AppEx.Sports.SportsEnums;

namespace ValmeTec.Sports.Services.TypeDefs.Request
{
    public interface IUiQuery
    {
        League LeagueName
        {
            get;
        }

        bool IsValid {  get; }

        bool PassThroughResponse { get; }

        /// <summary>
        /// This is the only member with a setter.
        /// </summary>
        bool BypassCache { get; set; }

        IList<BackendQueryConfig> BackendQueryList { get; }

        UiScenarioEnum UiScenario { get; }
    }
}
