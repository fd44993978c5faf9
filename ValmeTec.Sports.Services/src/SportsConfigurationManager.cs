using System;
using System.Collections.Generic;
using Microsoft.AppEx.Sports.Schemas.App;
using Microsoft.AppEx.Sports.SportsEnums;
using Platform.Configuration;
using Platform.Globalization;
using Microsoft.AppEx.Sports.Schemas.Sports;
using ValmeTec.Sports.Services.Storage;
using ValmeTec.Sports.Services.TypeDefs;

namespace ValmeTec.Sports.Services
{
    /// <summary>
    /// In-memory cache of Sports All Product Settings Data file.
    /// </summary>
    public sealed class SportsConfigurationManager
    {
        /// <summary>
        /// Lazy creates the singleton once, on first use of Instance, with its default thread-safe
        /// publication.
        /// </summary>
        private static readonly Lazy<SportsConfigurationManager> instance = new Lazy<SportsConfigurationManager>(() => new SportsConfigurationManager());

        /// <summary>
        /// Gets the leagues supported by clients on a given platform.
        /// </summary>
        public IList<League> SupportedLeagues
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the AllSportsInfo
        /// </summary>
        public AppAllSportsInfoSchema AllSportsInfo
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the leagues info.
        /// </summary>
        public IDictionary<League, LeagueMetaInfoSchema> LeagueInfoTable
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the sports info.
        /// </summary>
        public IDictionary<Sport, SportMetaInfoSchema> SportInfoTable
        {
            get;
            private set;
        }

		/// <summary>
		/// The tables start empty so lookups before initialization return empty results instead of
		/// failing on null.
		/// </summary>
		private SportsConfigurationManager()
        {
            this.SupportedLeagues = new List<League>();
            this.LeagueInfoTable = new Dictionary<League, LeagueMetaInfoSchema>();
            this.SportInfoTable = new Dictionary<Sport, SportMetaInfoSchema>();
        }

        /// <summary>
        /// Initializes all sports info provided in sportsData.
        /// </summary>
        /// <param name="sportsData">All sports data</param>
        public static bool InitializeAllSportsInfo(AppAllSportsInfoSchema sportsData)
        {
            // A null payload leaves the cached settings untouched and reports failure.
            if (sportsData == null)
            {
                return false;
            }
            
            Instance.AllSportsInfo = sportsData;

            var leagues = Instance.LeagueInfoTable;
            leagues.Clear();
            Instance.SupportedLeagues.Clear();
            // Names that do not parse as a League are skipped, so unknown leagues from the server
            // never reach the tables.
            foreach (LeagueMetaInfoSchema info in sportsData.LeaguesInfo)
            {
                var leagueId = info.LeagueName;
                League league = League.None;
                if (Enum.TryParse(leagueId, out league))
                {
                    // For a duplicated league name the first entry wins; later ones are ignored in
                    // the table and the supported list.
                    if (!leagues.ContainsKey(league))
                    {
                        Instance.SupportedLeagues.Add(league);
                        leagues[league] = info;
                    }
                }
            }

            var sports = Instance.SportInfoTable;
            sports.Clear();
            foreach (SportMetaInfoSchema info in sportsData.SportsInfo)
            {
                var sportId = info.SportName;
                var sport = Sport.none;
                if (System.Enum.TryParse(sportId, out sport))
                {
                    // As with leagues, the first entry for a duplicated sport wins.
                    if (!sports.ContainsKey(sport))
                    {
                        sports[sport] = info;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Gets the singleton instance
        /// </summary>
        public static SportsConfigurationManager Instance
        {
            get
            {
                return instance.Value;
            }
        }

        /// <summary>
        /// Gets the user sports selection from roaming data storage
        /// </summary>
        /// <returns></returns>
        public static IList<object> GetUserSports()
        {
            var roamingDataMgr = RoamingDataManager.Instance;
            IList<object> userSelectedLeagues;
            if (!roamingDataMgr.TryReadCollection(SportsEntityCollectionType.MyLeagues.ToString(), out userSelectedLeagues))
            {
                // A failed read returns a new empty list, so callers never get null.
                return new List<object>();
            }

            return userSelectedLeagues;
        }

        /// <summary>
        /// Returns a list of pages for a particular sport
        /// </summary>
        /// <returns>list of pages</returns>
        public static IList<string> GetSportPages()
        {
            return null;
        }

        /// <summary>
        /// Returns a list of clusters for a particular page
        /// </summary>
        /// <param name="sports">Type of/name of the sports</param>
        /// <param name="page">name of the page</param>
        /// <returns>list of clusters</returns>
        public static IList<ClusterConfigType> GetPageClusters(string sports, string page)
        {
            return null;
        }

      /// <summary>
        /// Get all the modules for game cluster
        /// </summary>
        /// <returns>list of modules for the cluster</returns>
        public static IList<string> GetClusterModules()
        {
            return null;
        }

        /// <summary>
        /// Get the Static Resources Server path from appsettings
        /// </summary>
        /// <returns>StaticResourcesServerPath from appsettings.config</returns>
        public static string GetStaticResourcesServerPath()
        {
            string staticResourcesServerPath = ConfigurationManager.Custom.GetString("StaticResourcesServerPath");
            return staticResourcesServerPath;
        }

        /// <summary>
        /// Get the CMS App Tile Notification URL from appsettings
        /// </summary>
        /// <returns>CmsAppTileNotificationURL from appsettings.config</returns>
        public static string GetCmsAppTileNotificationUrl()
        {
            var url = ConfigurationManager.Custom.GetString("CMSAppTileNotificationUrl");
            var market = Marketization.GetCurrentMarket();
            // Replaces the {market} placeholder with the current market in lower case; "en-US"
            // becomes "en-us".
            url = url.Replace("{market}", market.ToLowerInvariant());
            return url;
        }

        /// <summary>
        /// Get the CMS League Tile Notification URL from appsettings
        /// </summary>
        /// <returns>CmsLeagueTileNotificationURL from appsettings.config</returns>
        public static string GetCmsLeagueTileNotificationUrl()
        {
            var url = ConfigurationManager.Custom.GetString("CMSSecondaryTileLeagueNotificationUrl");
            var market = Marketization.GetCurrentMarket();
            url = url.Replace("{market}", market.ToLowerInvariant());
            return url;
        }

        /// <summary>
        /// Get the CMS League Static ID's by league name from appsettings
        /// </summary>
        /// <returns>Dictionary containing leagueName and cms id</returns>
        public static Dictionary<string, string> GetLeagueTileCmsMappings()
        {
            // Only string-valued entries are copied; a repeated key would make Add throw.
            var cmsIdsName = "LeagueTileCmsIDs";
            var ids = new Dictionary<string, string>();
            // Build Dictionary of LeagueTileCmsIDs with corresponding League Name as the key
            var idDictionary = ConfigurationManager.Custom.GetDictionary(cmsIdsName);
            if (idDictionary != null)
            {
                foreach (var idDictionaryItem in idDictionary)
                {
                    // Don't bother with config items that aren't strings
                    var idItem = idDictionaryItem.Value as StringConfigurationItem;
                    if (idItem != null)
                    {
                        ids.Add(idDictionaryItem.Key, idItem.Value);
                    }
                }
            }

            return ids;
        }

        /// <summary>
        /// Determine whether logos are enabled for a given league
        /// </summary>
        /// <param name="leagueName">League Name</param>
        /// <param name="imageType">The kind of logo in question</param>
        /// <returns>True if the league should use those kind of logos, false otherwise</returns>
        public static bool AreLeagueLogosEnabled(string leagueName, string imageType)
        {
            // Logos default to enabled; a missing or unparsable setting such as "yes" keeps them
            // on.
            bool logosEnabled = true;
            // The league dictionary is named "<league>Config", and the key
            // "<imageType>LogosEnabled", for example "TeamLogosEnabled".
            var leagueConfig = ConfigurationManager.Custom.GetDictionary(leagueName + "Config");
            var logosEnabledString = leagueConfig.GetString(imageType + "LogosEnabled");
            if (!bool.TryParse(logosEnabledString, out logosEnabled))
            {
                logosEnabled = true;
            }

            return logosEnabled;
        }

        /// <summary>
        /// Determine whether search logos are enabled for a given league
        /// </summary>
        /// <param name="leagueName">League Name</param>
        /// <param name="imageType">The kind of logo in question</param>
        /// <returns>True if the logo should be used for search, false otherwise</returns>
        public static bool AreSearchLeagueLogosEnabled(string leagueName, string imageType)
        {
            // Same default as AreLeagueLogosEnabled: anything that is not "true" or "false" leaves
            // search logos enabled.
            bool searchLogosEnabled = true;
            var leagueConfig = ConfigurationManager.Custom.GetDictionary(leagueName + "Config");
            var searchLogosEnabledString = leagueConfig.GetString(imageType + "SearchLogosEnabled");
            if (!bool.TryParse(searchLogosEnabledString, out searchLogosEnabled))
            {
                searchLogosEnabled = true;
            }

            return searchLogosEnabled;
        }

        /// <summary>
        /// Determine whether player headshots can be shared within the app
        /// </summary>
        /// <param name="leagueName">League Name</param>
        /// <returns>True if player headshots are allowed to be shared in the given league, false otherwise</returns>
        public static bool ArePlayerHeadshotsSharable(string leagueName)
        {
            var leagueConfig = ConfigurationManager.Custom.GetDictionary(leagueName + "Config");
            // Headshots stay sharable unless the league config sets the flag to false.
            return leagueConfig.GetBool("PlayerHeadshotsSharable", /*default*/ true);
        }
				
        /// <summary>
        /// Gets all the supported leagues.
        /// </summary>
        /// <returns></returns>
        public static IList<object> GetAllLeagueNames()
        {
            var leagues = new List<object>();

            var leagueList = SportsConfigurationManager.GetAllLeagues();

            foreach (var league in leagueList)
            {
                // Names are returned as League enum strings, the same form stored in the MyLeagues
                // collection.
                leagues.Add(league.ToString());
            }

            return leagues;
        }

        /// <summary>
        /// Gets the league meta info.
        /// </summary>
        /// <param name="leagueName">Name of the league.</param>
        /// <returns></returns>
        public static object GetLeagueInfo(string leagueName)
        {
            var leaguesInfo = SportsConfigurationManager.Instance.LeagueInfoTable;
            if (leaguesInfo == null)
            {
                return null;
            }

            var league = League.None;
            // Both an unparsable name and a league missing from the table return null.
            if (Enum.TryParse(leagueName, out league) && leaguesInfo.ContainsKey(league))
            {
                return leaguesInfo[league];
            }

            return null;
        }

        /// <summary>
        /// Gets tlist of sports supported
        /// </summary>
        /// <returns></returns>
        public static IList<object> GetAllSportsNamesFreOffline()
        {
            var generatedList = new List<object>();
            // Only string items that parse as a Sport are kept, so the offline list matches names
            // accepted elsewhere.
            var sports = ConfigurationManager.Custom.GetList("StaticSupportedSports");
            if (sports == null || sports.Value == null)
            {
                // return empty list
                return generatedList;
            }       
            
            foreach (var sport in sports.Value)
            {
                var sportConfigItem = sport as StringConfigurationItem;
                var sportCategory = Sport.none;
                if (sportConfigItem != null)
                {
                    if (Enum.TryParse(sportConfigItem.Value, out sportCategory))
                    {
                        generatedList.Add(sportConfigItem.Value);
                    }
                }
            }

            return generatedList;
        }

        /// <summary>
        /// Gets the league display name.
        /// </summary>
        /// <param name="leagueName">Name of the league.</param>
        /// <returns></returns>
        public static string GetLeagueDisplayText(string leagueName)
        {
            var leaguesInfo = SportsConfigurationManager.Instance.LeagueInfoTable;
            if (leaguesInfo == null)
            {
                return string.Empty;
            }

            var league = League.None;
            // An unknown or unconfigured league gives an empty string, never null.
            if (Enum.TryParse(leagueName, out league) && leaguesInfo.ContainsKey(league))
            {
                return leaguesInfo[league].LeagueDisplayName;
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the sport display text.
        /// </summary>
        /// <param name="sportName">Name of the sport.</param>
        /// <returns></returns>
        public static string GetSportDisplayText(string sportName)
        {
            var sportsInfo = SportsConfigurationManager.Instance.SportInfoTable;
            if (sportsInfo == null)
            {
                return string.Empty;
            }

            var sport = Sport.none;
            // An unknown or unconfigured sport gives an empty string, never null.
            if (Enum.TryParse(sportName, out sport) && sportsInfo.ContainsKey(sport))
            {
                return sportsInfo[sport].SportDisplayName;
            }

            return string.Empty;
        }

        /// <summary>
        /// Get a List of all Sports
        /// </summary>
        /// <returns></returns>
        public static IList<object> GetAllSportsNames()
        {
            var sportsList = new List<object>();

            if (SportsConfigurationManager.Instance.AllSportsInfo == null ||
                SportsConfigurationManager.Instance.AllSportsInfo.SportsInfo == null)
            {
                return sportsList;
            }

            foreach (SportMetaInfoSchema sportInfo in SportsConfigurationManager.Instance.AllSportsInfo.SportsInfo)
            {
                var sport = Sport.none;
                if (Enum.TryParse(sportInfo.SportName, out sport))
                {
                    sportsList.Add(sportInfo.SportName);
                }
            }

            return sportsList;
        }

        /// <summary>
        /// Gets all the supported leagues. For internal use only
        /// </summary>
        /// <returns></returns>
        public static IList<League> GetAllLeagues()
        {
            // Returns the live list rather than a copy, so callers can change the cached supported
            // leagues.
            return Instance.SupportedLeagues;
        }
        /// <summary>
        /// Get a List of all League Names from configDataStatic.XML
        /// </summary>
        /// <returns></returns>
        public static IList<object> GetAllLeagueNamesFreOffline()
        {
            var generatedList = new List<object>();
            var leagues = ConfigurationManager.Custom.GetList("StaticSupportedLeagues");
            if (leagues == null || leagues.Value == null)
            {
                // return empty list
                return generatedList;
            }

            foreach (var league in leagues.Value)
            {
                var leagueConfigItem = league as StringConfigurationItem;
                var leagueCategory = League.None;
                if (leagueConfigItem != null)
                {
                    if (Enum.TryParse(leagueConfigItem.Value, out leagueCategory))
                    {
                        generatedList.Add(leagueConfigItem.Value);
                    }
                }

            }

            return generatedList;
        }

        /// <summary>
        /// Get a List of Default League Names
        /// </summary>
        /// <returns></returns>
        public static IList<object> GetDefaultLeagueNames()
        {
            var defLeagues = new List<object>();

            if (SportsConfigurationManager.Instance.AllSportsInfo == null ||
                SportsConfigurationManager.Instance.AllSportsInfo.DefaultLeagues == null)
            {
                return defLeagues;
            }

            foreach (string defLeague in SportsConfigurationManager.Instance.AllSportsInfo.DefaultLeagues)
            {
                var league = League.None;
                if (Enum.TryParse(defLeague, out league))
                {
                    defLeagues.Add(defLeague);
                }
            }

            return defLeagues;
        }


        /// <summary>
        /// Get a List of Default League Names for FRE Offline
        /// </summary>
        /// <returns></returns>
        public static IList<object> GetDefaultLeagueNamesFreOffline()
        {
            var generatedList = new List<object>();

            // read data once from cfg.xml file
            var defaultLeaguesConfig = ConfigurationManager.Custom.GetDictionary("DefaultEnabledLeagues");
            var defaultLeagues = defaultLeaguesConfig.GetList("Leagues");
            // The fallback dictionary is read only when the primary list exists and is empty; a
            // missing primary list does not trigger it.
            if (defaultLeagues != null && defaultLeagues.Value != null && defaultLeagues.Value.Count == 0)
            {
                // read again from config.xml
                defaultLeaguesConfig = ConfigurationManager.Custom.GetDictionary("DefaultEnabledLeaguesFallBack");
                defaultLeagues = defaultLeaguesConfig.GetList("Leagues");
            }
            // After the fallback an empty or missing list still yields an empty result.
            if (defaultLeagues == null || defaultLeagues.Value == null || defaultLeagues.Value.Count == 0)
            {
                // return empty list
                return generatedList;
            }

            foreach (var league in defaultLeagues.Value)
            {
                var leagueConfigItem = league as StringConfigurationItem;
                var leagueCategory = League.None;
                if (leagueConfigItem != null)
                {
                    if (Enum.TryParse(leagueConfigItem.Value, out leagueCategory))
                    {
                        generatedList.Add(leagueConfigItem.Value);
                    }
                }
            }

            return generatedList;
        }


        /// <summary>
        /// Decides whether to block the legend.
        /// </summary>
        /// <returns></returns>
        public static bool ShouldBlockLegend()
        {
            // read data once from cfg.xml file
            bool shouldBlock = ConfigurationManager.Custom.GetBool("ShouldBlockLegend");
            return shouldBlock;
        }

        /// <summary>
        /// Get the must block languages names.
        /// </summary>
        /// <returns></returns>
        public static IList<string> GetLegendBlockedLangs()
        {
            var generatedList = new List<string>();
            // read data once from cfg.xml file
            var blockedLanguages = ConfigurationManager.Custom.GetList("LegendBlockedLangs");
            if (blockedLanguages == null || blockedLanguages.Value == null)
            {
                // return empty list
                return generatedList;
            }

            foreach (var language in blockedLanguages.Value)
            {
                var languageConfigItem = language as StringConfigurationItem;
                if (languageConfigItem != null)
                {
                    // Language names are lower-cased so comparisons ignore the casing in config.
                    generatedList.Add(languageConfigItem.Value.ToLowerInvariant());
                }
            }

            return generatedList;
        }

        /// <summary>
        /// Check whether the editorial collection should default to En-WW if the region enabled is en-US
        /// </summary>
        /// <returns>true if server should default to En-WW, false otherwise</returns>
        public static bool IsEditorialCollectionDefaultEnWWToEnUS(EditorialCollectionType collectionType)
        {
            var editorialCollectionConfig = ConfigurationManager.Custom.GetDictionary("EditorialCollectionDefaultEnWWToEnUS");           
            // A missing dictionary or key means no defaulting.
            return editorialCollectionConfig != null && editorialCollectionConfig.GetBool(collectionType.ToString(), false);
        }
        
        /// <summary>
        /// Get the MiddleTier Server
        /// </summary>
        public static string GetMiddleTierServer(string key)
        {
            return GetStringValueFromDictionary("MiddleTierServerEnvironments", key);
        }

        /// <summary>
        /// Get theMiddleTier Tile Server
        /// </summary>
        public static string GetMiddleTierTileServer(string key)
        {
            return GetStringValueFromDictionary("MiddleTierTileServerEnvironments", key);
        }

        /// <summary>
        /// Get the middle tier Environment list
        /// </summary>
        /// <returns></returns>
        public static IList<string> GetMiddleTierEnvList()
        {
            return GetDictionaryKeys("MiddleTierServerEnvironments");
        }

        private static List<string> GetDictionaryKeys(string dictionaryName)
        {
            List<string> generatedList = new List<string>();

            if (string.IsNullOrEmpty(dictionaryName))
            {
                return generatedList;
            }

            var dictionaryItem = ConfigurationManager.Custom.GetDictionary(dictionaryName);
            if (dictionaryItem == null || dictionaryItem.Value == null)
            {
                // return empty list
                return generatedList;
            }

            foreach (var key in dictionaryItem.Value.Keys)
            {
                generatedList.Add(key);
            }

            return generatedList;
        }

        /// <summary>
        /// Any missing name, key, dictionary, entry or non-string value gives an empty string,
        /// never null.
        /// </summary>
        private static string GetStringValueFromDictionary(string dictionaryName, string key)
        {
            var strValue = string.Empty;

            if (string.IsNullOrEmpty(dictionaryName) || string.IsNullOrEmpty(key))
            {
                return strValue;
            }

            var dictionaryItem = ConfigurationManager.Custom.GetDictionary(dictionaryName);
            if (dictionaryItem == null || dictionaryItem.Value == null)
            {
                return strValue;
            }

            object valueHolder;
            if (!dictionaryItem.Value.TryGetValue(key, out valueHolder))
            {
                return strValue;
            }

            var configStringItem = valueHolder as StringConfigurationItem;
            if (configStringItem == null || configStringItem.Value == null)
            {
                return strValue;
            }

            strValue = configStringItem.Value;
            
            return strValue;
        }
    }
}
