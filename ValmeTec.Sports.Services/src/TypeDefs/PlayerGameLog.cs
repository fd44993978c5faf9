namespace ValmeTec.Sports.Services.TypeDefs
{
    using System;
    using ValmeTec.Sports.Services.Utilities;
    using Platform.Utilities;
    using System.Collections.Generic;

    /// <summary>
    /// Player game log stats
    /// </summary>
    public sealed class PlayerGameLog
    {
        /// <summary>
        /// Initializes a new instance of the PlayerGameLog class.
        /// </summary>
        public PlayerGameLog()
        {
            // Every string starts empty and Stats starts as an empty list, so bindings and the
            // JSON hash never meet null.
            this.GameDate = string.Empty;
            this.HomeAwayIndicator = string.Empty;
            this.OpponentAlias = string.Empty;
            this.Outcome = string.Empty;
            this.TeamScore = string.Empty;
            this.OpponentScore = string.Empty;
            this.Stats = new List<PlayerStat>();
            this.IsNoGameLogsIndicator = false;
            this.IsHeader = false;
            // NumStats is set apart from Stats.Count, so the two can differ when the feed sends
            // more stats than are shown.
            this.NumStats = 0;
            this.GameCode = string.Empty;
        }

        /// <summary>
        /// Gets or sets the datetime of the game
        /// </summary>
        public string GameDate { get; set; }

        /// <summary>
        /// Gets or sets indicator if the game was home or away for the player
        /// </summary>
        public string HomeAwayIndicator { get; set; }

        /// <summary>
        /// Gets or sets the team alias that the player played against
        /// </summary>
        public string OpponentAlias { get; set; }

        /// <summary>
        /// Gets or sets the outcome of the game (win, loss)
        /// </summary>
        public string Outcome { get; set; }

        /// <summary>
        /// Gets or sets the game score for the player's team
        /// </summary>
        public string TeamScore { get; set; }

        /// <summary>
        /// Gets or sets the game score for the opponent's team
        /// </summary>
        public string OpponentScore { get; set; }

        /// <summary>
        /// Gets or sets player stats for the game
        /// </summary>
        public IList<PlayerStat> Stats { get; set; }

        /// <summary>
        /// Gets or sets no logs indicator
        /// </summary>
        public bool IsNoGameLogsIndicator { get; set; }

        /// <summary>
        /// Gets or sets the header info as to whether the player game log is a header or not
        /// </summary>
        public bool IsHeader { get; set; }

        /// <summary>
        /// Gets or sets num of player stats as backend can provide > 5 stats for a player. We need
        /// the num of player stats and correct values for stats to show them correctly       
        /// </summary>
        public int NumStats { get; set; }

        /// <summary>
        /// Gets or sets the game code of this particular game log
        /// </summary>
        public string GameCode { get; set; }

        /// <summary>
        /// Gets the hash code of the serialized game log to compare for updates
        /// </summary>
        public long HashCode
        {
            // Serializes the whole object on every read, so reading this is costly and the value
            // changes whenever any serialized field changes.
            get
            {
                return Json.SerializeAndReturnHash<PlayerGameLog>(this);
            }
        }
    }
}
