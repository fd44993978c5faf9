using Microsoft.AppEx.Sports.Schemas.League;
using Microsoft.AppEx.Sports.SportsEnums;
using ValmeTec.Sports.Services.Storage;
using ValmeTec.Sports.Services.TypeDefs.Request;
using ValmeTec.Sports.Services.Utilities;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;

namespace ValmeTec.Sports.Services.Models.Common
{
    internal sealed class LeagueEntitiesGrammarFlavorsDataModel : ISportsBaseDataModel
    {
        //
        // Summary:
        //     Gets the league.
        public League League { get; private set; }

        //
        // Summary:
        //     Gets the query.
        public LeagueEntitiesGrammarFlavorsQuery Query { get; private set; }

        //
        // Summary:
        //     Gets or sets the league roster flavors.
        public IDictionary<string, LeagueRosterSchema> LeagueRosterMap { get; set; }

        public LeagueEntitiesGrammarFlavorsDataModel() {}

        // Summary:
        //     Initializes a new instance of the LeagueEntitiesGrammarFlavorsDataModel class.
        public LeagueEntitiesGrammarFlavorsDataModel(LeagueEntitiesGrammarFlavorsQuery query, Platform.ResponseData[] responseData)
        {
            Query = query;
            NextRefreshInterval = SettingsManager.DefaultRefreshInterval;
            HashCode = SportsStaticData.DefaultHashCode;
            LeagueRosterMap = new Dictionary<string, LeagueRosterSchema>();

            this.League = Query.LeagueName;

            IsValid = false;
            // Any missing or empty first response leaves the model invalid with an empty map.
            if (responseData == null || responseData.Length == 0 || responseData[0].DataObjectList == null || responseData[0].DataObjectList.Count == 0)
            {
                return;
            }

            // Every league is parsed from the same first response; only the league argument
            // differs per call.
            foreach (League league in Query.Leagues)
            {
                // Emptiness is checked on DataObjectList, but the parse reads DataObject.
                LeagueRosterSchema leagueData = SportsResponseParser.GetScenarioResponse<LeagueRosterSchema>(responseData[0].DataObject, league, BackendServiceName.LeagueV1);

                if (leagueData != null)
                {
                    // Keyed by the league enum name; the same league listed twice in Query.Leagues
                    // throws on Add.
                    LeagueRosterMap.Add(league.ToString(), leagueData);
                }
            }

            // Valid when at least one league parsed, so some leagues may be absent from the map.
            IsValid = LeagueRosterMap.Count > 0;
        }

        //
        // Summary:
        //     Gets or sets the hash code.
        public long HashCode { get; set; }

        //
        // Summary:
        //     Gets or sets a value indicating whether this instance is valid.
        public bool IsValid { get; set; }

        //
        // Summary:
        //     Flag determines whether the response is stale or not
        public bool IsStaleResponse { get; set; }

        //
        // Summary:
        //     Last Update time in the response
        public DateTimeOffset LastUpdateTime { get; set; }

        //
        // Summary:
        //    Next scheduled download time interval for this data 
        public int NextRefreshInterval { get; set; }
        //
        // Summary:
        //     Flag to determine if the progress response already exists.
        public bool ProgressResponseNotModified { get; set; }
    }
}
