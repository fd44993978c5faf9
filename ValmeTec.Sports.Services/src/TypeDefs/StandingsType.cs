/*
 * Defines the standings row shared across leagues and three division-keyed containers for NBA, MLB
 * and NHL standings. StandingsType carries every column as text, with an image, home/away style
 * records and streaks as nested objects, and an integer Index, so one shape covers win/loss,
 * points and goals based tables. Each division container exposes one list per division, typed as
 * object, and starts with empty lists.
 */
using System;
using System.Collections.Generic;

namespace ValmeTec.Sports.Services.TypeDefs
{
    /// <summary>
    /// Every text column is a string, so numbers such as wins or games back arrive preformatted and
    /// need parsing before any arithmetic; sorted as strings, "10" would come before "9".
    /// </summary>
    public sealed class StandingsType
    {
        /// <summary>
        /// Initializes every string to empty and every nested object to a fresh instance, so a new
        /// row never holds null members; a setter can still assign null afterwards.
        /// </summary>
        public StandingsType()
        {
            Localid = string.Empty;
            Fullteamname = string.Empty;
            Wins = string.Empty;
            Losses = string.Empty;
            Ties = string.Empty;
            Winningpercentage = string.Empty;
            Divisionname = string.Empty;
            Teamname = string.Empty;
            TeamImg = new Image();
            ClinchedInfo = string.Empty;
            GamesBack = string.Empty;
            OverTimeLosses = string.Empty;
            TotalPoints = string.Empty;
            TeamRecord = string.Empty;
            ConferenceName = string.Empty;
            ConferenceRanking = string.Empty;
            DivisionRanking = string.Empty;
            DivisionWins = string.Empty;
            DivisionLosses = string.Empty;
            GamesPlayed = string.Empty;
            HomeWinLossOvertimeloss = string.Empty;
            AwayWinLossOvertimeloss = string.Empty;
            LastTenwinOvertimeloss = string.Empty;
            HomeWinLoss = string.Empty;
            AwayWinLoss = string.Empty;
            LastTenGamesWinLoss = string.Empty;
            LastFive = string.Empty;
            Streakwinningkind = string.Empty;
            OverallRank = string.Empty;
            ConferenceGamesBack = string.Empty;
            WcGamesBack = string.Empty;
            LeagueName = string.Empty;
            // Streak and Last5 are distinct NameValuePair instances, so setting Streak.Name leaves
            // Last5 untouched; Last10, Home, Away and Division each get their own HomeAwayRecord.
            Last10 = new HomeAwayRecord();
            Home = new HomeAwayRecord();
            Away = new HomeAwayRecord();
            Division = new HomeAwayRecord();
            Streak = new NameValuePair();
            Last5 = new NameValuePair();
            // Index begins at 0, which is also the int default; any other position must be
            // assigned by the code that fills the table.
            Index = 0;
            GoalsDifference = string.Empty;
            GoalsFor = string.Empty;
            GoalsAgainst = string.Empty;
        }

        public string GoalsFor { get; set; }
        public string GoalsAgainst { get; set; }
        public string Localid { get; set; }
        public string Fullteamname { get; set; }
        public string Wins { get; set; }
        public string Losses { get; set; }
        public string Ties { get; set; }
        public string Winningpercentage { get; set; }
        public string GamesBack { get; set; }
        public string Divisionname { get; set; }
        public string Teamname { get; set; }
        public Image TeamImg { get; set; }
        public string ClinchedInfo { get; set; }
        /// <summary>
        /// Index is the sole integer member; every other scalar column is a string.
        /// </summary>
        public int Index { get; set; }
        public string OverTimeLosses { get; set; }
        public string TotalPoints { get; set; }
        public string TeamRecord { get; set; }
        public string DivisionRanking { get; set; }
        public string DivisionWins { get; set; }
        public string DivisionLosses { get; set; }
        public string ConferenceRanking { get; set; }
        public string ConferenceName { get; set; }
        public string HomeWinLossOvertimeloss { get; set; }
        public string HomeWinLoss { get; set; }
        public string AwayWinLoss { get; set; }
        public string LastFive { get; set; }
        public string AwayWinLossOvertimeloss { get; set; }
        public string LastTenwinOvertimeloss { get; set; }
        public string LastTenGamesWinLoss { get; set; }
        public string Streakwinningkind { get; set; }
        public string OverallRank { get; set; }
        public string ConferenceGamesBack { get; set; }
        public HomeAwayRecord Home { get; set; }
        public HomeAwayRecord Away { get; set; }
        public HomeAwayRecord Division { get; set; }
        public NameValuePair Streak { get; set; }
        public NameValuePair Last5 { get; set; }
        public string GamesPlayed { get; set; }
        public HomeAwayRecord Last10 { get; set; }
        public string WcGamesBack { get; set; }
        public string LeagueName { get; set; }
        public string GoalsDifference { get; set; }
    }

    /// <summary>
    /// NBA standings split into six division lists, each holding untyped entries that readers must
    /// cast.
    /// </summary>
    public sealed class NbaStandingsUberResponse
    {
        /// <summary>
        /// Each list starts empty, so a reader can enumerate any division of a new instance without
        /// a null check.
        /// </summary>
        public NbaStandingsUberResponse()
        {
            Atlantic = new List<object>();
            Central = new List<object>();
            Southeast = new List<object>();
            Northwest = new List<object>();
            Pacific = new List<object>();
            Southwest = new List<object>();
        }

        public IList<object> Atlantic { get; set; }
        public IList<object> Central { get; set; }
        public IList<object> Southeast { get; set; }
        public IList<object> Northwest { get; set; }
        public IList<object> Pacific { get; set; }
        public IList<object> Southwest { get; set; }
    }

    /// <summary>
    /// MLB standings as six division lists, three with the AL prefix and three with NL, each
    /// starting as an empty list of object entries.
    /// </summary>
    public sealed class MlbStandingsUberResponse
    {
        public MlbStandingsUberResponse()
        {
            ALEastern = new List<object>();
            ALCentral = new List<object>();
            ALWestern = new List<object>();
            NLEastern = new List<object>();
            NLCentral = new List<object>();
            NLWestern = new List<object>();
        }

        public IList<object> ALEastern { get; set; }
        public IList<object> ALCentral { get; set; }
        public IList<object> ALWestern { get; set; }
        public IList<object> NLEastern { get; set; }
        public IList<object> NLCentral { get; set; }
        public IList<object> NLWestern { get; set; }
    }

    /// <summary>
    /// NHL standings as six division lists; the constructor assigns them in a different order from
    /// the property declarations, which has no effect since each gets its own empty list.
    /// </summary>
    public sealed class NhlStandingsUberResponse
    {
        public NhlStandingsUberResponse()
        {
            Northeast = new List<object>();
            Atlantic = new List<object>();
            Northwest = new List<object>();
            Central = new List<object>();
            Southeast = new List<object>();
            Pacific = new List<object>();
        }

        public IList<object> Northeast { get; set; }
        public IList<object> Atlantic { get; set; }
        public IList<object> Northwest { get; set; }
        public IList<object> Southeast { get; set; }
        public IList<object> Central { get; set; }
        public IList<object> Pacific { get; set; }
    }
}
