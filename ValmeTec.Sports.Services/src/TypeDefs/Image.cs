using Microsoft.AppEx.Sports.SportsEnums;
using ValmeTec.Sports.Services.Utilities;

namespace ValmeTec.Sports.Services.TypeDefs
{
    /// <summary>
    /// A picture to show: its address on the static resources server and the packaged picture
    /// shown when that one is missing.
    /// </summary>
    public sealed class Image
    {
        public Image()
        {
            SrcUrl = string.Empty;
            FallBackUrl = string.Empty;
        }

        public Image(League league, ImageType imageType, string size, string id) : this()
        {
            SrcUrl = ImageUrlConstructor.GetImageUrl(league, imageType, size, id);
        }

        public string SrcUrl { get; set; }

        public string FallBackUrl { get; set; }
    }
}
