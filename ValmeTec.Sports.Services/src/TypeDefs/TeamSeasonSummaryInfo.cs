/*
 * Summarizes a team's season for display: identity and icon, four ranked stats, streak, records
 * and division standing.
 */
namespace ValmeTec.Sports.Services.TypeDefs
{
    public sealed class TeamSeasonSummaryInfo
    {
        /// <summary>
        /// Each StatN is a separate NameValuePair paired with a StatNRank string, so a stat's name
        /// and value live in the pair while its rank is held beside it as text.
        /// </summary>
        public TeamSeasonSummaryInfo()
        {
            LocalId = string.Empty;
            GlobalId = string.Empty;
            FullName = string.Empty;
            Name = string.Empty;
            Alias = string.Empty;
            IconUrl = string.Empty;
            // A new NameValuePair per slot keeps the four stats independent: assigning Stat1.Value
            // never touches Stat2.
            Stat1 = new NameValuePair();
            Stat1Rank = string.Empty;
            Stat2 = new NameValuePair();
            Stat2Rank = string.Empty;
            Stat3 = new NameValuePair();
            Stat3Rank = string.Empty;
            Stat4 = new NameValuePair();
            Stat4Rank = string.Empty;
            Streak = string.Empty;
            HomeRecord = string.Empty;
            AwayRecord = string.Empty;
            Record = string.Empty;
            DivisionName = string.Empty;
            // DivisionRank and DivisionRankSuffix are kept apart, so anything that displays a rank
            // with its suffix must join the two strings itself.
            DivisionRankSuffix = string.Empty;
            DivisionRank = string.Empty;
            RecordSummary = string.Empty;
        }

        public string LocalId { get; set; }
        public string GlobalId { get; set; }
        public string FullName { get; set; }
        public string Name { get; set; }
        public string Alias { get; set; }
        public string IconUrl { get; set; }
        public NameValuePair Stat1 { get; set; }
        public string Stat1Rank { get; set; }
        public NameValuePair Stat2 { get; set; }
        public string Stat2Rank { get; set; }
        public NameValuePair Stat3 { get; set; }
        public string Stat3Rank { get; set; }
        public NameValuePair Stat4 { get; set; }
        public string Stat4Rank { get; set; }
        public string Streak { get; set; }
        public string HomeRecord { get; set; }
        public string AwayRecord { get; set; }
        public string Record { get; set; }
        public string RecordSummary { get; set; }
        public string DivisionRank { get; set; }
        public string DivisionRankSuffix { get; set; }
        public string DivisionName { get; set; }
    }
}
