using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Microsoft.AppEx.Sports.Schemas.News
{
    /// <summary>
    /// A league's, team's or category's news articles.
    /// </summary>
    [DataContract]
    public sealed class NewsResponse
    {
        [DataMember]
        public IList<NewsItem> NewsItems { get; set; }
    }
}
