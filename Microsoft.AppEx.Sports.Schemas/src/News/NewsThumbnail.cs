using System.Runtime.Serialization;

namespace Microsoft.AppEx.Sports.Schemas.News
{
    /// <summary>
    /// An article's thumbnail picture.
    /// </summary>
    [DataContract]
    public sealed class NewsThumbnail
    {
        [DataMember]
        public string Url { get; set; }
    }
}
