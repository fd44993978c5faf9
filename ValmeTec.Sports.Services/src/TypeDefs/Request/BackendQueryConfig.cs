using System.Collections.Generic;
using Microsoft.AppEx.Sports.SportsEnums;

namespace ValmeTec.Sports.Services.TypeDefs.Request
{
    /// <summary>
    /// One backend request: the data source whose URL template serves it and the values for the
    /// template's {placeholders}.
    /// </summary>
    public sealed class BackendQueryConfig
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>
        /// An endpoint request: {endpoint} is the service path, {requestParams} the "&amp;k=v" pairs.
        /// </summary>
        public BackendQueryConfig(DataSource dataSource, string endpoint, string requestParams)
        {
            DataSourceName = dataSource;
            ScenarioName = BackendScenarioName.None;
            ServiceName = BackendServiceName.None;
            LeagueName = League.Unknown;
            values.Add("endpoint", endpoint);
            values.Add("requestParams", requestParams ?? string.Empty);
        }

        /// <summary>
        /// A scenario request: {service}, {scenario}, {league}, {requestType} and each parameter
        /// under its own name.
        /// </summary>
        public BackendQueryConfig(DataSource dataSource, BackendScenarioName scenario, IDictionary<string, string> parameters, League league, RequestType requestType, BackendServiceName service)
        {
            DataSourceName = dataSource;
            ScenarioName = scenario;
            LeagueName = league;
            ServiceName = service;
            values.Add("service", service.ToString());
            values.Add("scenario", scenario.ToString());
            values.Add("league", league.ToString());
            values.Add("requestType", requestType.ToString());
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    values[parameter.Key] = parameter.Value;
                }
            }
        }

        /// <summary>
        /// A scenario request for several leagues: {id} and {leagues}, a comma list.
        /// </summary>
        public BackendQueryConfig(DataSource dataSource, BackendScenarioName scenario, IDictionary<string, string> parameters, League league, RequestType requestType, BackendServiceName service, string id, IList<League> leagues)
            : this(dataSource, scenario, parameters, league, requestType, service)
        {
            values["id"] = id ?? string.Empty;
            values["leagues"] = leagues == null ? string.Empty : string.Join(",", leagues);
        }

        public DataSource DataSourceName { get; private set; }

        public BackendScenarioName ScenarioName { get; private set; }

        public League LeagueName { get; private set; }

        public BackendServiceName ServiceName { get; private set; }

        public bool? UseExtendedEncoding { get; set; }

        /// <summary>
        /// A new dictionary of the template values each call, so the caller may add to it.
        /// </summary>
        public IDictionary<string, string> ToDictionary()
        {
            return new Dictionary<string, string>(values);
        }
    }
}
