/*
 * Holds one team's leader in a stat category: player names and id, rank with its suffix, stat
 * value and pretty name, and a player image.
 */
namespace ValmeTec.Sports.Services.TypeDefs
{

    # region  Team Leader Stats

    public sealed class TeamLeader
    {
        /// <summary>
        /// All text starts empty and PlayerImage starts as a new Image, so a new leader has no null
        /// members; PlayerFullName is its own field, not derived from the first and last names.
        /// </summary>
        public TeamLeader()
        {
            CategoryName = string.Empty;
            PlayerFirstName = string.Empty;
            PlayerLastName = string.Empty;
            PlayerFullName = string.Empty;
            PlayerLocalId = string.Empty;
            CategoryRank = string.Empty;
            RankSuffix = string.Empty;
            StatValue = string.Empty;
            StatPrettyName = string.Empty;
            PlayerImage = new Image();
        }

        public string CategoryName { get; set; }
        public string StatPrettyName { get; set; }
        public string PlayerLocalId { get; set; }
        public string PlayerFirstName { get; set; }
        public string PlayerLastName { get; set; }
        public string PlayerFullName { get; set; }
        public string CategoryRank { get; set; }
        public string RankSuffix { get; set; }
        public string StatValue { get; set; }
        public Image PlayerImage { get; set; }
    }

    # endregion
}
