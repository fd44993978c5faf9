/*
 * Describes a roster request for several leagues as a UI query. Its single backend config carries
 * the entity type as a "type" parameter along with the caller's league list, and the constructor
 * builds it once.
 */
using System.Collections.Generic;
using Microsoft.AppEx.Sports.SportsEnums;

namespace ValmeTec.Sports.Services.TypeDefs.Request
{
    public sealed class LeagueEntitiesGrammarFlavorsQuery : IUiQuery
    {
        public LeagueEntitiesGrammarFlavorsQuery(IList<Microsoft.AppEx.Sports.SportsEnums.League> leagues, SearchEntityType type)
        {
            LeagueName = League.Unknown;
            // Type and Leagues are assigned before AddBdiQueries because it reads both; setting
            // Type later leaves the "type" parameter of the already built config unchanged.
            Type = type;
            Leagues = leagues;
            IsValid = AddBdiQueries();
        }

        public bool BypassCache { get; set; }
        public bool UseResponseCache => true;
        public bool PassThroughResponse => false;
        public bool IsValid { get; private set; }
        public UiScenarioEnum UiScenario => UiScenarioEnum.LeagueEntitiesGrammarFlavors;
        public SearchEntityType Type { get; set; }
        public League LeagueName { get; private set; }
        public IList<League> Leagues { get; private set; }
        public IList<BackendQueryConfig> BackendQueryList { get; private set; }

        private bool AddBdiQueries()
        {
            BackendQueryList = new List<BackendQueryConfig>();
            var tempParameters = new Dictionary<string, string>();
            // The value sent is the name of the enum member, not its number.
            tempParameters.Add("type", Type.ToString());

            // The caller's league list object is passed on, while the config's own league stays
            // Unknown from LeagueName.
            var rosterQuery = new BackendQueryConfig(
                DataSource.AzureAllLeaguesServiceStaticDataSource,
                BackendScenarioName.Roster,
                tempParameters,
                LeagueName,
                RequestType.GET,
                BackendServiceName.AllLeaguesV1,
                string.Empty,
                Leagues
                );
            BackendQueryList.Add(rosterQuery);

            return true;
        }
    }
}
