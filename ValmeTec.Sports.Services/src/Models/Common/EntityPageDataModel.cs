/*
 * Builds a page model from a single backend response. It parses the response's data object into a
 * PageSchema, using the query's league and the backend service name derived from the query. It
 * then blanks every cluster's name and exposes the schema together with its hash. The model starts
 * invalid with the default hash, and only a successful parse sets IsValid to true.
 */
using System;
using System.Linq;

using ValmeTec.Sports.Services.Storage;
using ValmeTec.Sports.Services.TypeDefs.Request;
using ValmeTec.Sports.Services.Utilities;

using Microsoft.AppEx.Sports.Schemas.Common;
using Microsoft.AppEx.Sports.Schemas.Controls;
using Microsoft.AppEx.Sports.Schemas.TypeDefs;
using Microsoft.AppEx.Sports.SportsEnums;

namespace ValmeTec.Sports.Services.Models.Common
{
   public class EntityPageDataModel : ISportsBaseDataModel
   {

      public EntityPageDataModel(IUiQuery uiQuery, Platform.ResponseData responseData)
      {

         // These defaults stand whenever responseData or its DataObject is null, leaving the model
         // invalid with NextRefreshInterval at -1.
         IsValid = false;
         NextRefreshInterval = -1;
         HashCode = SportsStaticData.DefaultHashCode;
         IsNoData = false;

         if ((responseData != null) && (responseData.DataObject != null))
         {

            // The stale flag and update time are read before parsing, so they stay set even if
            // parsing then fails and the model remains invalid.
            IsStaleResponse = SportsHelperFunctions.CheckForStaleResponse(responseData);
            LastUpdateTime = SportsHelperFunctions.SetResponseLastUpdateTime(responseData);

            BackendServiceName bsn = SportsHelperFunctions.GetServiceNameFromUiQuery(uiQuery);

            PageSchema pageSchema = SportsResponseParser.GetScenarioResponse<PageSchema>(responseData.DataObject, uiQuery.LeagueName, bsn);

            // A failed parse leaves pageData null, which derived models such as
            // ScoreboardPageDataModel test before touching clusters.
            if (pageSchema == null)
            {
               IsValid = false;
               return;
            }

            // clear the name field from clusters
            if (pageSchema.Clusters != null)
            {
               foreach (ClusterConfigSchema cluster in pageSchema.Clusters)
               {
                  // Clusters are kept in place, and only their Name becomes empty.
                  cluster.Name = string.Empty;
               }
            }

            this.pageData = pageSchema;
            this.HashCode = pageSchema.HashCode;

            IsValid = true;
         }
      }

      public bool IsNoData { get; set; }

      public int NextRefreshInterval { get; set; }

      public long HashCode { get; set; }

      public bool IsValid { get; set; }

      public bool IsStaleResponse { get; set; }

      public System.DateTimeOffset LastUpdateTime { get; set; }

      public PageSchema pageData { get; set; }

      public bool ProgressResponseNotModified { get; set; }
    }
}
