/*
 * Holds one team's NFL standings row as display strings plus nested record and streak objects,
 * fully populated on construction so readers need not null-check any member of a new instance.
 */
namespace ValmeTec.Sports.Services.TypeDefs
{
    # region NFL Standings

    public sealed class NflStandingsType
    {
        /// <summary>
        /// Every string starts empty and every nested object is a fresh instance, so binding a
        /// default row yields blanks instead of failing on null; assigning null later through a
        /// setter bypasses this.
        /// </summary>
        public NflStandingsType()
        {
            Localid = string.Empty;
            Fullteamname = string.Empty;
            Wins = string.Empty;
            Losses = string.Empty;
            Ties = string.Empty;
            Winningpercentage = string.Empty;
            Divisionname = string.Empty;
            Divisionranking = string.Empty;
            Conferencename = string.Empty;
            Conferenceranking = string.Empty;
            Teamname = string.Empty;
            TeamImgUrl = string.Empty;
            ClinchedInfo = string.Empty;
            // Home, Away and Division each get their own HomeAwayRecord, and Streak and Last5
            // their own NameValuePair, none shared between fields.
            Home = new HomeAwayRecord();
            Away = new HomeAwayRecord();
            Division = new HomeAwayRecord();
            Streak = new NameValuePair();
            Last5 = new NameValuePair();
        }
        public string Localid { get; set; }
        public string Fullteamname { get; set; }
        public string Wins { get; set; }
        public string Losses { get; set; }
        public string Ties { get; set; }
        public string Winningpercentage { get; set; }
        public string Divisionname { get; set; }
        public string Divisionranking { get; set; }
        public string Teamname { get; set; }
        public string TeamImgUrl { get; set; }
        public string ClinchedInfo { get; set; }
        public string Conferenceranking { get; set; }
        public string Conferencename { get; set; }
        public HomeAwayRecord Home { get; set; }
        public HomeAwayRecord Away { get; set; }
        public HomeAwayRecord Division { get; set; }
        public NameValuePair Streak { get; set; }
        public NameValuePair Last5 { get; set; }
    }

    # endregion
}
