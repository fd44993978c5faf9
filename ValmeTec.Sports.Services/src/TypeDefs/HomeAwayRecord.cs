namespace ValmeTec.Sports.Services.TypeDefs
{
    /// <summary>
    /// Model class containing the win/loss/tie/OT losses for a particular hometeam's record when playing at home
    /// or an awayteam's record when playing away (for NFL)
    /// </summary>
    public sealed class HomeAwayRecord
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HomeAwayRecord"/> class. 
        /// </summary>
        public HomeAwayRecord()
        {
            // Every count starts as an empty string, not "0", so a missing value can be told apart
            // from a zero.
            this.Wins = string.Empty;
            this.Losses = string.Empty;
            this.Ties = string.Empty;
            this.OvertimeLosses = string.Empty;
        }
        
        /// <summary>
        /// Gets or sets the home wins when home or away wins when away
        /// </summary>
        public string Wins { get; set; }

        /// <summary>
        /// Gets or sets the home losses when home or away losses when away
        /// </summary>
        public string Losses { get; set; }

        /// <summary>
        /// Gets or sets the home ties when home or away ties when away 
        /// </summary>
        public string Ties { get; set; }

        /// <summary>
        /// Gets or sets the home OT loss when home or away OT loss when away
        /// </summary>
        public string OvertimeLosses { get; set; }
    }
}
