/*
 * Narrows the base page's clusters to the user's leagues once the base constructor has parsed the
 * page. The cluster list is rebuilt in the order of the roaming league names. Leagues without a
 * matching cluster are skipped, and clusters for leagues not in that list are dropped.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using ValmeTec.Sports.Services.Storage;
using ValmeTec.Sports.Services.TypeDefs.Request;
using ValmeTec.Sports.Services.Utilities;

using Microsoft.AppEx.Sports.SportsEnums;
using Microsoft.AppEx.Sports.Schemas.Common;
using Microsoft.AppEx.Sports.Schemas.TypeDefs;

namespace ValmeTec.Sports.Services.Models.Common
{
    public class ScoreboardPageDataModel : EntityPageDataModel
    {
        public ScoreboardPageDataModel(IUiQuery uiQuery, Platform.ResponseData responseData) : base(uiQuery, responseData)
        {
            // This filtering runs only when the base parse succeeded and returned clusters;
            // otherwise the model stays as the base built it.
            if (this.pageData != null && this.pageData.Clusters != null)
            {
                // get the favorite list
                IList<object> myLeagues = RoamingData.GetUserLeagueNames();
                IList<ClusterConfigSchema> clustersFromBackend = this.pageData.Clusters;
                // clear the origin cluster list
                this.pageData.Clusters = new List<ClusterConfigSchema>();

                // Output order follows myLeagues: leagues [B, A] over clusters [A, B, C] give [B,
                // A].
                foreach (var league in myLeagues)
                {
                    // Ids are matched case-sensitively against each league's ToString(), and the
                    // first match wins.
                    var cluster = clustersFromBackend.FirstOrDefault(item => item.Id == league.ToString());
                    if (cluster != null)
                    {
                        this.pageData.Clusters.Add(cluster);
                    }
                }
            }
        }
    }
}
