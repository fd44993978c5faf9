/*
 * Fetches Bing news results for a query and flattens them into article EntityModels. The
 * constructor stores the escaped query and the market in the network info. GetItems downloads
 * through the NetworkProvider base and parses the raw string. The static ParseData and
 * ExtractNewsResultsToList then walk the JSON and fill a shared list.
 */
namespace ValmeTec.Phone.Common.Providers.BdiProviders
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.ExceptionServices;
    using System.Threading.Tasks;
    using Models;
    using ValmeTec.Phone.Common.Utils;
    using Newtonsoft.Json.Linq;
    using Platform;


    /// <summary>
    /// Provider for bing news service
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Shall be refactored.")]
    [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "json", Justification = "Field 'json' is not a single string. There are lowercase and uppercase letters.")]
    public class BingNewsProvider : NetworkProvider, IItemsProvider<EntityModel>
    {
        public BingNewsProvider(NetworkInfo info, string query, string market = null) : base(info)
        {
            // Escaped here so characters such as spaces or ampersands cannot break the request
            // URL.
            this.info.UrlParams["query"] = Uri.EscapeDataString(query);
            // Unlike AdProvider, a null market is passed straight to the CMS override, with no
            // current-market fallback.
            GlobalizationUtils.SetMarketToNetworkInfo(info, GlobalizationUtils.GetCMSMarketOverride(market));
        }

        public async Task<IEnumerable<EntityModel>> GetItems(NetworkOptions networkOptions = NetworkOptions.None)
        {
            var responseData = await this.GetNetworkResponse(networkOptions);
            // Null when the download failed or carried no raw string. Invalid JSON from
            // JObject.Parse is not caught here and reaches the caller.
            if (responseData == null || responseData.DataString == null)
            {
                return null;
            }

            JObject topNode = JObject.Parse(responseData.DataString);
            var items = ParseData(topNode);

            return items;
        }


        public static IEnumerable<EntityModel> ParseData(JObject topNode)
        {
            List<EntityModel> retVal = new List<EntityModel>();
            // The outer levels must exist in the response; only a missing ResultSet is tolerated,
            // and it yields an empty list.
            JArray resultSet = (JArray)topNode["BdiGeneric_BingResponse_1_0"]["Responses"][0]["ResultSet"];
            if (resultSet != null)
            {
                foreach (var innerNode in resultSet)
                {
                    string module = (string)innerNode["moduleName"];
                    // Only the Main and Category modules, compared without regard to case,
                    // contribute headlines.
                    if (string.Compare(module, "Main", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(module, "Category", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        ExtractNewsResultsToList((JArray)innerNode["Results"], retVal);
                    }
                }
            }

            return retVal;
        }

        public static void ExtractNewsResultsToList(JArray resultSet, List<EntityModel> headlinesList)
        {
            foreach (var innerNode in resultSet)
            {
                string type = (string)innerNode["Type"];
                JToken articleInbound = null;
                JToken imageInbound = null;

                // Article entries use their own article and image; Cluster entries use the first
                // article of the cluster; other types add nothing.
                if (string.Compare(type, "Article", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    articleInbound = innerNode["Article"];
                    imageInbound = articleInbound["Image"];
                }
                else if (string.Compare(type, "Cluster", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    JToken cluster = innerNode["Cluster"];
                    articleInbound = cluster["Articles"][0];

                    if (articleInbound["Image"] != null)
                    {
                        imageInbound = articleInbound["Image"];
                    }
                }

                if (articleInbound != null)
                {
                    EntityModel imageAndText = new EntityModel();
                    headlinesList.Add(imageAndText);
                    imageAndText.Type = EntityType.Article;
                    imageAndText.Headline = DataUtils.RemoveBDIMarkers((string) articleInbound["Title"]);
                    if (imageInbound != null)
                    {
                        // Only the thumbnail URL is taken; the high-res image is left null.
                        imageAndText.ImageLowRes = (string)imageInbound["Thumbnail"]["Url"]["Url"];
                    }
                    imageAndText.ImageHighRes = null;
                    // PublishTime holds a file time as a string, counted in 100-nanosecond ticks
                    // since the file-time epoch; a value of 864000000000 converts to one day past
                    // that epoch.
                    imageAndText.UpdatedTimeUtc = DateTime.FromFileTimeUtc(Convert.ToInt64((string)articleInbound["PublishTime"]["UTCTime"]));
                    imageAndText.IsExternalUrl = true;
                    imageAndText.ExternalUrl = (string)articleInbound["Url"]["Url"];
                    imageAndText.Source = (string)articleInbound["Source"];
                }
            }
        }        
    }
}
