using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AppEx.Sports.SportsEnums;

namespace ValmeTec.Sports.Services.TypeDefs.Request
{
    /// <summary>
    /// The standings of the user's favourite teams (SportsEntityInfo items, as the MyTeams
    /// collection holds them), one favourite-teams schema per league.
    /// </summary>
    public sealed class MyTeamsQuery : IUiQuery
    {
        public MyTeamsQuery(IList<object> myTeams)
        {
            LeagueName = League.Unknown;
            // A null list is treated as empty, which leaves the query invalid.
            MyTeams = myTeams ?? new List<object>();
            IsValid = AddBdiQueries();
        }

        public bool BypassCache { get; set; }
        public bool PassThroughResponse => false;
        public bool IsValid { get; private set; }
        public UiScenarioEnum UiScenario => UiScenarioEnum.MyTeams;
        public League LeagueName { get; private set; }
        public IList<object> MyTeams { get; private set; }
        public IList<BackendQueryConfig> BackendQueryList { get; private set; }

        private bool AddBdiQueries()
        {
            // Items of any other type are skipped without error.
            var teams = MyTeams.OfType<SportsEntityInfo>().ToList();
            var parameters = new Dictionary<string, string>();
            // Each team becomes "league-id" by enum name, so team 12 in NFL_US gives "NFL_US-12".
            // Teams are joined by commas.
            parameters.Add("favTeams", string.Join(",", teams.Select(team => string.Format(CultureInfo.InvariantCulture, "{0}-{1}", team.EntityLeague, team.EntityId))));

            BackendQueryList = new List<BackendQueryConfig>();
            // The backend query is built even when there are no teams, so BackendQueryList is
            // never null here. Callers must check IsValid.
            BackendQueryList.Add(new BackendQueryConfig(
                DataSource.AzureAllLeaguesServiceDataSource,
                BackendScenarioName.MyTeamsData,
                parameters,
                LeagueName,
                RequestType.GET,
                BackendServiceName.AllLeaguesV1,
                string.Empty,
                teams.Select(team => team.EntityLeague).Distinct().ToList()));

            return teams.Count > 0;
        }
    }
}
