/*
 * Builds a flat, string-only display model for one game in a team's schedule from a
 * TeamScheduleInfo. The parameterless constructor sets every string to empty, the hash to zero and
 * validity to false. The info-based constructor chains to it, copies the game fields across, and
 * then fills the two corner labels and the stat line according to the game's status. Each status
 * is matched without regard to case against both a static-data string and the matching GameState
 * enum name, so either spelling selects the same branch. A status outside the four handled groups
 * keeps the copied fields but marks the tile invalid.
 */
using System;

using Microsoft.AppEx.Sports.Schemas.TypeDefs;
using Microsoft.AppEx.Sports.SportsEnums;

using ValmeTec.Sports.Services.Utilities;


namespace ValmeTec.Sports.Services.Schemas.UI
{
    public sealed class TeamScheduleTileSchema
    {
        /// <summary>
        /// Gives every string property a non-null starting value, so a tile built without info, or
        /// with null info, renders as blanks rather than nulls.
        /// </summary>
        public TeamScheduleTileSchema()
        {
            TeamScore = string.Empty;
            AtOrVs = string.Empty;
            WinLoss = string.Empty;
            OpponentScore = string.Empty;
            OpponentTeamIcon = string.Empty;
            OpponentTeamLocalId = string.Empty;
            OpponentTeamRecord = string.Empty;
            Status = string.Empty;
            GameTime = string.Empty;
            Tv = string.Empty;
            GameScore = string.Empty;
            GameCode = string.Empty;
            GameGlobalId = string.Empty;
            TeamLocalId = string.Empty;
            TeamName = string.Empty;
            OpponentTeamName = string.Empty;
            GameDate = string.Empty;
            TeamAndOpponentGameScore = string.Empty;
            HashCode = 0;
            DisplayStatus = string.Empty;
            FoxMatchupPageUrl = string.Empty;
            ClickTarget = string.Empty;
            TopRight = string.Empty;
            TopLeft = string.Empty;
            IsValidScheduleTile = false;
            TeamAndOpponentStat = string.Empty;
        }

        /// <summary>
        /// Chaining to this() runs the defaults first, so a null scheduleInfo yields the all-empty
        /// tile with IsValidScheduleTile false.
        /// </summary>
        public TeamScheduleTileSchema(TeamScheduleInfo scheduleInfo) : this()
        {
            if (scheduleInfo != null)
            {
                TeamScore = scheduleInfo.TeamScore;
                AtOrVs = scheduleInfo.AtOrVs;
                WinLoss = scheduleInfo.WinLoss;
                OpponentScore = scheduleInfo.OpponentScore;
                OpponentTeamIcon = scheduleInfo.OpponentTeamIcon;
                OpponentTeamLocalId = scheduleInfo.OpponentTeamLocalId;
                OpponentTeamRecord = scheduleInfo.OpponentTeamRecord;
                Status = scheduleInfo.Status;
                GameTime = scheduleInfo.GameTime;
                Tv = scheduleInfo.Tv;
                GameScore = scheduleInfo.GameScore;
                GameCode = scheduleInfo.GameCode;
                GameGlobalId = scheduleInfo.GlobalGameId;
                TeamLocalId = scheduleInfo.TeamLocalId;
                TeamName = scheduleInfo.TeamName;
                OpponentTeamName = scheduleInfo.OpponentTeamName;
                GameDate = scheduleInfo.GameDate;
                TeamAndOpponentGameScore = scheduleInfo.TeamAndOpponentGameScore;
                HashCode = scheduleInfo.HashCode;
                DisplayStatus = scheduleInfo.DisplayStatus;
                FoxMatchupPageUrl = scheduleInfo.FoxMatchupPageUrl;
                ClickTarget = scheduleInfo.ClickTarget;

                // Validity is set before the status checks; only the final else branch clears it
                // again.
                IsValidScheduleTile = true;

                // Suspended or postponed games: top left shows the date, top right the final-state
                // text, and the stat line the opponent's record. WinLoss is cleared because no
                // result applies.
                if (scheduleInfo.Status.Equals(SportsStaticData.GameStateSuspended, StringComparison.OrdinalIgnoreCase) ||
                    scheduleInfo.Status.Equals(GameState.FinalSuspended.ToString(), StringComparison.OrdinalIgnoreCase) ||
                    scheduleInfo.Status.Equals(SportsStaticData.GameStatePostponed, StringComparison.OrdinalIgnoreCase) ||
                    scheduleInfo.Status.Equals(GameState.Postponed.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    TopLeft = scheduleInfo.GameDate;
                    TopRight = scheduleInfo.FinalStateInfo;
                    TeamAndOpponentStat = scheduleInfo.OpponentTeamRecord;
                    WinLoss = string.Empty;
                }
                else if (scheduleInfo.Status.Equals(SportsStaticData.GameStatePreGame, StringComparison.OrdinalIgnoreCase) ||
                        scheduleInfo.Status.Equals(GameState.PreGame.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    // The comparison is culture-sensitive. For example, a GameDate of "Sat" and a
                    // GameTime of "7:00 PM" give "Sat, 7:00 PM". When the two strings are equal,
                    // only the time is shown, so the same text is not printed twice.
                    if (!string.Equals(scheduleInfo.GameDate, scheduleInfo.GameTime, StringComparison.CurrentCulture))
                    {
                        TopLeft = scheduleInfo.GameDate + ", " + scheduleInfo.GameTime;
                    }
                    else
                    {
                        TopLeft = scheduleInfo.GameTime;
                    }
                    // Before the game starts, the top right shows the TV listing and the stat line
                    // shows the opponent's record. WinLoss is cleared because the game has no
                    // result yet.
                    TopRight = scheduleInfo.Tv;
                    TeamAndOpponentStat = scheduleInfo.OpponentTeamRecord;
                    WinLoss = string.Empty;
                }
                else if (scheduleInfo.Status.Equals(SportsStaticData.GameStateFinal, StringComparison.OrdinalIgnoreCase) ||
                        scheduleInfo.Status.Equals(GameState.Final.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    // Final games keep the WinLoss copied from the info, and the stat line
                    // switches to the combined team and opponent score.
                    TopLeft = scheduleInfo.GameDate;
                    TopRight = scheduleInfo.FinalStateInfo;
                    TeamAndOpponentStat = scheduleInfo.TeamAndOpponentGameScore;
                }
                else if (scheduleInfo.Status.Equals(SportsStaticData.GameStateInProgress, StringComparison.OrdinalIgnoreCase) ||
                        scheduleInfo.Status.Equals(GameState.InProgress.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    // In-progress games show the date and TV listing, with the current combined
                    // score as the stat line. WinLoss is not cleared here.
                    TopLeft = scheduleInfo.GameDate;
                    TopRight = scheduleInfo.Tv;
                    TeamAndOpponentStat = scheduleInfo.TeamAndOpponentGameScore;
                }
                else
                {
                    // An unrecognised status leaves TopLeft, TopRight and TeamAndOpponentStat
                    // empty and flags the tile so it can be told apart from a displayable one.
                    IsValidScheduleTile = false;
                }


            }
        }

        /// <summary>
        /// These are plain auto-properties with no checks. TopLeft, TopRight, TeamAndOpponentStat
        /// and IsValidScheduleTile have no source field of their own and are only derived inside
        /// the info constructor.
        /// </summary>
        public string OpponentTeamName { get; set; }
        public string TeamName { get; set; }
        public string TeamLocalId { get; set; }
        public string TeamScore { get; set; }
        public string AtOrVs { get; set; }
        public string WinLoss { get; set; }
        public string OpponentScore { get; set; }
        public string OpponentTeamIcon { get; set; }
        public string OpponentTeamLocalId { get; set; }
        public string OpponentTeamRecord { get; set; }
        public string Status { get; set; }
        public string GameDate { get; set; }
        public string GameTime { get; set; }
        public string Tv { get; set; }
        public string GameScore { get; set; }
        public string GameCode { get; set; }
        public string GameGlobalId { get; set; }
        public string TeamAndOpponentGameScore { get; set; }
        public long HashCode { get; set; }
        public string DisplayStatus { get; set; }
        public string FoxMatchupPageUrl { get; set; }
        public string ClickTarget { get; set; }
        public string TopLeft { get; set; }
        public string TopRight { get; set; }
        public bool IsValidScheduleTile { get; set; }
        public string TeamAndOpponentStat { get; set; }
    }
}
