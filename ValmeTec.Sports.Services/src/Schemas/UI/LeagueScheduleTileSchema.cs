using System;

using Microsoft.AppEx.Sports.Schemas.League;
using Microsoft.AppEx.Sports.SportsEnums;

using ValmeTec.Sports.Services.Utilities;

namespace ValmeTec.Sports.Services.Schemas.UI
{
    /// <summary>
    /// Display model for one game tile of a league schedule; like TeamScheduleTileSchema, a game
    /// whose status is none of the known states is not showable.
    /// </summary>
    public sealed class LeagueScheduleTileSchema
    {
        public LeagueScheduleTileSchema(LeagueScheduleMatchInfo matchInfo)
        {
            if (matchInfo == null)
            {
                // A null match leaves every property at its default, so Status is null and the
                // tile is not valid.
                return;
            }

            // Coalesced so the Equals calls below never run on null.
            Status = matchInfo.Status ?? string.Empty;
            GameCode = matchInfo.GameCode;
            GameDateTime = matchInfo.GameDateTime;
            ChannelInfo = matchInfo.ChannelInfo;
            HomeTeamName = matchInfo.HomeTeamName;
            HomeTeamScore = matchInfo.HomeTeamScore;
            HomeTeamLeading = matchInfo.HomeTeamLeading;
            VisitingTeamName = matchInfo.VisitingTeamName;
            VisitingTeamScore = matchInfo.VisitingTeamScore;
            VisitingTeamLeading = matchInfo.VisitingTeamLeading;
            League = matchInfo.League;
            HashCode = matchInfo.HashCode;

            // Matches accumulate with OR; a status equal, ignoring case, to any known state string
            // marks the tile valid.
            foreach (var state in new[] { SportsStaticData.GameStatePreGame, SportsStaticData.GameStateInProgress, SportsStaticData.GameStateFinal, SportsStaticData.GameStateSuspended, SportsStaticData.GameStatePostponed })
            {
                IsValidScheduleTile |= Status.Equals(state, StringComparison.OrdinalIgnoreCase);
            }

            // GameState enum names are accepted as well, so either spelling of a state validates
            // the tile.
            foreach (GameState state in Enum.GetValues(typeof(GameState)))
            {
                IsValidScheduleTile |= Status.Equals(state.ToString(), StringComparison.OrdinalIgnoreCase);
            }
        }

        public string Status { get; set; }
        public string GameCode { get; set; }
        public string GameDateTime { get; set; }
        public string ChannelInfo { get; set; }
        public string HomeTeamName { get; set; }
        public string HomeTeamScore { get; set; }
        public bool HomeTeamLeading { get; set; }
        public string VisitingTeamName { get; set; }
        public string VisitingTeamScore { get; set; }
        public bool VisitingTeamLeading { get; set; }
        public string League { get; set; }
        public long HashCode { get; set; }
        /// <summary>
        /// Computed once in the constructor; setting Status later does not update it.
        /// </summary>
        public bool IsValidScheduleTile { get; set; }
    }
}
