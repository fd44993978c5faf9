/*
 * Turns a favorites response into display entities for the user's followed teams. The constructor
 * first indexes each league's favorite-team data by League. PopulateMyTeamsEntities then walks the
 * teams in UiQuery.MyTeams and matches each one to its league entry by local id. For each match it
 * builds a MyTeamEntity whose record, rank text, points or streak, and image are chosen per sport.
 * FavoriteTeamsData is the state shared by the two steps, so it must be filled before population
 * runs. IsValid, HashCode, staleness and last-update time summarize the result for callers.
 */
using Microsoft.AppEx.Sports.Schemas.League;
using Microsoft.AppEx.Sports.Schemas.Sdi;
using Microsoft.AppEx.Sports.Schemas.TypeDefs;
using Microsoft.AppEx.Sports.SportsEnums;
using ValmeTec.Sports.Services.Storage;
using ValmeTec.Sports.Services.TypeDefs;
using ValmeTec.Sports.Services.TypeDefs.Request;
using ValmeTec.Sports.Services.Utilities;
using Platform.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;

namespace ValmeTec.Sports.Services.Models.Common
{
    /// <summary>
    /// Data model for all 'My Teams' scenarios.
    /// </summary>
    public sealed class MyTeamsDataModel : ISportsBaseDataModel
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public MyTeamsDataModel(MyTeamsQuery uiQuery, [ReadOnlyArray()] Platform.ResponseData[] responseData)
        {
            // Set ui query
            this.UiQuery = uiQuery;

            // validate response
            if (responseData == null || responseData.Length == 0 || responseData[0].DataObjectList == null || responseData[0].DataObjectList.Count == 0)
            {
                // Only the first ResponseData entry is read. On this early return
                // FavoriteTeamsData and MyTeamsEntities stay null, HashCode stays 0 and the
                // staleness fields keep their defaults.
                this.IsValid = false;
                return;
            }

            // Set staleness and last uptated time
            this.IsStaleResponse = SportsHelperFunctions.CheckForStaleResponse(responseData);
            // Both helpers receive the whole array, while the team data below comes only from its
            // first entry.
            this.LastUpdateTime = SportsHelperFunctions.SetResponseLastUpdateTime(responseData);

            // Parse league favorite teams data
            FavoriteTeamsData = new Dictionary<League, IList<FavoriteTeamInfo>>();
            // An entry is skipped silently if it is not an SdiScenarioResponse, if its League
            // string does not parse to a League value, or if its Response is not a
            // LeagueFavoriteTeamsDataSchema. Dictionary.Add throws if two entries parse to the
            // same league.
            foreach (var dataObject in responseData[0].DataObjectList)
            {
                League league;
                LeagueFavoriteTeamsDataSchema favoriteTeamsData = null;
                SdiScenarioResponse sdiResponseFav = dataObject as SdiScenarioResponse;
                if (sdiResponseFav != null && Enum.TryParse<League>(sdiResponseFav.League, out league))
                {
                    favoriteTeamsData = sdiResponseFav.Response as LeagueFavoriteTeamsDataSchema;
                    if (favoriteTeamsData != null)
                    {
                        FavoriteTeamsData.Add(league, favoriteTeamsData.FavoriteTeamsInfo);
                    }
                }
            }

            // Validity depends on the query rather than on the response: it is true whenever
            // MyTeams holds at least one item, even if no team matched any data.
            this.IsValid = PopulateMyTeamsEntities();
        }

        #region PROPERTIES
        /// <summary>
        /// 'My Teams' entities.
        /// </summary>
        public IList<object> MyTeamsEntities
        {
            get;
            set;
        }

        /// <summary>
        /// Always required - part
        /// </summary>
        public MyTeamsQuery UiQuery
        {
            get;
            set;
        }

        /// <summary>
        /// Always required
        /// </summary>
        public bool IsValid
        {
            get;
            set;
        }

        /// <summary>
        /// Always required
        /// </summary>
        public long HashCode
        {
            get;
            set;
        }

        /// <summary>
        /// Always required
        /// </summary>
        public bool IsStaleResponse
        {
            get;
            set;
        }

        /// <summary>
        /// Always required
        /// </summary>
        public DateTimeOffset LastUpdateTime
        {
            get;
            set;
        }

        /// <summary>
        /// Always required
        /// </summary>
        public bool ProgressResponseNotModified
        {
            get;
            set;
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Index from league to team data, built by the constructor and read only by
        /// PopulateMyTeamsEntities. A followed team whose league is missing here drops out of
        /// MyTeamsEntities.
        /// </summary>
        private Dictionary<League, IList<FavoriteTeamInfo>> FavoriteTeamsData
        {
            get;
            set;
        }
        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// Builds one MyTeamEntity for each followed team that is a SportsEntityInfo and has
        /// matching data. Other teams are skipped, so MyTeamsEntities can be shorter than MyTeams.
        /// The method returns whether MyTeams had any element and sets HashCode from the built
        /// list.
        /// </summary>
        private bool PopulateMyTeamsEntities()
        {
            bool dataValid = false;

            var roamingDataManager = RoamingDataManager.Instance;

            // Get list of teams from user roaming settings
            var favTeamList = this.UiQuery.MyTeams;
            MyTeamsEntities = new List<object>();
            foreach (var favTeam in favTeamList)
            {
                SportsEntityInfo teamInterest = favTeam as SportsEntityInfo;
                if (teamInterest != null)
                {
                    League league = teamInterest.EntityLeague;
                    string teamLocalId = teamInterest.EntityId;

                    // Get corresponding team details from league's fav team data schema
                    IList<FavoriteTeamInfo> favTeamsInfo;
                    if (FavoriteTeamsData.TryGetValue(league, out favTeamsInfo) && favTeamsInfo != null)
                    {
                        // Matching uses exact, case-sensitive string equality between Localid and
                        // the entity id, and only the first match is used.
                        var favTeamInfo = favTeamsInfo.Where(info => info.Localid.Equals(teamLocalId)).FirstOrDefault();
                        if (favTeamInfo != null)
                        {
                            var teamInfo = favTeamInfo;
                            var teamEntity = new MyTeamEntity();
                            // Take care of fields that are same for all sports
                            teamEntity.EntityId = teamLocalId;
                            teamEntity.EntityLeague = league;
                            teamEntity.EntityType = teamInterest.EntityType;
                            teamEntity.EntityInfo = teamInterest;
                            teamEntity.FullTeamName = favTeamInfo.FullTeamName;
                            int ties;
                            int wins;
                            int losses;
                            int overTimeLosses;
                            // A failed or empty parse leaves the value at 0, so a missing field
                            // reads as zero in the formatted record.
                            int.TryParse(teamInfo.Ties, out ties);
                            int.TryParse(teamInfo.Wins, out wins);
                            int.TryParse(teamInfo.Losses, out losses);
                            int.TryParse(teamInfo.OverTimeLosses, out overTimeLosses);
                            // A record is formatted if any of the four fields has text. Example:
                            // Wins "10" and Losses "5", with Ties and OverTimeLosses empty, in a
                            // league that is neither NFL nor soccer gives ties 0. That selects the
                            // two-value teamRecord format with 10 and 5.
                            if (!String.IsNullOrEmpty(teamInfo.Wins) || !String.IsNullOrEmpty(teamInfo.Losses) || !String.IsNullOrEmpty(teamInfo.Ties) || !String.IsNullOrEmpty(teamInfo.OverTimeLosses))
                            {
                                // For NFL the TeamRecordWithTies format is reused, but its third
                                // value is overTimeLosses rather than ties.
                                if (Sport.NFL == Utils.GetSportsFromLeague(league))
                                {
                                    teamEntity.TeamRecord = String.Format(CultureInfo.CurrentCulture, LocStrings.GetString("TeamRecordWithTies"), wins, losses, overTimeLosses);
                                }
                                else if (ties > 0 || (ties == 0 && (league.IsSoccerLeague() || Utils.GetSportsFromLeague(league) == Sport.Soccer)))
                                {
                                    // Reached when ties is positive, or when it is zero in a
                                    // soccer league or a league whose sport is Soccer. Soccer
                                    // therefore always shows wins, ties and losses, even with no
                                    // draws.
                                    teamEntity.TeamRecord = String.Format(CultureInfo.CurrentCulture, LocStrings.GetString("TeamRecordWithTies"), wins, ties, losses);
                                }
                                else
                                {
                                    teamEntity.TeamRecord = String.Format(CultureInfo.CurrentCulture, LocStrings.GetString("teamRecord"), wins, losses);
                                }
                            }
                            else
                            {
                                teamEntity.TeamRecord = String.Empty;
                            }

                            var cultureName = Globalization.GetCurrentMarket();
                            // Any market whose name begins with EN, in any letter case, counts
                            // here. Only those markets get ordinal suffixes from
                            // DataDecorators.RankSuffix; others get an empty suffix.
                            bool isUSMarket = cultureName.StartsWith("EN", StringComparison.OrdinalIgnoreCase);
                            // Exactly one of the four branches below runs. A league whose sport
                            // maps to Soccer always takes this first branch, so the IsSoccerLeague
                            // branch only sees soccer leagues that map to another sport.
                            if (Utils.GetSportsFromLeague(league) == Sport.Soccer)
                            {
                                teamEntity.Points = favTeamInfo.TotalPoints;
                                if (!String.IsNullOrEmpty(favTeamInfo.TotalPoints))
                                {
                                    teamEntity.PointsAbbr = LocStrings.GetString("SoccerPointsStatAbbrTitle");
                                }
                                // Only a null DivisionName is checked here, so an empty name still
                                // produces a rank string.
                                if (teamInfo.DivisionName != null)
                                {
                                    teamEntity.DivisionRankString = String.Format(CultureInfo.CurrentCulture, LocStrings.GetString("RankStringFormat"), teamInfo.DivisionRank, isUSMarket ? DataDecorators.RankSuffix(teamInfo.DivisionRank) : String.Empty, teamInfo.DivisionName);
                                }
                            }
                            else if (league.IsSoccerLeague())
                            {
                                // Some soccer leagues are such that they don't have divisions (e.g. English Barclays League) instead there are
                                // just overall rankings, which should be showing up in My Team.
                                string subLeagueName = SportsConfigurationManager.GetLeagueDisplayText(league.ToString());
                                // AUS shows division rank and division name when both are present,
                                // and clears the rank text otherwise.
                                if (league == League.AUS)
                                {
                                    if (!String.IsNullOrEmpty(teamInfo.DivisionRank) && !String.IsNullOrEmpty(teamInfo.DivisionName))
                                    {
                                        string divisionName = teamInfo.DivisionName;
                                        teamEntity.DivisionRankString = String.Format(CultureInfo.CurrentCulture, LocStrings.GetString("RankStringFormat"), teamInfo.DivisionRank, isUSMarket ? DataDecorators.RankSuffix(teamInfo.DivisionRank) : String.Empty, divisionName);
                                    }
                                    else
                                    {
                                        teamEntity.DivisionRankString = String.Empty;
                                    }
                                }
                                else
                                {
                                    // Other such leagues show the overall rank qualified by the
                                    // league's display text, or just the display text when no rank
                                    // is given.
                                    if (!String.IsNullOrEmpty(teamInfo.OverallRank))
                                    {
                                        teamEntity.DivisionRankString = String.Format(CultureInfo.CurrentCulture, LocStrings.GetString("RankStringFormat"), teamInfo.OverallRank, isUSMarket ? DataDecorators.RankSuffix(teamInfo.OverallRank) : String.Empty, subLeagueName);
                                    }
                                    else
                                    {
                                        teamEntity.DivisionRankString = subLeagueName;
                                    }
                                }

                                // Points and the points label are filled the same way as in the
                                // Soccer branch.
                                teamEntity.Points = favTeamInfo.TotalPoints;
                                if (!String.IsNullOrEmpty(favTeamInfo.TotalPoints))
                                {
                                    teamEntity.PointsAbbr = LocStrings.GetString("SoccerPointsStatAbbrTitle");
                                }
                            }
                            else if (Utils.GetSportsFromLeague(league) == Sport.KBO)
                            {
                                // KBO replaces the record computed above with the raw Wins text
                                // and shows the raw division rank with no formatting.
                                teamEntity.TeamRecord = teamInfo.Wins;
                                teamEntity.DivisionRankString = teamInfo.DivisionRank;
                            }
                            else
                            {
                                // Populate the team details like record
                                if (!String.IsNullOrEmpty(teamInfo.DivisionName) && !String.IsNullOrEmpty(teamInfo.DivisionRank))
                                {
                                    string divisionName = teamInfo.DivisionName;
                                    teamEntity.DivisionRankString = String.Format(CultureInfo.CurrentCulture, LocStrings.GetString("RankStringFormat"), teamInfo.DivisionRank, isUSMarket ? DataDecorators.RankSuffix(teamInfo.DivisionRank) : String.Empty, divisionName);
                                }
                                string streakKind = teamInfo.StreakKind;
                                string streakGames = teamInfo.StreakGames;

                                // A streak is shown only when both a kind and a count other than
                                // "0" are present. A kind found in none of the three indicator
                                // lists leaves StreakGames set but StreakKind and IsWinningStreak
                                // unchanged.
                                if (!String.IsNullOrEmpty(streakKind) && !String.IsNullOrEmpty(streakGames) && !streakGames.Equals("0", StringComparison.OrdinalIgnoreCase))
                                {
                                    teamEntity.StreakGames = streakGames;
                                    if (SportsStaticData.WinningStreakIndicators.Contains(streakKind, StringComparer.OrdinalIgnoreCase))
                                    {
                                        teamEntity.StreakKind = LocStrings.GetString("game_win_indicator");
                                        teamEntity.IsWinningStreak = true;
                                    }
                                    else if (SportsStaticData.LosingStreakIndicators.Contains(streakKind, StringComparer.OrdinalIgnoreCase))
                                    {
                                        teamEntity.StreakKind = LocStrings.GetString("game_loss_indicator");
                                        teamEntity.IsWinningStreak = false;
                                    }
                                    else if (SportsStaticData.TieStreakIndicators.Contains(streakKind, StringComparer.OrdinalIgnoreCase))
                                    {
                                        teamEntity.StreakKind = LocStrings.GetString("game_tie_indicator");
                                        teamEntity.IsWinningStreak = false;
                                    }
                                }
                            }

                            // Populate team image path
                            teamEntity.TeamImg = new Image(league, ImageType.Team, "Large", teamInfo.Localid);

                            // Populate the image url if the sport is BGD or KBO
                            if (Utils.GetSportsFromLeague(league) == Sport.KBO || Utils.GetSportsFromLeague(league) == Sport.BGD)
                            {
                                // For KBO and BGD, a non-empty ImageUrl replaces the source of the
                                // image built from league and local id.
                                if (!String.IsNullOrEmpty(teamInfo.ImageUrl))
                                {
                                    teamEntity.TeamImg.SrcUrl = teamInfo.ImageUrl;
                                }
                            }

                            teamEntity.HashCode = teamInfo.HashCode;
                            MyTeamsEntities.Add(teamEntity);
                        }
                    }
                }
                // Set for every element of MyTeams, matched or not, so the result is false only
                // when the list is empty.
                dataValid = true;
            }
            // Computed even when nothing was added, so an empty entity list still gets a hash.
            this.HashCode = SportsHelperFunctions.CalculateListHash(MyTeamsEntities);
            return dataValid;
        }
        #endregion
    }
}
