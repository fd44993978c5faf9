using System.Runtime.Serialization;

namespace Microsoft.AppEx.Sports.Schemas.News
{
    /// <summary>
    /// One article: its address, title, source, thumbnail and publish time (a Windows file time,
    /// 0 when unknown).
    /// </summary>
    [DataContract]
    public sealed class NewsItem
    {
        [DataMember]
        public string ArticleUrl { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string Source { get; set; }

        [DataMember]
        public string ItemSource { get; set; }

        [DataMember]
        public NewsThumbnail Thumbnail { get; set; }

        [DataMember]
        public long PublishTimeValue { get; set; }
    }
}
