namespace ValmeTec.Sports.Services.TypeDefs
{
    /// <summary>
    /// Player stat
    /// </summary>
    public sealed class PlayerStat
    {
        /// <summary>
        /// A season and career stat row; the game value is left empty.
        /// </summary>
        public PlayerStat(string statName, string seasonStatValue, string careerStatValue)
        {
            this.InitializePlayerStat(statName, seasonStatValue, careerStatValue, string.Empty);
        }

        /// <summary>
        /// A game log stat row; the season and career values are left empty.
        /// </summary>
        public PlayerStat(string statName, string gameStatValue)
        {
            this.InitializePlayerStat(statName, string.Empty, string.Empty, gameStatValue);
        }
        
        /// <summary>
        /// Gets or sets stat name
        /// </summary>
        public string StatName { get; set; }

        /// <summary>
        /// Gets or sets player stat value for the season
        /// </summary>
        public string SeasonStatValue { get; set; }

        /// <summary>
        /// Gets or sets player stat value for career
        /// </summary>
        public string CareerStatValue { get; set; }

        /// <summary>
        /// Gets or sets player stat value for GameLogs
        /// </summary>
        public string GameStatValue { get; set; }

        /// <summary>
        /// Gets or sets the value used to display percentage stats in a horizontal bar fashion.
        /// </summary>
        public string PercentageOfMax { get; set; }

        /// <summary>
        /// Gets or sets indicator if bar should be displayed
        /// </summary>
        public bool GameLogBarDisplay { get; set; }

        /// <summary>
        /// Both constructors share this so PercentageOfMax always starts empty and never null.
        /// </summary>
        private void InitializePlayerStat(string statName, string seasonStatValue, string careerStatValue, string gameStatValue)
        {
            this.StatName = statName;
            this.SeasonStatValue = seasonStatValue;
            this.CareerStatValue = careerStatValue;
            this.GameStatValue = gameStatValue;
            this.PercentageOfMax = string.Empty;
        }
    }
}
