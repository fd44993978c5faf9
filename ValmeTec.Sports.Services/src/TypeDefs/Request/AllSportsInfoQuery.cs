/*
 * Describes the app configuration request as a UI query that holds exactly one backend config, for
 * the AllSportsInfo scenario on the AppConfigV1 service, built once in the constructor.
 */
using System.Collections.Generic;
using Microsoft.AppEx.Sports.SportsEnums;

namespace ValmeTec.Sports.Services.TypeDefs.Request
{
    public sealed class AllSportsInfoQuery : IUiQuery
    {
        public AllSportsInfoQuery(bool passThrough)
        {
            LeagueName = League.Unknown;
            PassThroughResponse = passThrough;
            // AddBdiQueries always returns true, so IsValid is always true; BackendQueryList stays
            // null until this call creates it.
            IsValid = AddBdiQueries();
            StorageType = string.Empty;
        }

        public bool BypassCache { get; set; }

        public bool UseResponseCache => true;

        public bool PassThroughResponse { get; private set; }

        public League LeagueName { get; private set; }

        public bool IsValid {get; private set; }

        public bool canConsumeStaleResponse { get; set; }   

        public string StorageType {get; set; }

        public UiScenarioEnum UiScenario => UiScenarioEnum.AppConfig;

        public IList<BackendQueryConfig> BackendQueryList { get; private set; }

        private bool AddBdiQueries()
        {
            BackendQueryList = new List<BackendQueryConfig>();

            // The config gets no extra parameters and uses League.Generic, although LeagueName
            // itself reports Unknown.
            var backendQuery = new BackendQueryConfig(
                DataSource.SportsAppConfigDataSource,
                BackendScenarioName.AllSportsInfo,
                null,
                League.Generic,
                RequestType.GET,
                BackendServiceName.AppConfigV1
            );
            BackendQueryList.Add(backendQuery);

            return true;
        }
    }
}
