namespace ValmeTec.Sports.Services.TypeDefs
{
    using System;
    using ValmeTec.Sports.Services.Utilities;
    using Platform.Utilities;
    using System.Collections.Generic;

    /// <summary>
    /// League header information container
    /// </summary>
    public sealed class LeagueScheduleMatchInfo
    {
        /// <summary>
        /// Initializes a new instance of the LeagueScheduleMatchInfo class.
        /// </summary>
        public LeagueScheduleMatchInfo()
        {
            this.Status = string.Empty;
            this.GameCode = string.Empty;
            this.ChannelInfo = string.Empty;
            this.Date = string.Empty;
            this.Day = string.Empty;
            this.Month = string.Empty;
            this.Hour = string.Empty;
            this.Minute = string.Empty;
            // Ampm is the only field that starts with localized text rather than empty.
            this.Ampm = LocStrings.GetString("LeagueScheduleAMOrPM");            
            this.TimeZone = string.Empty;
            this.VisitingTeamName = string.Empty;
            this.VisitingTeamScore = string.Empty;
            this.VisitingTeamLocalId = string.Empty;
            this.VisitingTeamTies = string.Empty; // Used for soccer scores, e.g. -2SO
            // Possession is 0, 1 or -1 by the property comments; 0 is used here as the start
            // value.
            this.VisitingTeamPossession = 0;
            this.VisitingTeamUrl = string.Empty;
            this.HomeTeamName = string.Empty;
            this.HomeTeamScore = string.Empty;
            this.HomeTeamLocalId = string.Empty;
            this.HomeTeamTies = string.Empty; // Used for soccer scores, e.g. 1-(-2SO)
            this.HomeTeamPossession = 0;
            this.HomeTeamUrl = string.Empty;
            this.InprogressHeaderLeft = string.Empty;
            this.PossessionTeamId = string.Empty;
            this.ByeLength = 0;
            this.ByeWeek = string.Empty;
            this.MatchWeek = string.Empty;
            // ByeTeams starts null, not empty, so a row with no bye list is distinguished from one
            // with an empty list.
            this.ByeTeams = null;
            this.GroupKey = string.Empty;
            this.GameType = string.Empty;
            this.GroupTitle = string.Empty;
            this.IsSeparator = false;
            this.FinalStateInfo = string.Empty;
            // TimeStamp holds a sort key such as the one built by NBASetTimeStamp.
            this.TimeStamp = string.Empty;
            this.League = string.Empty;
            this.LeagueDisplayText = string.Empty;
            this.LeagueLogoUrl = new Image();
            this.GameTime = string.Empty;
            this.GameDateTime = string.Empty;
            this.VisitingTeamRecord = string.Empty;
            this.HomeTeamRecord = string.Empty;
            this.Year = string.Empty;
            this.GameStatusInfo = string.Empty;
        }

        /// <summary>
        /// Gets or sets the current Status of the match (i.e. if the game has been completed, is pre-game, in progress, etc).
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets the unique identifier of a game.
        /// </summary>
        public string GameCode { get; set; }

        /// <summary>
        /// Gets or sets the channel information for the broadcast of the match (if it was broadcasted).
        /// </summary>
        public string ChannelInfo { get; set; }

        /// <summary>
        /// Gets or sets the Date(i.e., 2013-08-12) of the game
        /// </summary>
        public string Date { get; set; }

        /// <summary>
        /// Gets or sets the Year
        /// </summary>
        public string Year { get; set; }

        /// <summary>
        /// Gets or sets the Day of the week the game takes place on
        /// </summary>
        public string Day { get; set; }

        /// <summary>
        /// Gets or sets the month in which the game takes place (i.e. May, July, Dec, etc. )
        /// </summary>
        public string Month { get; set; }

        /// <summary>
        /// Gets or sets the hour in which the game takes place (i.e. 12AM, 8PM, 3PM, etc.)
        /// </summary>
        public string Hour { get; set; }

        /// <summary>
        /// Gets or sets the minutes of sporting event starting time
        /// </summary>
        public string Minute { get; set; }

        /// <summary>
        /// Gets or sets the AM or PM timing of the game
        /// </summary>
        public string Ampm { get; set; }

        /// <summary>
        /// Gets or sets the time zone of the game
        /// </summary>
        public string TimeZone { get; set; }

        /// <summary>
        /// Gets or sets the Visiting team name
        /// </summary>
        public string VisitingTeamName { get; set; }

        /// <summary>
        /// Gets or sets the Visiting team score
        /// </summary>
        public string VisitingTeamScore { get; set; }

        /// <summary>
        /// Gets or sets the Visiting team locataion identifier
        /// </summary>
        public string VisitingTeamLocalId { get; set; }

        /// <summary>
        /// Gets or sets soccer ties
        /// </summary>
        public string VisitingTeamTies { get; set; }

        /// <summary>
        /// Gets or sets the Visiting team possession which the value will be zero('0'), 
        /// one ('1') or minus one ('-1).
        /// - Which means away team have possession, home team has possession
        /// or no one
        /// </summary>
        public int VisitingTeamPossession { get; set; }

        /// <summary>
        /// Gets or sets Visiting team url
        /// </summary>
        public string VisitingTeamUrl { get; set; }

        /// <summary>
        /// Gets or sets Home team Name
        /// </summary>
        public string HomeTeamName { get; set; }

        /// <summary>
        /// Gets or sets Home team score
        /// </summary>
        public string HomeTeamScore { get; set; }

        /// <summary>
        /// Gets or sets the Home team locataion identifier
        /// </summary>
        public string HomeTeamLocalId { get; set; }

        /// <summary>
        /// Gets or sets soccer ties
        /// </summary>
        public string HomeTeamTies { get; set; }

        /// <summary>
        /// Gets or sets the Home team possession which the value will be zero('0'), 
        /// one ('1') or minus one ('-1).
        /// - Which means away team have possession, home team has possession
        /// or no one.
        /// </summary>
        public int HomeTeamPossession { get; set; }

        /// <summary>
        /// Gets or sets the Home team url
        /// </summary>
        public string HomeTeamUrl { get; set; }

        /// <summary>
        /// Gets or sets inprogress header left value
        /// </summary>
        public string InprogressHeaderLeft { get; set; }

        /// <summary>
        /// Gets or sets the posession team id
        /// </summary>
        public string PossessionTeamId { get; set; }

        /// <summary>
        /// Gets or sets bye length for a bye match
        /// </summary>
        public int ByeLength { get; set; }

        /// <summary>
        /// Gets or sets bye week for a bye match
        /// </summary>
        public string ByeWeek { get; set; }

        /// <summary>
        /// Gets or sets schedule match week
        /// </summary>
        public string MatchWeek { get; set; }

        /// <summary>
        /// Gets or sets key associated with the group, using date for NFL for now
        /// </summary>
        public string GroupKey { get; set; }

        /// <summary>
        /// Gets or sets the type of game these objects represent ("Exhibition", "Regular Season",.)
        /// </summary>
        public string GameType { get; set; }

        /// <summary>
        /// Gets or sets game time of the day
        /// </summary>
        public string GameTime { get; set; }

        /// <summary>
        /// Gets or sets the title of the group, e.g. Tue, Sep 18, 2012
        /// </summary>
        public string GroupTitle { get; set; }

        /// <summary>
        /// Gets or sets value indicating if an item is separator
        /// </summary>
        public bool IsSeparator { get; set; }

        /// <summary>
        /// Gets or sets a list of by teams
        /// </summary>
        public IList<NflScheduleByeTeamInfo> ByeTeams { get; set; }

        /// <summary>
        /// Gets the hash code of the serialized match info to compare for updates
        /// </summary>
        public long HashCode
        {
            get
            {
                // Serializes the whole object on every read, so any serialized field change,
                // including display text, produces a new hash.
                return Json.SerializeAndReturnHash<LeagueScheduleMatchInfo>(this);
            }
        }

        /// <summary>
        /// Gets or sets time stamp
        /// </summary>
        public string TimeStamp { get; set; }

        /// <summary>
        /// Gets or sets game status information eg, OT
        /// </summary>
        public string FinalStateInfo { get; set; }

        /// <summary>
        /// Gets or sets the league
        /// </summary>
        public string League { get; set; }

        /// <summary>
        /// Gets or sets the league display text
        /// </summary>
        public string LeagueDisplayText { get; set; }

        /// <summary>
        /// Gets or sets the league logo url
        /// </summary>
        public Image LeagueLogoUrl { get; set; }

        /// <summary>
        /// Gets or sets the game date time
        /// </summary>
        public string GameDateTime { get; set; }

        /// <summary>
        /// Gets or sets the Home team record
        /// </summary>
        public string HomeTeamRecord { get; set; }

        /// <summary>
        /// Gets or sets the Visiting team record
        /// </summary>
        public string VisitingTeamRecord { get; set; }

        /// <summary>
        /// Gets or sets the game status info
        /// </summary>
        public string GameStatusInfo { get; set; }
    }
}
