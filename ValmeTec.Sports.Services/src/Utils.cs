using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using Microsoft.AppEx.Sports.SportsEnums;
using System.Text.RegularExpressions;
using ValmeTec.Sports.Services.Utilities;
using Platform.Utilities;
using ValmeTec.Sports.Services.TypeDefs;

namespace ValmeTec.Sports.Services
{
    public static class Utils
    {
        /// <summary>
        /// Captures the value after the last "market=" up to the next '&amp;' or the end. The
        /// greedy ".*" makes the last occurrence win.
        /// </summary>
        private static Regex MarketRegex = new Regex(".*market=([^&]*)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// All the platform based heuristic scenarios here. Which we might need to remove in the later releases.
        /// </summary>
        /// <returns>flag indicating whether we should enable dropdown.</returns>
        public static bool EnableEnvDropDown()
        {
            return false;
        }

        /// <summary>
        /// Provide utility method to check if the string is a valid league type
        /// </summary>
        /// <param name="league">: String represents league name</param>
        /// <returns>flag indicating whether the string is a valid league type, assume that all league types could be cast from string</returns>
        public static bool IsValidLeagueType(string league)
        {
            League leagueType;
            if (Enum.TryParse(league, out leagueType))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// This is a case-sensitive parse, and numeric strings also pass.
        /// </summary>
        public static bool IsValidSportType(string sports)
        {
            Sport sportsType;
            if (Enum.TryParse(sports, out sportsType))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Provide utility method to check if the string is a valid league type
        /// </summary>
        /// <param name="league">: String represents league name</param>
        /// <returns>flag indicating whether the string is a valid league type, assume that all league types could be cast from string</returns>
        public static bool IsValidLeagueTypeStrict(string league)
        {
            League leagueType;
            // Excludes the placeholder leagues AllSports, AllTennis and Unknown. The parse is
            // case-sensitive.
            if (Enum.TryParse(league, out leagueType) && leagueType != League.AllSports && leagueType != League.AllTennis && leagueType != League.Unknown)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Provide utility methold to give the string a valid case
        /// </summary>
        /// <param name="league">: String represents league name</param>
        /// <returns>a string with valid case</returns>
        public static string ToValidLeagueTypeCase(string league)
        {
            // Normalises the case. For example, "nfl_us" becomes "NFL_US" if that member exists.
            // Unparsable input gives "Unknown".
            League leagueType;
            if (Enum.TryParse(league, true, out leagueType))
            {
                return leagueType.ToString();
            }

            return League.Unknown.ToString();
        }

        /// <summary>
        /// Provides a check for US Market
        /// </summary>
        /// <returns>true if US Market, false otherwise</returns>
        public static bool CheckUSMarket()
        {
            var temp = Globalization.GetCurrentMarket();
            var lookForMarket = "US";
            // Compares the suffix ignoring case, so "en-us" and "es-US" both count. A null market
            // throws.
            var isUSMarket = temp.EndsWith(lookForMarket, StringComparison.OrdinalIgnoreCase);
            if (isUSMarket)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Provide utility method to check if the string stands for a soccer league
        /// </summary>
        /// <param name="league">: String represents league name</param>
        /// <returns>flag indicating whether the string stands for a soccer league, assume that all league types could be cast from string</returns>
        public static bool IsSoccerLeague(string league)
        {
            League leagueType;
            if (Enum.TryParse(league, out leagueType))
            {
                if (SportsHelperFunctions.IsSoccerLeague(leagueType))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unparsable leagues, and leagues with no sport mapping, return "default" rather than
        /// "Unknown".
        /// </summary>
        public static string GetSportsFromLeague(string leagueName)
        {
            League leagueType;
            if (!Enum.TryParse(leagueName, out leagueType))
            {
                return "default";
            }

            var sports = GetSportsFromLeague(leagueType);
            if (sports == Sport.Unknown)
            {
                return "default";
            }

            return sports.ToString();
        }

        internal static Sport GetSportsFromLeague(League leagueType)
        {
            Sport sportsType;
            var leagueStr = leagueType.ToString();
            // The sport is taken from the part before the first '_'. For example, "NFL_US" parses
            // "NFL", and that succeeds only if Sport has that member.
            var splitedStr = leagueStr.Split('_');

            if (Enum.TryParse(splitedStr[0], out sportsType))
            {
                return sportsType;
            }
            
            //For some leagues that not defined in enum SportsType, return the valid sports for special.
            switch (leagueType)
            {
                case League.NCAAA:
                    sportsType = Sport.Baseball;
                    break;
                case League.NCAAM:
                    // This case returns directly. The other cases set sportsType and break, which
                    // gives the same result.
                    return sportsType = Sport.Basketball;
                case League.NCAAW:
                    sportsType = Sport.WomensBasketball;
                    break;
                case League.NHRA:
                    sportsType = Sport.Motor;
                    break;
                case League.NASCAR:
                    sportsType = Sport.StockCar;
                    break;
                case League.IndyCar:
                case League.F1:
                    sportsType = Sport.OpenWheel;
                    break;
                case League.FantasyF1:
                case League.FantasyNFL:
                case League.FantasyBB:
                case League.FantasyMLB:
                case League.FantasyNBA:
                case League.FantasyNHL:
                case League.FantasyWFC:
                case League.FantasyHwFC:
                    sportsType = Sport.Fantasy;
                    break;
                default:
                    sportsType = Sport.Unknown;
                    break;
            }

            return sportsType;
        }

        internal static string UppercaseFirst(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }
            else if (str.Length == 1)
            {
                return str.ToUpper();
            }
            else
            {
                    // Only the first character is uppercased, and ToUpper uses the current
                    // culture.
                    return char.ToUpper(str[0]) + str.Substring(1);
            }
        }

        public static string GetEnumAsString(ScheduleType scheduleType)
        {
            return scheduleType.ToString();
        }

        public static string GetEntityMarket(string articleUrl)
        {
            if (articleUrl != null && MarketRegex.IsMatch(articleUrl))
            {
                return MarketRegex.Match(articleUrl).Groups[1].Value;
            }

            return string.Empty;
        }

        /// <summary>
        /// check if the string is defined editorial collection type
        /// </summary>
        /// <param name="collectionType">string represents collection type</param>
        /// <returns>flag indicating is valid handling type</returns>
        public static bool IsValidEditorialCollectionType(string collectionType)
        {
            EditorialCollectionType type;
            // Unknown, and anything that fails to parse, both count as invalid.
            if (Enum.TryParse(collectionType, out type) && type != EditorialCollectionType.Unknown)
            {
                return true;
            }

            return false;
        }

        public static EditorialCollectionType GetEditorialCollectionType(string collectionType)
        {
            EditorialCollectionType type;
            if (Enum.TryParse(collectionType, out type))
            {
                return type;
            }

            return EditorialCollectionType.Unknown;
        }

        public static string GetEditorialCollectionMarket(EditorialCollectionType collectionType)
        {
            var market = Globalization.GetCurrentMarket();
            // Only the worldwide English market can be redirected. Every other market is returned
            // as it is.
            var marketEnWW = market.Equals("en-WW", StringComparison.OrdinalIgnoreCase);
            if (!marketEnWW)
            {
                return market;
            }

            var useEnWW = SportsConfigurationManager.IsEditorialCollectionDefaultEnWWToEnUS(collectionType);
            if (!useEnWW)
            {
                return market;
            }
            else
            {
                // A lowercase literal is returned here, while the other paths return the market in
                // its original case.
                return "en-us";
            }
        }

    }
}
