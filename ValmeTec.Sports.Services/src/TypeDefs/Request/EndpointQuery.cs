/*
 * Turns a string configuration dictionary into a single backend query: the constructor reads
 * endpoint, refresh frequency, request parameters, scenario, league and date, then AddBdiQueries
 * maps the frequency to a data source and builds a one-item BackendQueryList. Before the query is
 * built, ResolveMsClientCodeString replaces client placeholders in the endpoint and parameters
 * with a version, UTC-offset dates, the user's leagues and favourite teams. IsValid is false, and
 * BackendQueryList stays null, when the endpoint is missing or the frequency has no data source.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Microsoft.AppEx.Sports.SportsEnums;
using ValmeTec.Sports.Services.Storage;

namespace ValmeTec.Sports.Services.TypeDefs.Request
{
    /// <summary>
    /// Provides to build Query for UI BDI endpoint scenario.
    /// </summary>
    public sealed class EndpointQuery : IUiQuery


    {
        /// <summary>
        /// Member names double as configuration keys through ToString, so renaming a member changes
        /// the key that is looked up.
        /// </summary>
        private enum ConfigParams
        {
            league,
            endpoint,
            requestParams,
            refreshFrequency,
            scenario,
            date
        }

        #region Constructor
        //Entity accepts league & endpoint on configuration, is a url 
        public EndpointQuery(IDictionary<string, string> configuration)
        {
            Endpoint = GetParamFromConfig(configuration, ConfigParams.endpoint.ToString());
            // Ensures the endpoint ends with a slash; for example "api/scores" becomes
            // "api/scores/", while a null endpoint stays null for the validity check below.
            Endpoint = Endpoint == null || Endpoint.EndsWith("/") ? Endpoint : Endpoint + "/";
            var refreshFrequency = GetParamFromConfig(configuration, ConfigParams.refreshFrequency.ToString());
            var requestParams = GetParamFromConfig(configuration, ConfigParams.requestParams.ToString());
            var scenario = GetParamFromConfig(configuration, ConfigParams.scenario.ToString());
            var league = GetParamFromConfig(configuration, ConfigParams.league.ToString());

            DataRefreshFrequencyType f;
            // A missing, empty or unparsable frequency falls back to NearLive, and the name match
            // here is case-sensitive.
            if (!Enum.TryParse(refreshFrequency, out f))
            {
                f = DataRefreshFrequencyType.NearLive;
            }

            LeagueName = League.Unknown;

            var l = League.Unknown;
            // Unlike the frequency, the league name is matched ignoring case; on failure
            // LeagueName stays Unknown.
            if (league != null && Enum.TryParse(league, true, out l))
            {
                LeagueName = l;
            }

            UiScenario = UiScenarioEnum.None;

            int s;
            UiScenarioEnum s1;
            
            if (scenario != null)
            {
                // A numeric scenario is cast directly, so a number outside the defined members is
                // still stored; otherwise a case-sensitive name match is tried, and UiScenario
                // stays None if both fail.
                if (int.TryParse(scenario, out s))
                {
                    this.UiScenario = (UiScenarioEnum)s;
                }
                else if (Enum.TryParse(scenario, out s1))
                {
                    this.UiScenario = s1;
                }
            }

            DataRefreshFrequency = f;
            RequestParams = requestParams;

            var date = GetParamFromConfig(configuration, ConfigParams.date.ToString());
            if (date != null)
            {
                // If no requestParams were configured, the null formats as empty and the result
                // starts with "&time=".
                RequestParams = string.Format("{0}&time={1}", RequestParams, date);
            }

            // Returning here skips placeholder resolution and leaves BackendQueryList null.
            if (Endpoint == null)
            {
                IsValid = false;
                return;
            }

            RequestParams = ResolveMsClientCodeString(RequestParams);

            IsValid = AddBdiQueries();
        }
        #endregion

        #region IUiQuery Implementation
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
            get;
            private set;
        }

        public League LeagueName
        {
            get;
            private set;
        }

        public string Endpoint
        {
            get;
            private set;
        }

        public DataRefreshFrequencyType DataRefreshFrequency
        {
            get;
            private set;
        }

        public string RequestParams
        {
            get;
            private set;
        }

        public IList<BackendQueryConfig> BackendQueryList
        {
            get;
            private set;
        }
        #endregion
       
        /// <summary>
        /// Returns false for an empty endpoint or an unknown frequency; otherwise resolves
        /// placeholders again and replaces BackendQueryList with one query built from the data
        /// source, endpoint and parameters.
        /// </summary>
        private bool AddBdiQueries()
        {
            if (string.IsNullOrEmpty(Endpoint) || DataRefreshFrequency == DataRefreshFrequencyType.unknown)
            {
                return false;
            }

            var dataSource = DataSource.Unknown;
            // Any frequency without a case here leaves dataSource Unknown, which is rejected
            // below.
            switch (DataRefreshFrequency)
            {
                case DataRefreshFrequencyType.Live:
                    dataSource = DataSource.LiveEndpointDataSource;
                    break;
                case DataRefreshFrequencyType.NearLive:
                    dataSource = DataSource.NearLiveEndpointDataSource;
                    break;
                case DataRefreshFrequencyType.Daily:
                    dataSource = DataSource.DailyEndpointDataSource;
                    break;
                case DataRefreshFrequencyType.Weekly:
                    dataSource = DataSource.WeeklyEndpointDataSource;
                    break;
            }

            if (dataSource == DataSource.Unknown)
            {
                return false;
            }

            this.Endpoint = ResolveMsClientCodeString(this.Endpoint);
            this.RequestParams = ResolveMsClientCodeString(this.RequestParams);

            this.BackendQueryList = new List<BackendQueryConfig>();
            var bdiQuery = new BackendQueryConfig(dataSource, this.Endpoint, this.RequestParams);
            this.BackendQueryList.Add(bdiQuery);

            return true;
        }
        /// <summary>
        /// Returns null for a null dictionary, a missing key or an empty value, so callers only
        /// need to test for null.
        /// </summary>
        private string GetParamFromConfig(IDictionary<string, string> configuration, string paramName)
        {
            if ((configuration != null) && (configuration.ContainsKey(paramName)) && (!string.IsNullOrEmpty(configuration[paramName])))
            {
                return configuration[paramName];
            }
            return null;
        }

        /// <summary>
        /// Substitutes each placeholder in turn; null or empty input comes back unchanged, and the
        /// leagues and favourite teams are read from roaming data even when no placeholder uses
        /// them.
        /// </summary>
        private string ResolveMsClientCodeString(string resStr)
        {
            if (string.IsNullOrEmpty(resStr))
            {
                return resStr;
            }

            var version = "1";
            var versionIdentifier = "{ms-client:version}";
            if (resStr.Contains(versionIdentifier))
            {
                resStr = resStr.Replace(versionIdentifier, version);
            }

            var UTCTimeNow = DateTime.UtcNow;

            var todayIdentifier = "{ms-client:today}";
            if (resStr.Contains(todayIdentifier))
            {
                // Shifts UTC back seven hours before taking the date, so at 03:00 UTC the previous
                // day's date is used; "M" leaves the month unpadded while the day is padded to two
                // digits.
                var todayDaysOffset = new TimeSpan(7, 0, 0);
                var todayTime = UTCTimeNow.Subtract(todayDaysOffset);
                resStr = resStr.Replace(todayIdentifier, todayTime.ToString("yyyy-M-dd", CultureInfo.InvariantCulture));
            }

            var yesterdayIdentifier = "{ms-client:yesterday}";
            if (resStr.Contains(yesterdayIdentifier))
            {
                // One day plus seven hours earlier than UTC, formatted the same way as the today
                // placeholder.
                var yesterdayDaysOffset = new TimeSpan(1, 7, 0, 0, 0);
                var yesterdayTime = UTCTimeNow.Subtract(yesterdayDaysOffset);
                resStr = resStr.Replace(yesterdayIdentifier, yesterdayTime.ToString("yyyy-M-dd", CultureInfo.InvariantCulture));
            }

            var userLeaguesIdentifier = "{ms-client:userLeagues}";
            
            IList<League> userLeagues = RoamingData.GetUserLeagues();
            var userLeagueList = new List<string>();
            foreach (var userLeague in userLeagues)
            {
                userLeagueList.Add(userLeague.ToString());
            }

            resStr = CheckAndResolveStringList(resStr, userLeaguesIdentifier, userLeagueList);

            var favTeamsIdentifier = "{ms-client:favTeams}";
            IList<object> favTeams = new List<object>();

            var favTeamList = new List<string>();
            // If the collection cannot be read, favTeamList stays empty and the placeholder is
            // replaced with an empty string.
            if (RoamingDataManager.Instance.TryReadCollection(SportsEntityCollectionType.MyTeams.ToString(), out favTeams))
            {
                foreach (SportsEntityInfo favTeamInfo in favTeams)
                {
                    // Each team becomes its league name and entity id joined by a hyphen; the
                    // resulting entries are then joined with commas.
                    favTeamList.Add(string.Format(CultureInfo.InvariantCulture, "{0}-{1}", favTeamInfo.EntityLeague.ToString(), favTeamInfo.EntityId));
                }
            }
            
            resStr = CheckAndResolveStringList(resStr, favTeamsIdentifier, favTeamList);
            
            return resStr;
        }

        /// <summary>
        /// Replaces the braced identifier with the comma-joined list, or, when only the form
        /// without braces is present, replaces that form instead; for a two-item list,
        /// "x={ms-client:userLeagues}" becomes "x=" followed by both items separated by a comma.
        /// </summary>
        private string CheckAndResolveStringList(string resStr, string identifier, IList<string> stringList)
        {
            if (resStr.Contains(identifier))
            {
                resStr = resStr.Replace(identifier, string.Join(",", stringList));
            }
            else if (resStr.Contains(identifier.Trim(new char[] { '{', '}' })))
            {
                var tempID = identifier.Trim(new char[] { '{', '}' });
                resStr = resStr.Replace(tempID, string.Join(",", stringList));
            }

            return resStr;
        }
    }
}
