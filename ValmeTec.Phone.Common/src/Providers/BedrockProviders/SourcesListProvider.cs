/*
 * Turns an entity-collection network response into SourceModel objects for one region. GetItems
 * awaits the base class's GetNetworkResponse, which hands the raw text to ParseResponseString.
 * That method finds each needed column's position from the column ids, then reads one SourceModel
 * from every topic row that is not hidden. Each source is tagged with the region given to the
 * constructor.
 */
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.Settings;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Platform;
using Newtonsoft.Json;
using ValmeTec.Client.Types.EntityCollectionJson;
namespace ValmeTec.Phone.Common.Providers.BedrockProviders
{
    public sealed class SourcesListProvider : NetworkProvider, IItemsProvider<SourceModel>
    {
        private string region;

        public SourcesListProvider(NetworkInfo info, string region)
            : base(info)
        {
            this.region = region;            
        }

        public async Task< IEnumerable<SourceModel>> GetItems(NetworkOptions networkOptions = NetworkOptions.None)
        {
          
            ResponseData response = await GetNetworkResponse(networkOptions);
            // The as cast yields null when DataObject is not a source sequence, such as when
            // ParseResponseString returned null.
            return response.DataObject as IEnumerable<SourceModel>;
        }

        protected override object ParseResponseString(string data)
        {
            var sourceResponse = Platform.Utilities.JsonNet.Deserialize<ValmeTec.Client.Types.EntityCollectionJson.EntityCollectionDataView>(data);
            if (sourceResponse == null)
            {
                return null;
            }
            // -1 marks a column that was not found in the response.
            int iconPathIndex = -1;
            int displayNameIndex = -1;
            int topicIdIndex = -1;
            int categoriesIndex = -1;
            int descriptionIndex = -1;
            int imageHashIndex = -1;
            int rssIndex = -1;
            int rssNameIndex = -1;
            int hideIndex = -1;

            var columns = sourceResponse.Columns;
            if (columns != null)
            {       
                foreach (ColumnDataView column in columns)
                {
                    // Ids are compared with a case-sensitive Equals; if an id appears twice, the
                    // later column's position wins.
                    if (column.Id.Equals("imageloc"))
                        iconPathIndex = column.Position;

                    if (column.Id.Equals("displayname"))
                        displayNameIndex = column.Position;

                    if (column.Id.Equals("topicname"))
                        topicIdIndex = column.Position;

                    if (column.Id.Equals("newscategory"))
                        categoriesIndex = column.Position;

                    if (column.Id.Equals("sourcedescription"))
                        descriptionIndex = column.Position;

                    if (column.Id.Equals("rb_hash"))
                        imageHashIndex = column.Position;

                    if (column.Id.Equals("rss_urls"))
                        rssIndex = column.Position;

                    if (column.Id.Equals("rss_names"))
                        rssNameIndex = column.Position;

                    if (column.Id.Equals("hide_from_phone"))
                        hideIndex = column.Position;
                }
            }

            // Only sourcedescription and hide_from_phone may be absent; if any other column is
            // missing, the whole response is rejected with null.
            if (iconPathIndex < 0 || displayNameIndex < 0 || topicIdIndex < 0 
                || categoriesIndex < 0 || imageHashIndex < 0 || rssIndex < 0 || rssNameIndex < 0)
            {
                return null;
            }

            var sources = new List<SourceModel>();
            var topics = sourceResponse.Topics;

            if (topics != null)
            {                
                foreach (IList<object> topic in topics)
                {
                    // A row is skipped only when the hide column exists and its cell is exactly
                    // the string "True".
                    bool isHidden = hideIndex >= 0 && ((string)topic[hideIndex]).Equals("True");
                    if(!isHidden)
                    {
                        SourceModel source = new SourceModel();
                        // A source starts as BDI and becomes RSS only when both RSS cells are
                        // non-empty and split into equal counts. For example, "a,b" with "X,Y"
                        // gives RSS, while "a,b" with "X" stays BDI with RssFeeds and RssNames
                        // unset.
                        source.Type = SourceType.BDI;
                        string rssFeeds = (string)topic[rssIndex];
                        string rssName = (string)topic[rssNameIndex];
                        if (!String.IsNullOrEmpty(rssFeeds) && !String.IsNullOrEmpty(rssName))
                        {
                            string[] feedsInfo = rssFeeds.Split(',');
                            string[] namesInfo = rssName.Split(',');
                            if (feedsInfo.Length == namesInfo.Length)
                            {
                                source.Type = SourceType.RSS;
                                source.RssFeeds = rssFeeds;
                                source.RssNames = rssName;
                            }
                        }
                        
                        // A topicname of "foo" gives the Id "site:foo".
                        source.Id = "site:" + (string)topic[topicIdIndex];
                        // The response's Image.Path acts as a format string whose placeholder is
                        // filled with the row's imageloc cell. For example, "img/{0}.png" with
                        // "abc" gives "img/abc.png".
                        source.Logo = string.Format(System.Globalization.CultureInfo.InvariantCulture, sourceResponse.Image.Path, (string)topic[iconPathIndex]);
                        source.Name = (string)topic[displayNameIndex];
                        // The split is on commas with no trimming, so "News, Sports" yields "News"
                        // and " Sports".
                        source.Categories = new List<string>(((string)topic[categoriesIndex]).Split(','));
                        source.Description = descriptionIndex >= 0 ? (string)topic[descriptionIndex] : null;
                        source.Featured_hash = (string)topic[imageHashIndex];
                        source.Region = this.region;

                        sources.Add(source);
                    }
                    
                }               
            }
            // The list is empty when Topics is null or every row is hidden.
            return sources;
        }

       
    }
}
