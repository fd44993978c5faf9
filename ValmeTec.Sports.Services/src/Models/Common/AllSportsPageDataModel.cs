using System;

using ValmeTec.Sports.Services.Storage;
using ValmeTec.Sports.Services.TypeDefs.Request;
using ValmeTec.Sports.Services.Utilities;

using Microsoft.AppEx.Sports.SportsEnums;
using Microsoft.AppEx.Sports.Schemas.App;
using Microsoft.AppEx.Sports.Schemas.Common;

namespace ValmeTec.Sports.Services.Models.Common
{
   public sealed class AllSportsPageDataModel : ISportsBaseDataModel
   {
      #region Default Data Model population

      public AllSportsPageDataModel()
      {

      }

      /// <summary>
      /// Starts invalid with hash -1, and only a parsed all-sports schema changes that; a null
      /// response or missing data object leaves the model invalid with no data.
      /// </summary>
      public AllSportsPageDataModel(IUiQuery uiQuery, Platform.ResponseData responseData)
      {
         // Set defaults for non-overwritten data parameters
         IsValid = false;
         HashCode = SportsStaticData.DefaultHashCode;

         if ((responseData != null) && (responseData.DataObject != null))
         {
            // The returned service name is discarded; the parse below always passes League.None
            // and BackendServiceName.None whatever the query asks for.
            SportsHelperFunctions.GetServiceNameFromUiQuery(uiQuery);
            AppAllSportsInfoSchema allsportSchema = SportsResponseParser.GetScenarioResponse<AppAllSportsInfoSchema>(responseData.DataObject, League.None, BackendServiceName.None);
            if (allsportSchema == null)
            {
               IsValid = false;
               return;
            }

            // Data, HashCode and IsValid are set together, so a valid model always carries the
            // schema's own hash.
            this.Data = allsportSchema;
            this.HashCode = allsportSchema.HashCode;
            IsValid = true;
         }
      }


      #endregion
      //
      // Summary:
      //     Gets or sets the all sports info.
      public AppAllSportsInfoSchema Data { get; set; }

      public bool IsValid { get; set; }

      public bool IsNoData { get; set; }

      public int NextRefreshInterval { get; set; }
      //
      // Summary:
      //     Gets or sets the hash code.
      public long HashCode { get; set; }
      //
      // Summary:
      //     Flag determines whether the response is stale or not
      public bool IsStaleResponse { get; set; }
      //
      // Summary:
      //     Last Update time in the response
      public System.DateTimeOffset LastUpdateTime { get; set; }
      //
      // Summary:
      //     Flag to determine if the progress response already exists.
      public bool ProgressResponseNotModified { get; set; }
   }



}
