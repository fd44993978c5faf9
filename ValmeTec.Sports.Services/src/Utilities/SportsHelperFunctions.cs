namespace ValmeTec.Sports.Services.Utilities
{
    using Microsoft.AppEx.Sports.SportsEnums;
    using System;
    using Platform;
    using ValmeTec.Sports.Services;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using ValmeTec.Sports.Services.Models;
    using Microsoft.AppEx.Sports.Schemas.TypeDefs;
    using ValmeTec.Sports.Services.Storage;
    using System.Text;
    using ValmeTec.Sports.Services.TypeDefs.Request;
    using ValmeTec.Sports.Services.TypeDefs;

    /// <summary>
    /// Static helpers shared by the sports services: dictionary lookups that never return null,
    /// stat formatting, schedule sort keys and staleness bookkeeping for responses.
    /// </summary>
    public static class SportsHelperFunctions
    {
        /// <summary>
        /// Determines if passed in league is part of a soccer league type that we support.
        /// </summary>
        /// <param name="league">League to check for</param>
        /// <returns>Value indicating the type of league.</returns>
        public static bool IsSoccerLeague(this League league)
        {
            // Any league that Utils maps to Sport.Soccer counts, so a new soccer league needs only
            // that mapping, not a change here.
            return Utils.GetSportsFromLeague(league) == Sport.Soccer;
        }

        /// <summary>
        /// Utility method to change refresh rate depending on the game is 'In-Progress'
        /// </summary>
        /// <param name="gameStatus">game status</param>
        /// <param name="refreshInterval">regfresh interval</param>
        /// <returns>app refresh interval depending on status</returns>
        public static int SetRefreshInterval(string gameStatus, int refreshInterval)
        {
            // The comparison ignores case, so "in-progress" and "IN-PROGRESS" also keep the faster
            // rate; a null status falls through to the default.
            if (gameStatus != null && gameStatus.Equals(SportsStaticData.GameStateInProgress, StringComparison.OrdinalIgnoreCase))
            {
                // Only a live game keeps the caller's interval; every other state, including Final
                // and unknown ones, uses the settings default.
                return refreshInterval;
            }

            return SettingsManager.DefaultRefreshInterval;
        }

        /// <summary>
        /// Builds one int from the HashCode property of each item, so a list can be compared with
        /// an earlier copy to detect changes.
        /// </summary>
        public static int CalculateListHash(IList<object> items)
        {
            StringBuilder itemStrBuilder = new StringBuilder();

            // A null or empty list hashes the empty string, so both give the same value as a list
            // whose items have no HashCode property.
            if (items != null && items.Count > 0)
            {
                foreach (object item in items)
                {
                    // Items without a declared HashCode property are skipped silently and do not
                    // affect the result; only properties declared on the item's own type are
                    // found.
                    var hashCodeField = item.GetType().GetTypeInfo().GetDeclaredProperty("HashCode");
                    if (hashCodeField != null)
                    {
                        // Values are joined with no separator, so the hashes 12 and 3 give the
                        // same string as 1 and 23.
                        itemStrBuilder.Append(((hashCodeField as PropertyInfo).GetValue(item)).ToString());
                    }
                }
            }

            // string.GetHashCode is only stable within one process, so this value must not be
            // persisted or compared across runs.
            return itemStrBuilder.ToString().GetHashCode();
        }

        #region IDictionary  GetUISafeValue and TryGetLeague

        /// <summary>
        /// Parses a dictionary to pull out a specific value.
        /// </summary>
        /// <param name="dict">The dictionary to search</param>
        /// <param name="key">The key to find the corresponding value for</param>
        /// <returns>A string, guaranteed to be non-null.</returns>
        public static string GetUISafeValue(this Dictionary<string, string> dict, string key)
        {
            // TryGetValue sets the out value to null on a miss, so it is reset below to keep the
            // promise of a non-null result.
            string strValue = string.Empty;
            if (!dict.TryGetValue(key, out strValue))
            {
                strValue = string.Empty;
            }
            return strValue;
        }

        /// <summary>
        /// Parses a dictionary to pull out a specific value.
        /// </summary>
        /// <param name="dict">The dictionary to search</param>
        /// <param name="key">The key to find the corresponding value for</param>
        /// <returns>A string, guaranteed to be non-null.</returns>
        public static string GetUISafeValue(this IDictionary<string, string> dict, string key)
        {
            // Same as the Dictionary overload; that one is kept so calls on a concrete Dictionary
            // resolve without ambiguity.
            string strValue = string.Empty;
            if (!dict.TryGetValue(key, out strValue))
            {
                strValue = string.Empty;
            }
            return strValue;
        }

        /// <summary>
        /// Parses a dictionary to pull league name value.
        /// </summary>
        /// <param name="dict">The dictionary to search</param>
        /// <param name="leagueName">league name as enum</param>
        /// <returns>A boolean indicating if a league value was retrieved</returns>
        public static bool TryGetLeague(this IDictionary<string, string> dict, out Microsoft.AppEx.Sports.SportsEnums.League leagueName)
        {
            // A missing "leagueName" key gives an empty string, which fails the parse and returns
            // false.
            string strValue = dict.GetUISafeValue("leagueName");

            // Parsing ignores case, so "nfl" and "NFL" both match; leagueName is the enum default
            // when this returns false.
            if (Enum.TryParse<Microsoft.AppEx.Sports.SportsEnums.League>(strValue, true, out leagueName))
            {
                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Build a stat value from a paramterized list of feed paths
        /// </summary>
        /// <param name="feedPaths">Comma delimted list of feed paths. The last entry is the string used to
        /// join the values found at the preceding paths.</param>
        /// <param name="feedPathPrefix">Prefix to append to the begining of the feed path.</param>
        /// <param name="data">Data dictionary holding the stat values.</param>
        /// <returns>UI value for the stat</returns>
        public static string ConstructStatValue(string feedPaths, string feedPathPrefix, Dictionary<string, string> data)
        {
            string statValue = string.Empty;
            string tempHolder;
            if (feedPaths != null)
            {
                // For "a,b, / " the values at a and b are joined with " / "; a single entry with
                // no separator leaves statValue empty.
                var paths = feedPaths.Split(',');
                if (paths.Length >= 2)
                {
                    // The last entry is the join text, not a path, so the loop stops one short of
                    // it.
                    var combiningChar = paths[paths.Length-1];
                    var lastPathIndex = paths.Length - 1;
                    var lastPath = string.Empty;
                    for (var j = 0; j < lastPathIndex; j++)
                    {
                        if (j != 0)
                        {
                            statValue += combiningChar;
                        }

                        // With prefix "home" and path "pts" the key looked up is "home.pts".
                        lastPath = !string.IsNullOrEmpty(feedPathPrefix) ? feedPathPrefix + "." + paths[j] : paths[j];

                        tempHolder = data.GetUISafeValue(lastPath); 
                    

                        // One missing value replaces the whole partial result with the default, so
                        // a half-built "12 / " is never shown.
                        if (tempHolder != string.Empty)
                        {
                            statValue += tempHolder;
                        }
                        else
                        {
                            statValue = SportsStaticData.DefaultStatValue;
                            break;
                        }
                    }
                }
            }
            else
            {
                // A null path list gives the localized default, while a list too short to hold a
                // path gives the empty string.
                statValue = LocStrings.GetString("DefaultStatValue");
            }
            return statValue;
        }

        /// <summary>
        /// Attempts to normalize a stat value. Current application is to add commas to long numbers (1000+).
        /// </summary>
        /// <param name="stat">Stat value to normalize</param>
        /// <returns>Normalized stat value</returns>
        public static string NormalizeStatValue(string stat)
        {
            int statIntValue = 0;
            string normalized = stat;

            // Text that is not a whole int, such as "12.5" or "1,234", is returned unchanged.
            if (int.TryParse(stat, out statIntValue))
            {
                // Values below 1000, including negatives, keep their original text, so "-1500" is
                // never grouped.
                if (statIntValue >= 1000)
                {
                    // The "0,000" pattern groups thousands with the current culture's separator
                    // and pads to four digits, so 1000 becomes "1,000" in en-US.
                    normalized = string.Format(
                        CultureInfo.CurrentCulture, "{0:0,000}", statIntValue);
                }
            }

            return normalized;
        }

        /// <summary>
        /// Builds a sort key for NBA games: a state digit, then 20 minus the quarter, then
        /// two-digit minutes and seconds. Pre-Game, Q3, 5:07 gives "3170507".
        /// </summary>
        public static string NBASetTimeStamp(string gameState, int currentQuarter = 0, int minutesRemaining = 0, int secondsRemaining = 0)
        {
            IReadOnlyDictionary<string, string> gameStateMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "Pre-Game", "3" },
                { "In-Progress", "2" },
                { "Final", "1" }                
            };
            
            // The quarter is subtracted from 20 so that later quarters sort lower; quarters above
            // 20 give a negative value and break the fixed width.
            var quarter = 20 - currentQuarter;
            // An unknown state gets no prefix, so its key is one digit shorter than the others and
            // will not sort in line with them.
            var prefix = gameStateMap.ContainsKey(gameState) ? gameStateMap[gameState] : string.Empty;
            // The invariant culture keeps the digits fixed whatever the phone's region is.
            var convertedRemainingTime = string.Format(CultureInfo.InvariantCulture, "{0:00}{1:00}{2:00}", quarter, minutesRemaining, secondsRemaining);

            var timeStamp = prefix + convertedRemainingTime;

            return timeStamp;
        }

        /// <summary>
        /// Checks whether the response is stale response or not.
        /// </summary>
        /// <param name="responseData">response data</param>
        /// <returns>a boolean value indicating stale response status</returns>
        internal static bool CheckForStaleResponse(ResponseData[] responseData)
        {
            // An empty or null set is treated as fresh.
            if (responseData == null || responseData.Length == 0)
            {
                return false;
            }

            foreach (ResponseData response in responseData)
            {
                // One stale entry makes the whole set stale.
                if (response.IsStaleResponse)
                {
                    return true;
                }
            }

            return false;
        }
       
        /// <summary>
        /// Checks whether the response is stale response or not.
        /// </summary>
        /// <param name="responseData">response data</param>
        /// <returns>a boolean value indicating stale response status</returns>
        internal static bool CheckForStaleResponse(ResponseData responseData)
        {
            if (responseData == null)
            {
                return false;
            }

            return CheckForStaleResponse(new ResponseData[] { responseData });
        }

        /// <summary>
        /// Sets response last update time
        /// </summary>
        /// <param name="responseData">response data</param>
        /// <returns>last update time</returns>
        internal static DateTimeOffset SetResponseLastUpdateTime(ResponseData[] responseData)
        {
            // Starts from now and keeps the oldest LastUpdateTime, so the result reports the least
            // recent data in the set; an empty set reports now.
            DateTimeOffset lastUpdateTime = DateTimeOffset.Now;

            if (responseData == null || responseData.Length == 0)
            {
                return lastUpdateTime;
            }

            foreach (ResponseData response in responseData)
            {
                if (response.LastUpdateTime < lastUpdateTime)
                {
                    lastUpdateTime = response.LastUpdateTime;
                }
            }

            return lastUpdateTime;
        }

        /// <summary>
        /// Sets response last update time
        /// </summary>
        /// <param name="responseData">response data</param>
        /// <returns>last update time</returns>
        internal static DateTimeOffset SetResponseLastUpdateTime(ResponseData responseData)
        {
            // A null response returns the local current time, converted implicitly to
            // DateTimeOffset.
            DateTime lastUpdateTime = DateTime.Now;

            if (responseData == null)
            {
                return lastUpdateTime;
            }

            return SetResponseLastUpdateTime(new ResponseData[] { responseData });
        }

        /// <summary>
        /// Updates stalensess parameters for a DM.
        /// </summary>
        /// <param name="responseData">response data</param>
        internal static void UpdateStalenessParametersForDM(ResponseData responseData)
        {
            // Data objects that are not ISportsBaseDataModel are left untouched.
            ISportsBaseDataModel sportsDM = responseData.DataObject as ISportsBaseDataModel;

            if (sportsDM == null)
            {
                return;
            }

            sportsDM.IsStaleResponse = SportsHelperFunctions.CheckForStaleResponse(responseData);
            sportsDM.LastUpdateTime = SportsHelperFunctions.SetResponseLastUpdateTime(responseData);
            // A cached copy and a not-modified server reply both count as no new progress.
            sportsDM.ProgressResponseNotModified = responseData.IsCachedResponse || responseData.ServerResponseNotModified;
        }

        /// <summary>
        /// Updates reference strings.
        /// </summary>
        /// <param name="refrenceStrings">reference strings</param>
        /// <param name="entryList">entry list</param>
        internal static void UpdateReferenceStrings(IList<string> refrenceStrings, IList<LeagueScheduleTableEntry> entryList)
        {
            // An empty reference list is first padded with one empty string per entry so the index
            // loop below stays in range.
            if (refrenceStrings.Count == 0)
            {
                foreach (LeagueScheduleTableEntry entry in entryList)
                {
                    refrenceStrings.Add(string.Empty);
                }
            }

            // Keeps the longest Text seen at each position across calls, for example to size
            // columns; a non-empty reference list shorter than entryList throws here.
            for (int localCount = 0; localCount < entryList.Count; localCount++)
            {
                if (refrenceStrings.ElementAt(localCount).Length < entryList.ElementAt(localCount).Text.Length)
                {
                    string reference = entryList.ElementAt(localCount).Text;
                    refrenceStrings.RemoveAt(localCount);
                    refrenceStrings.Insert(localCount, reference);
                }
            }
        }

        /// <summary>
        /// Assigns ranks.
        /// </summary>
        /// <param name="leadingEntitiesList">leading entities list</param>
        internal static void AssignRanks(IList<LeadingEntitiesType> leadingEntitiesList)
        {
            // Entries that already have a rank keep it; only blank ranks are filled with their
            // position, starting at 1.
            if (leadingEntitiesList != null)
            {
                foreach (LeadingEntitiesType leadingEntities in leadingEntitiesList)
                {
                    IList<LeadingEntityType> leadingEntityTypeList = leadingEntities.Entities;
                    if (leadingEntityTypeList != null)
                    {
                        for (int idx = 0, numberOfEntities = leadingEntityTypeList.Count; idx < numberOfEntities; idx++)
                        {
                            if (string.IsNullOrEmpty(leadingEntityTypeList[idx].Rank))
                            {
                                leadingEntityTypeList[idx].Rank = (idx + 1).ToString(CultureInfo.CurrentCulture);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike TryGetLeague, this parse is case sensitive, and an unknown or null name gives
        /// Sport.None.
        /// </summary>
        public static Sport GetSportsType(string league)
        {
            League leagueEnum; 
            Sport result = Sport.None;
            if (Enum.TryParse<League>(league, out leagueEnum))
            {
                result = Utils.GetSportsFromLeague(leagueEnum);
            }

            return result;
        }

        public static BackendServiceName GetServiceNameFromUiQuery(IUiQuery uiQuery)
        {
            // Only the first backend query decides the service; with no queries the result is
            // None.
            if (uiQuery == null || uiQuery.BackendQueryList == null || uiQuery.BackendQueryList.Count < 1)
            {
                return BackendServiceName.None;
            }

            return uiQuery.BackendQueryList[0].ServiceName;
        }
    }
}
