/*
 * Holds display text for one league-leading player entry, with every field starting as an empty
 * string rather than null.
 */
namespace ValmeTec.Sports.Services.TypeDefs
{
    public sealed class LeagueLeadingPlayerV2Info
    {
        public LeagueLeadingPlayerV2Info()
        {
            Title = string.Empty;
            PlayerName = string.Empty;
            StatValue = string.Empty;
            Rank = string.Empty;
        }

        public string Title { get; set; }
        public string PlayerName { get; set; }
        public string StatValue { get; set; }
        public string Rank { get; set; }
    }
}
