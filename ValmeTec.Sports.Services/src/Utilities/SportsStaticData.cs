namespace ValmeTec.Sports.Services.Utilities
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Sports static data providing common reference content containers for various functionalities.
    /// </summary>
    internal class SportsStaticData
    {
        public const int FiftyYardLine = 50;
        public const int HundredYards = 100;
        /// <summary>
        /// Sentinel for a hash code that has not been computed.
        /// </summary>
        public const int DefaultHashCode = -1;

        /// <summary>
        /// Defines number suffix display names.
        /// </summary>
        public static readonly Dictionary<string, string> NumberSuffix = new Dictionary<string, string>()
        {
            {"1", "st"},
            {"2", "nd"},
            {"3", "rd"},
            {"4", "th"}
        };

        /// <summary>
        /// Defines a default stat value
        /// </summary>
        public static readonly string DefaultStatValue = LocStrings.GetString("DefaultStatValue");

        /// <summary>
        /// Defines a default record value
        /// </summary>
        public static readonly string DefaultRecordValue = LocStrings.GetString("DefaultRecordValue");

        /// <summary>
        /// Game State Final
        /// </summary>
        public static readonly string GameStateFinal = "FINAL";

        /// <summary>
        /// Pre-Game
        /// </summary>
        public static readonly string GameStatePreGame = "Pre-Game";

        /// <summary>
        /// In-Progress
        /// </summary>
        public static readonly string GameStateInProgress = "In-Progress";

        /// <summary>
        /// Postponed
        /// </summary>
        public static readonly string GameStatePostponed = "Postponed";

        /// <summary>
        /// Suspended
        /// </summary>
        public static readonly string GameStateSuspended = "Suspended";

        /// <summary>
        /// Half-Over
        /// </summary>
        public static readonly string GameStateHalfOver = "Half-Over";

        /// <summary>
        /// Delayed
        /// </summary>
        public static readonly string GameStateDelayed = "Delayed";

        /// <summary>
        /// Cancelled
        /// </summary>
        public static readonly string GameStateCancelled = "Cancelled";

        /// <summary>
        /// Position movement up "Arrow-up painting".
        /// </summary>
        public static readonly string PositonMovementUp = "up";

        /// <summary>
        /// Position movement down "Arrow-down painting".
        /// </summary>
        public static readonly string PositonMovementDown = "down";

        /// <summary>
        /// Golf tournament: Cut made. Indicates whether the player made the cut.
        /// </summary>
        public static readonly string GolfCutMadeTrue = "true";

        /// <summary>
        /// Golf tournament: Missed cut status
        /// </summary>
        public static readonly string GolfCutReasonIdZero = "0";

        /// <summary>
        /// Golf tournament: Missed cut status
        /// </summary>
        public static readonly string GolfCutMadeFalse = "false";

        /// <summary>
        /// Golf tournament: Golf status
        /// </summary>
        public static readonly string GolfStatusBreak = "break";

        /// <summary>
        /// Golf tournament: Golf missed cut status 
        /// </summary>
        public static readonly string GolferStatusMissedCut = "Missed Cut";

        /// <summary>
        /// Golf tournament: Golfer withdraw status 
        /// </summary>
        public static readonly string GolferStatusWithDrawn = "Withdrawn";

        /// <summary> 
        /// Golf tournament: Golfer disqualified status 
        /// </summary> 
        public static readonly string GolferStatusDisqualified = "Disqualified";

        /// <summary>
        /// Indicating header type ('Race' on Page)
        /// </summary>
        public static readonly string LeaderBoardModuleTypeHeader = "header";

        /// <summary>
        /// Indicating table type ('Race' on Page)
        /// </summary>
        public static readonly string LeaderBoardModuleTypeTable = "table";

        /// <summary>
        /// Up image "Arrow-up painting".
        /// </summary>
        public static readonly string MovementUpImage = "/images/formulaone/movUp.png";

        /// <summary>
        /// Down image "Arrow-down painting".
        /// </summary>
        public static readonly string MovementDownImage = "/images/formulaone/movDown.png";

        /// <summary>
        /// FormulaOne formatting: MMMdd format date string.
        /// </summary>
        public static readonly string ShortMonthDateFormat = "MMMdd";

        /// <summary>
        /// FormulaOne formatting:String formatted to show the grand prix start date range.
        /// </summary>
        public static readonly string TournamentDateRangeFormat = "{0} - {1}";

        /// <summary>
        /// Winning streak indicators. 
        /// </summary>
        public static readonly List<string> WinningStreakIndicators = new List<string> { "winning", "win", "W" }; // Sample : "winning 2"

        /// <summary>
        /// Losing streak indicators.
        /// </summary>
        public static readonly List<string> LosingStreakIndicators = new List<string> { "losing", "loss", "L" }; // Sample : "losing 2"

        /// <summary>
        /// Tie streak indicators.
        /// </summary>
        public static readonly List<string> TieStreakIndicators = new List<string> { "ties", "T" }; // Sample : "ties 2"

        /// <summary>
        /// Soccer: defines stats value when unavailable.
        /// </summary>
        public static readonly string ValueUnavailable = "-";

        public static readonly string Left = "left";
        public static readonly string Right = "right";
        public static readonly string Switch = "switch";
        public static readonly string Total = "total";

        public enum CustomDateTimeFormats
        {
            BackendDateFormat,
            MonthAbbrDateFormat,
            InProgressTimeRemainingFormat,
            DayAbbrFormat,
            ScoreTimeFormat,
        }

        /// <summary>
        /// NHL: defines player position map to short abbreviations.
        /// </summary>
        public static readonly Dictionary<string, string> NhlPositionAbbreviationToAbbreviationMap = new Dictionary<string, string>()
        {
            { "RW", "NhlRightWingPlayerPositionAbbr" },
            { "LW", "NhlLeftWingPlayerPositionAbbr" },
            { "G", "NhlGoaliePlayerPositionAbbr" },
            { "D" ,"NhlDefensePlayerPositionAbbr"},
            { "C" ,"NhlCenterPlayerPositionAbbr"}
        };

        /// <summary>
        /// holds different custom formats to be added for DateTime and DateTimeOffset
        /// when creating ConvertOut objects.
        /// </summary>
        public static Dictionary<CustomDateTimeFormats, string> CustomDateTimeFormatsDictionary = new Dictionary<CustomDateTimeFormats, string>()
        {
            {CustomDateTimeFormats.MonthAbbrDateFormat, "MMM d"},
            {CustomDateTimeFormats.InProgressTimeRemainingFormat, "{0}:{1}"},
            {CustomDateTimeFormats.DayAbbrFormat, "ddd"},
            {CustomDateTimeFormats.BackendDateFormat, "yyyy-MM-dd"},
            {CustomDateTimeFormats.ScoreTimeFormat, "{0}:{1}"},
        };
    }
}
