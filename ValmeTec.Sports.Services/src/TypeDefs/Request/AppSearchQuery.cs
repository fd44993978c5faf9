using System.Collections.Generic;
using Microsoft.AppEx.Sports.SportsEnums;

namespace ValmeTec.Sports.Services.TypeDefs.Request
{
    /// <summary>
    ///     Represents an app search query operation. That is, operations that require querying backend
    ///     service(s) in order to find search results within the entire app.
    /// </summary>
    public sealed class AppSearchQuery : IUiQuery
    {
        public AppSearchQuery()
        {
            // Must be set before AddBdiQueries, because the grammar query copies LeagueName, here
            // Unknown.
            LeagueName = League.Unknown;
            IsValid = AddBdiQueries();
        }

        public bool BypassCache { get; set; }
        public bool UseResponseCache => true;
        public bool PassThroughResponse => false;
        public bool IsValid { get; private set; }
        public UiScenarioEnum UiScenario => UiScenarioEnum.AppSearch;
        public League LeagueName { get; private set; }
        public IList<BackendQueryConfig> BackendQueryList { get; private set; }

        /// <summary>
        ///     This is the string that the user searched for.
        /// </summary>
        public string SearchQuery { get; private set; }

        private bool AddBdiQueries()
        {
            BackendQueryList = new List<BackendQueryConfig>();

            // The grammar query has no parameters and is the only query in the list.
            var grammarDataQuery = new BackendQueryConfig(
                DataSource.AzureSearchGrammarDataSource,
                BackendScenarioName.SearchGrammar,
                null,
                LeagueName,
                RequestType.GET,
                BackendServiceName.AppConfigV1
                );
            BackendQueryList.Add(grammarDataQuery);

            return true;
        }
    }
}
