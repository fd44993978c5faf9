using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.AppEx.Sports.SportsEnums;
using ValmeTec.Sports.Services.Storage;

namespace ValmeTec.Sports.Services.TypeDefs.Request
{
    /// <summary>
    /// Provides to build Query for Entity Page and SB pages.
    /// </summary>
    public sealed class PageQuery : IUiQuery
    {
        /// <summary>
        /// Only set in the constructor: "scoreboard" in any case gives ScoreboardPageData, every
        /// other page type gives EntityPageData.
        /// </summary>
        private UiScenarioEnum uiScenario;

        #region Constructor
        /// <summary>
        /// A null pageType or pageId leaves IsValid false and builds no backend queries. The
        /// configuration may be null only when the page type is "entity", because the scoreboard
        /// path enumerates it.
        /// </summary>
        public PageQuery(string pageType, string pageId, IDictionary<string, string> configuration)
        {
            // Stays Unknown until AddBdiQueries sets it, and it is still Unknown when an early
            // return leaves the query invalid.
            LeagueName = League.Unknown;     // We will get this by parsing configuration later

            if (pageType == null || pageId == null)
            {
                IsValid = false;
                return;
            }

            if (pageType.ToLowerInvariant() == "scoreboard")
            {
                uiScenario = UiScenarioEnum.ScoreboardPageData;
            }
            else
            {
                uiScenario = UiScenarioEnum.EntityPageData;
            }

            // IsValid is true only when an endpoint was built and the EndpointQuery was created.
            // BackendQueryList stays null otherwise.
            IsValid = AddBdiQueries(pageType, pageId, configuration);
        }
        #endregion

        #region IUiQuery Implementation
        // Entity Page & SB Page Should never be bypasscache based on this design
        public bool BypassCache
        {
            get;
            set;
        }

        public bool UseResponseCache
        {
            get { return false; }
        }

        public bool PassThroughResponse
        {
            get { return false; }
        }

        public bool IsValid
        {
            get;
            private set;
        }

        public UiScenarioEnum UiScenario
        {
            get { return uiScenario; }
        }

        public League LeagueName
        {
            get;
            private set;
        }

        public BackendScenarioName ScenarioName
        {
            get;
            private set;
        }

        public BackendServiceName ServiceName
        {
            get;
            private set;
        }

        public IList<BackendQueryConfig> BackendQueryList
        {
            get;
            private set;
        }

        // We will keep this flag false for entity Page now since we have strict requirement to always show fresh data if we could fetch from BDI server
        public bool canConsumeStaleResponse { get; set; }

        #endregion

        #region Private Methods
        private bool AddBdiQueries(string pageType, string pageId, IDictionary<string, string> configuration)
        {
            var endpoint = string.Empty;

            // Only an exact "entity" match, in any case, takes the entity path. Any other page
            // type, including "scoreboard", takes the scoreboard path.
            if (pageType.ToLowerInvariant() == "entity")
            {    
                endpoint = GetEntityPageEndpoint(pageType, pageId, configuration);
            }
            else
            {
                // Scoreboard pages use pageId as the scoreboard type. For example, pageId "top"
                // gives "AppConfigV1.svc/PageData/top".
                LeagueName = League.AllSports;
                var formatStr = "{0}.svc/{1}/{2}"; // servicename/scenario/scoreboard type
                ServiceName = BackendServiceName.AppConfigV1;
                endpoint = string.Format(formatStr, ServiceName, BackendScenarioName.PageData, pageId);
            }
           
            // GetEntityPageEndpoint returns null for an unknown entity type or league, and this
            // check turns that into an invalid query.
            if (string.IsNullOrEmpty(endpoint))
            {
                return false;
            }

            // Update Request Parameters for all bdi query in pageData option, which are to be required directly from frontEnd
            var requestParams = GetRequestParamsStringFromConfig(configuration);

            var queryConfiguration = new Dictionary<string, string>();
            queryConfiguration.Add("endpoint", endpoint);
            queryConfiguration.Add("requestParams", requestParams);
            // for now we use NearLive as default refreshFrequency to get fresh data always. Later, if all scenarios require different time, we could utilize BDI timerResetter
            queryConfiguration.Add("refreshFrequency", DataRefreshFrequencyType.NearLive.ToString());

            // EndpointQuery sees no scenario or league key here, so its own UiScenario and
            // LeagueName are never read back into this query.
            var endpointQuery = new EndpointQuery(queryConfiguration);

            ScenarioName = BackendScenarioName.PageData;
            BackendQueryList = endpointQuery.BackendQueryList;

            return true;
        }

        /// <summary>
        /// pageType and pageId are not used. The route comes only from the entityId, entityType and
        /// leagueType values in the configuration.
        /// </summary>
        private string GetEntityPageEndpoint(string pageType, string pageId, IDictionary<string, string> configuration)
        {
            var endpoint = string.Empty;

            var entityId = GetParamFromConfig(configuration, "entityId");
            var entityType = GetParamFromConfig(configuration, "entityType");
            var league = GetParamFromConfig(configuration, "leagueType") ;

            var _entityType = SportsEntityType.Unknown;
            // Enum.TryParse with ignoreCase is case-insensitive, so "league" matches
            // SportsEntityType.League. It also accepts numeric strings.
            var isEntityTypeValid = Enum.TryParse(entityType, true, out _entityType);
            if (!isEntityTypeValid) return null;

            var _leagueType = League.Unknown;
            var isleagueTypeValid = Enum.TryParse(league, out _leagueType);
            if (!isleagueTypeValid) return null;
            // LeagueName is set before the entity type branch, so it keeps the parsed league even
            // when the entity type is unsupported.
            LeagueName = _leagueType;

            if (entityId == null && _entityType != SportsEntityType.League) return null;

            var serviceName = BackendServiceName.None;
            var formatStr = "{0}.svc/{1}/{2}/{3}"; // servicename/scenario/LeagueName/id
            if (_entityType == SportsEntityType.League)
            {
                // outright page: null&pageType=entity&pageId=null&entityType=league&leagueType=NFL_US(merge)
                serviceName = BackendServiceName.LeagueV1;
                formatStr = "{0}.svc/{1}/{2}"; // servicename/scenario/LeagueName
                endpoint = string.Format(formatStr, serviceName, BackendScenarioName.PageData, LeagueName.ToString());
            }
            else if (_entityType == SportsEntityType.Team)
            {
                // teampage: {entry}&pageType=entity&pageId=null&entityType=team&leagueType=MLB_US
                serviceName = BackendServiceName.TeamV1;
                // entityId is null when it is absent or empty, so team, player and match pages
                // without it return null above.
                endpoint = string.Format(formatStr, serviceName, BackendScenarioName.PageData, LeagueName.ToString(), entityId.ToString());
            }

            else if (_entityType == SportsEntityType.Player)
            {
                serviceName = BackendServiceName.PlayerV1;
                endpoint = string.Format(formatStr, serviceName, BackendScenarioName.PageData, LeagueName.ToString(), entityId.ToString());
                
            }
            else if (_entityType == SportsEntityType.Match)
            {
                serviceName = BackendServiceName.MatchV1;
                endpoint = string.Format(formatStr, serviceName, BackendScenarioName.PageData, LeagueName.ToString(), entityId.ToString());
            }
            else
            {
                
                return null;
            }

            return endpoint;
        }

        /// <summary>
        /// The caller must pass a non-null configuration, since enumerating null throws. Values are
        /// not URL-encoded, and an empty dictionary gives an empty string.
        /// </summary>
        private string GetRequestParamsStringFromConfig(IDictionary<string, string> configuration)
        {
            var requestParams = string.Empty;

            foreach (var key in configuration.Keys)
            {
                requestParams = requestParams + "&" + key + "=" + configuration[key];
            }

            return requestParams;
        }

        /// <summary>
        /// Returns null for a null configuration, a missing key or an empty value, so callers only
        /// need to check for null.
        /// </summary>
        private string GetParamFromConfig(IDictionary<string, string> configuration, string paramName)
        {
            if ((configuration != null) && (configuration.ContainsKey(paramName)) && (!string.IsNullOrEmpty(configuration[paramName])))
            {
                return configuration[paramName];
            }
            return null;
        }
        #endregion
    }
}
