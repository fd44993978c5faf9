using ValmeTec.Phone.Common.Mock;

namespace ValmeTec.Sports.Services.TypeDefs
{
    /// <summary>
    /// MyTeam Entity
    /// </summary>
    public sealed class MyTeamEntity : SportsEntityInfo
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public MyTeamEntity()
        {
            // The string fields start empty so display binding never sees null. TeamImg and
            // EntityInfo are left null.
            FullTeamName = string.Empty;
            DivisionRankString = string.Empty;
            TeamRecord = string.Empty;
            StreakKind = string.Empty;
            StreakGames = string.Empty;
            // This flag is set on its own, apart from StreakKind. Keep the two consistent when
            // filling the entity.
            IsWinningStreak = false;
            Points = string.Empty;
            PointsAbbr = string.Empty;
        }

        /// <summary>
        /// Gets or sets the name of team.
        /// </summary>
        [TeamName]
        public string FullTeamName { get; set; }

        /// <summary>
        /// Gets or sets the points.
        /// </summary>
        [Number(2)]
        public string Points { get; set; }

        /// <summary>
        /// Gets or sets the Abbreviation of points
        /// </summary>
        [Word(5)]
        public string PointsAbbr { get; set; }

        /// <summary>
        /// Gets or sets the team record.
        /// </summary>
        [Number(4)]
        public string TeamRecord { get; set; }

        /// <summary>
        /// Gets or sets the rank of the division.
        /// Used for cricket
        /// </summary>
        [Sentence]
        public string DivisionRankString { get; set; }
        
        /// <summary>
        /// Gets or sets the kind of streak.
        /// </summary>
        [GameOutcome]
        public string StreakKind { get; set; }
        
        /// <summary>
        /// Gets or sets the games in streak.
        /// </summary>
        [Number(1)]
        public string StreakGames { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether it is winningStreak.
        /// </summary>
        public bool IsWinningStreak { get; set; }

        /// <summary>
        /// Gets or sets the TeamImg.
        /// </summary>
        [Association]
        public Image TeamImg { get; set; }
        
        /// <summary>
        /// Gets or sets the entity info.
        /// </summary>
        public SportsEntityInfo EntityInfo { get; set; }
        
        /// <summary>
        /// Gets or sets the hash code.
        /// </summary>
        public long HashCode { get; set; }
    }
}
