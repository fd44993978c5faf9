/*
 * Converts a news scenario response into a list of EntityModel items for display. The constructor
 * checks the response and extracts a NewsResponse for the query's league and scenario. It then
 * maps each news item to an entity carrying type, market, cleaned headline, thumbnail and source,
 * plus either an external URL or a content id. When the query is an EndpointQuery, each entity
 * also carries a URL-encoded JSON description of that query.
 */
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Utils;
using Microsoft.AppEx.Sports.Schemas.News;
using ValmeTec.Sports.Services.Models;
using ValmeTec.Sports.Services.TypeDefs.Request;
using ValmeTec.Sports.Services.Utilities;
using Platform.Utilities;
using System;
using System.Collections.Generic;

namespace ValmeTec.Phone.SportsServices.Models.Common
{
    /// <summary>
    /// News scenario model. This class has been derived from the news model used in phone 7 for news un-scalability.
    /// </summary>
    public sealed class NewsPageDataModel : ISportsBaseDataModel
    {
        #region Constructor
        /// <summary>
        /// Leaves IsValid false, newsList null and every other property at its default.
        /// </summary>
        public NewsPageDataModel()
        {
        }

        public NewsPageDataModel(IUiQuery uiQuery, Platform.ResponseData responseData)
        {
            this.IsValid = true;
            this.UiQuery = uiQuery;

            // Check for Error   
            if (responseData == null || responseData.DataObject == null)
            {
                this.IsValid = false;
                return;
            }

            this.IsStaleResponse = SportsHelperFunctions.CheckForStaleResponse(responseData);
            this.LastUpdateTime = SportsHelperFunctions.SetResponseLastUpdateTime(responseData);

            // The scenario name is derived from the query and, together with the league, selects
            // which response inside DataObject is parsed.
            var scenario = SportsHelperFunctions.GetServiceNameFromUiQuery(uiQuery);
            var newsData = SportsResponseParser.GetScenarioResponse<NewsResponse>(responseData.DataObject, uiQuery.LeagueName, scenario);

            // Check for missing data
            if (newsData == null)
            {
                this.IsValid = false;
                return;
            }

            // Populate the news items
            this.newsList = new List<EntityModel>();
            if (newsData.NewsItems == null)
            {
                // IsValid stays true here, so callers must handle a valid model whose newsList is
                // null.
                this.newsList = null; // nothing for us
                return;
            }

            foreach (var item in newsData.NewsItems)
            {
                EntityModel entity = new EntityModel();

                // Type as V6 content type
                entity.Type = BedrockUtils.GetBREntityType(item.ArticleUrl);

                // Market as V6 content market
                entity.Region = ValmeTec.Sports.Services.Utils.GetEntityMarket(item.ArticleUrl);

                // Headline
                entity.Headline = DataUtils.CleanHtmlTags(item.Title);

                // Image
                entity.ImageLowRes = item.Thumbnail == null || string.IsNullOrWhiteSpace(item.Thumbnail.Url) ? null : item.Thumbnail.Url;
                // Only the low-resolution thumbnail is filled. A missing or blank thumbnail URL
                // becomes null rather than an empty string.
                entity.ImageHighRes = null;

                // Source
                entity.Source = item.Source;
                
                // CategoryId as pivot serialized to string for details page
                EndpointQuery endpointQuery = uiQuery as EndpointQuery;
                if (endpointQuery != null)
                {
                    var pivot = new Dictionary<string, string>();
                    pivot.Add("league", endpointQuery.LeagueName.ToString());
                    pivot.Add("endpoint", endpointQuery.Endpoint.ToString());
                    pivot.Add("refreshFrequency", endpointQuery.DataRefreshFrequency.ToString());
                    pivot.Add("requestParams", endpointQuery.RequestParams.ToString());
                    pivot.Add("scenario", endpointQuery.UiScenario.ToString());
                    // The five query fields are serialized as one JSON object, so they travel
                    // together as a single string. Entities built for other query types leave
                    // CategoryId unset.
                    entity.CategoryId = Json.Serialize<Dictionary<string, string>>(pivot);

                    // URL encode CategoryId since it goes in details QS.
                    entity.CategoryId = System.Net.HttpUtility.UrlEncode(entity.CategoryId);
                }

                // ContentId
                if (item.ItemSource == "Bing")
                {
                    // The check is an exact, case-sensitive match on "Bing". Such items link
                    // straight to the article URL, while all others resolve a content id from the
                    // URL and entity type.
                    entity.IsExternalUrl = true;
                    entity.ExternalUrl = item.ArticleUrl;
                }
                else
                {
                    entity.ContentId = ValmeTec.Phone.Common.Utils.BedrockUtils.GetContentId(item.ArticleUrl, entity.Type);
                    entity.IsExternalUrl = false;
                    entity.ExternalUrl = null;
                }

                if (entity.Type == ValmeTec.Phone.Common.Models.EntityType.Video && item.PublishTimeValue != 0)
                {
                    // PublishTimeValue is read as a Windows file time, counted in 100-nanosecond
                    // ticks since 1601 UTC. A zero value is skipped, so no timestamp is set for
                    // it.
                    entity.UpdatedTimeUtc = DateTime.FromFileTimeUtc(Convert.ToInt64(item.PublishTimeValue));
                }
   
                newsList.Add(entity);
            }
        }
        #endregion

        #region ModelProperties

        public List<EntityModel> newsList { get; set; }

        /// <summary>
        /// Always required
        /// </summary>
        public bool IsValid { get; set; }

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
        public bool IsStaleResponse { get; set; }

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
        public bool ProgressResponseNotModified { get; set; }

        /// <summary>
        /// Properties for the ui query.
        /// </summary>
        public IUiQuery UiQuery { get; set; }
	#endregion
}
} // Namespace ends here
