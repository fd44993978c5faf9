using System.Runtime.InteropServices.WindowsRuntime;

using ValmeTec.Sports.Services.Schemas.UI;
using ValmeTec.Sports.Services.Storage;
using ValmeTec.Sports.Services.TypeDefs.Request;

using ValmeTec.Sports.Services.Utilities;
using Platform.Utilities;

using Microsoft.AppEx.Sports.Schemas.League;
using Microsoft.AppEx.Sports.Schemas.TypeDefs;
using Microsoft.AppEx.Sports.SportsEnums;
using Platform;

using System;
using System.Collections.Generic;

namespace ValmeTec.Sports.Services.Models.Common
{
   public sealed class LeagueScheduleDataModel : ISportsBaseDataModel
   {
      private readonly Dictionary<string, string> staticGameTypeInfo;

      #region Default Data Model population

      public LeagueScheduleDataModel()
      {
         // always hard code our static GameType information here
         // simple to do because of very limited game types and very limited games in the backend
         staticGameTypeInfo = new Dictionary<string, string>
         {
            { "Regular Season", string.Empty },
            { "First Round Playoffs", "Wild Card" },
            { "Second Round Playoffs", "Divisional" },
            { "Conference Championships", "Conference" },
            { "Super Bowl", "Super Bowl" }
         };
      }


      /// <summary>
      /// Fields are reset first so an early return leaves no live game, no week schedule, time
      /// frame 0 and the default refresh interval.
      /// </summary>
      public LeagueScheduleDataModel(IUiQuery uiQuery, [ReadOnlyArray] ResponseData[] responseData)
       {
         // always hard code our static GameType information here
         // simple to do because of very limited game types and very limited games in the backend
         staticGameTypeInfo = new Dictionary<string, string>
         {
            { "Regular Season", string.Empty },
            { "First Round Playoffs", "Wild Card" },
            { "Second Round Playoffs", "Divisional" },
            { "Conference Championships", "Conference" },
            { "Super Bowl", "Super Bowl" }
         };

         HasLiveGame = false;
         NextRefreshInterval = SettingsManager.DefaultRefreshInterval;
         WeekSchedule = null;
         NoGameToday = false;
         CurrentTimeFrame = 0;
         CurrentTimeFrameWindowFirstItemIndex = 0;

         this.UiQuery = uiQuery;
         NextRefreshInterval = SettingsManager.DefaultRefreshInterval;
         HashCode = SportsStaticData.DefaultHashCode;

         IsValid = false;
         LeagueScheduleSchema leagueSchedule = null;

         if ((responseData != null) && (responseData.Length != 0) && (responseData[0].DataObject != null))
         {
            IsStaleResponse = SportsHelperFunctions.CheckForStaleResponse(responseData);
            LastUpdateTime = SportsHelperFunctions.SetResponseLastUpdateTime(responseData);

            BackendServiceName bsn = SportsHelperFunctions.GetServiceNameFromUiQuery(uiQuery);

            leagueSchedule = SportsResponseParser.GetScenarioResponse<LeagueScheduleSchema>(responseData[0].DataObject, uiQuery.LeagueName, bsn);

            // A "no game today" response counts as valid even with no week schedule, so the early
            // return below can still leave IsValid true.
            if ((leagueSchedule != null) && leagueSchedule.NoGameToday)
            {
               NoGameToday = leagueSchedule.NoGameToday;
               IsValid = true;
            }

            if ((leagueSchedule == null) || (leagueSchedule.WeekSchedule == null) || (leagueSchedule.WeekSchedule.Count == 0))
            {
               return;
            }

            WeekSchedule = new List<LeagueScheduleTileSchema>();

            IList<LeagueScheduleMatchInfo> weekSchedule = leagueSchedule.WeekSchedule;

            foreach (LeagueScheduleMatchInfo item in weekSchedule)
            {
               int homeTeamScore = 0;
               int visitingTeamScore = 0;
               // Leading flags are set only when both scores parse as integers; a tie sets
               // neither, e.g. 14 to 14.
               if (int.TryParse(item.HomeTeamScore, out homeTeamScore) && int.TryParse(item.VisitingTeamScore, out visitingTeamScore))
               {
                  if (homeTeamScore > visitingTeamScore)
                  {
                     item.HomeTeamLeading = true;
                  }

                  if (homeTeamScore < visitingTeamScore)
                  {
                     item.VisitingTeamLeading = true;
                  }
               }

               // A market ending in "US", in any case, keeps channel info; every other market has
               // it cleared.
               string currentMarket = Globalization.GetCurrentMarket();
               bool localization = currentMarket.EndsWith("US", StringComparison.OrdinalIgnoreCase);

               // only US markets show channel info
               if (!localization)
                  item.ChannelInfo = String.Empty;

               item.League = this.UiQuery.LeagueName.ToString();
               // The item is hashed after its leading flags, channel info and league are set, so
               // those changes feed the hash.
               item.HashCode = (long)Json.SerializeAndReturnHash<LeagueScheduleMatchInfo>(item);

               LeagueScheduleTileSchema td = new LeagueScheduleTileSchema(item);
               // Items that do not form a valid tile are dropped, so WeekSchedule can be shorter
               // than the response list.
               if (td != null && td.IsValidScheduleTile)
               {
                  WeekSchedule.Add(td);
               }
            }

            CurrentTimeFrame = leagueSchedule.CurrentTimeFrame;
            TimeStamp = leagueSchedule.TimeStamp;
            CurrentTimeFrameWindowFirstItemIndex = leagueSchedule.CurrentTimeFrameWindowFirstItemIndex;
            HasLiveGame = leagueSchedule.HasLiveGame;

            // A live game switches to the fast refresh interval; otherwise the default set above
            // stays.
            if (HasLiveGame)
               NextRefreshInterval = SettingsManager.FastRefreshInterval;

            NoGameToday = leagueSchedule.NoGameToday;

            // If every item was dropped, the model reports no game today even when the response
            // said otherwise.
            if (this.WeekSchedule.Count < 1)
            {
               this.NoGameToday = true;
            }

            List<object> items = new List<object>();

            items.InsertRange(0, this.WeekSchedule);
            // The overall hash covers only the kept tiles, in response order.
            HashCode = SportsHelperFunctions.CalculateListHash(items);
            IsValid = true;
         }
      }

      #endregion
      // Summary:
      //     Gets or sets the next refresh interval.
      public int NextRefreshInterval { get; set; }

      //
      // Summary:
      //     Gets or sets the hash code.
      public long HashCode { get; set; }

      //
      // Summary:
      //     Gets or sets a value indicating whether this instance is valid.
      //
      // Returns:
      //     Returns a value indicating whether this instance is valid.
      public bool IsValid { get; set; }

      //
      // Summary:
      //     Flag determines whether the response is stale or not
      public bool IsStaleResponse { get; set; }

      //
      // Summary:
      //     Flag to determine if the progress response already exists.
      public bool ProgressResponseNotModified { get; set; }

      //
      // Summary:
      //     Last Update time in the response
      public System.DateTimeOffset LastUpdateTime { get; set; }

      //
      // Summary:
      //     Gets or sets the weeks schedule.
      //
      // Returns:
      //     Returns the weeks schedule.
      public IList<LeagueScheduleTileSchema> WeekSchedule { get; set; }

      //
      // Summary:
      //     Gets or sets the user interface query.
      //
      // Returns:
      //     Returns the user interface query.
      public IUiQuery UiQuery { get; set; }

      //
      // Summary:
      //     Gets or sets a value indicating whether [there is live game].
      public bool HasLiveGame { get; set; }

      //
      // Summary:
      //     Gets or sets a value indicating whether [there is no interesting game today].
      public bool NoGameToday { get; set; }

      //
      // Summary:
      //     Gets or sets the index of the current time frame.
      public int CurrentTimeFrame { get; set; }

      //
      // Summary:
      //     Gets or sets the index of the current time frame first item.
      public int CurrentTimeFrameWindowFirstItemIndex { get; set; }

      //
      // Summary:
      //     Gets or sets the time stamp.
      public long TimeStamp { get; set; }
   }
}
