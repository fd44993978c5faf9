/*
 * Defines schedule rows: one team's game against an opponent, and a bye team entry for NFL
 * schedules. Both store their values as strings that start empty, so new instances have no null
 * text. TeamScheduleInfo also exposes a hash produced by passing the object itself to
 * Json.SerializeAndReturnHash.
 */
using ValmeTec.Sports.Services.Utilities;
using Platform.Utilities;

namespace ValmeTec.Sports.Services.TypeDefs
{
    /// <summary>
    /// NFL bye entry with team name, image URL and local id, all empty at construction.
    /// </summary>
    public sealed class NflScheduleByeTeamInfo
    {
        public NflScheduleByeTeamInfo()
        {
            TeamName = string.Empty;
            TeamImgUrl = string.Empty;
            TeamLocalId = string.Empty;
        }
        public string TeamName { get; set; }
        public string TeamImgUrl { get; set; }
        public string TeamLocalId { get; set; }
    }

    /// <summary>
    /// One game from a team's schedule, seen from that team's side, holding both scores, the
    /// opponent's details, timing text and Tv.
    /// </summary>
    public sealed class TeamScheduleInfo
    {
        /// <summary>
        /// IsOutcomeWin is not set here, so it stays false until assigned; every string, including
        /// the scores, starts empty rather than "0".
        /// </summary>
        public TeamScheduleInfo()
        {
            OpponentTeamAlias = string.Empty;
            TeamScore = string.Empty;
            AtOrVs = string.Empty;
            WinLoss = string.Empty;
            OpponentScore = string.Empty;
            OpponentTeamIcon = string.Empty;
            OpponentTeamLocalId = string.Empty;
            OpponentTeamRecord = string.Empty;
            Status = string.Empty;
            ScheduledDate = string.Empty;
            GameTime = string.Empty;
            Tv = string.Empty;
            Week = string.Empty;
            GameScore = string.Empty;
            GlobalGameId = string.Empty;
            GameCode = string.Empty;
            TeamLocalId = string.Empty;
            TeamName = string.Empty;
            OpponentTeamName = string.Empty;
            GameDate = string.Empty;
            TimeStamp = string.Empty;
            FinalStateInfo = string.Empty;
            CurrentPeriod = string.Empty;
            TeamAndOpponentGameScore = string.Empty;
        }
        public string OpponentTeamAlias { get; set; }
        public string OpponentTeamName { get; set; }
        public string TeamName { get; set; }
        public string TeamLocalId { get; set; }
        public string TeamScore { get; set; }
        public string AtOrVs { get; set; }
        public string WinLoss { get; set; }
        //Deal strictly  with GameOutcome
        public bool IsOutcomeWin { get; set; }
        public string OpponentScore { get; set; }
        public string OpponentTeamIcon { get; set; }
        public string OpponentTeamLocalId { get; set; }
        public string OpponentTeamRecord { get; set; }
        public string Status { get; set; }
        public string ScheduledDate { get; set; }
        public string GameDate { get; set; }
        public string GameTime { get; set; }
        public string Tv { get; set; }
        public string Week { get; set; }
        public string GameScore { get; set; }
        public string GlobalGameId { get; set; }
        public string GameCode { get; set; }
        public string FinalStateInfo { get; set; }
        public string CurrentPeriod { get; set; }
        /// <summary>
        /// Computed on every read by passing this whole object to Json.SerializeAndReturnHash, so
        /// each access repeats the work rather than returning a cached value.
        /// </summary>
        public long HashCode { get { return Json.SerializeAndReturnHash(this); } }
        public string TimeStamp { get; set; }
        public string TeamAndOpponentGameScore { get; set; }
    }
}
