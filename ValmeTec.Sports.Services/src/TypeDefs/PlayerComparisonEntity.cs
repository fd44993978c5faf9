/*
 * Describes one stat comparing a player with the league average and league leader, as numeric
 * values, display strings and bar lengths.
 */
namespace ValmeTec.Sports.Services.TypeDefs
{
    public sealed class PlayerComparisonEntity
    {
        /// <summary>
        /// Field initializers run for each new instance before the constructor body, so the
        /// localized labels are looked up once per object and then stay fixed, since neither has a
        /// setter.
        /// </summary>
        readonly string leagueLeaderText = LocStrings.GetString("LeagueLeaderStatLabel");
        readonly string leagueAverageText = LocStrings.GetString("LeagueAvgStatLabel");

        public PlayerComparisonEntity()
        {
            LastName = string.Empty;
            StatName = string.Empty;
            LeagueAverageStat = 0;
            LeagueAverageStatDisplayString = string.Empty;
            LeagueLeaderStat = 0;
            LeagueLeaderStatDisplayString = string.Empty;
            // The player stat and its bar length start as the text "0", whereas both league bar
            // lengths start empty, so the two kinds differ in a fresh instance.
            PlayerStats = "0";
            PlayerStatBarLength = "0";
            LeagueAverageBarLength = string.Empty;
            LeagueLeaderBarLength = string.Empty;
        }

        public string LastName { get; set; }
        public string StatName { get; set; }
        public string PlayerStats { get; set; }
        public string PlayerStatBarLength { get; set; }

        public string LeagueAverageStatDisplayString { get; set; }
        public double LeagueAverageStat { get; set; }
        public string LeagueAverageBarLength { get; set; }
        public string LeagueAverageText { get { return leagueAverageText; } }

        public string LeagueLeaderStatDisplayString { get; set; }
        public double LeagueLeaderStat { get; set; }

        public string LeagueLeaderBarLength { get; set; }

        public string LeagueLeaderText { get { return leagueLeaderText; } }
    }
}
