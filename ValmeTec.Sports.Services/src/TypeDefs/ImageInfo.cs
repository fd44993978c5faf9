using Microsoft.AppEx.Sports.SportsEnums;
using ValmeTec.Sports.Services.Utilities;

namespace ValmeTec.Sports.Services.TypeDefs
{
    /// <summary>
    /// This is used for requesting sport images (/image/{sportType}/{imageSize} - /image/tennis/large.jpg)
    /// Constructs this container to configure the type of sports image queried for.
    /// </summary>
    public sealed class ImageInfo
    {
        /// <summary>
        /// Defaults: unknown league, no image type, medium size, no fallback URL, a localized alt
        /// text, and no GUI block. The enum values are stored as their names.
        /// </summary>
        public ImageInfo()
        {  
            LeagueType = League.Unknown.ToString();
            FallBackUrl = string.Empty;
            // The alt text is localized when the object is built, so it follows the current UI
            // language at that moment.
            Alt = LocStrings.GetString("SportsLogoAlt");
            ImageType = Utilities.ImageType.None.ToString();
            ImageSize = Utilities.ImageSize.Medium.ToString();
            RequiresBlocking = false;
        }

        /// <summary>
        /// Gets or sets the type of league we want the sport image for.
        /// </summary>
        public string LeagueType { get; set; }

        /// <summary>
        /// Gets or sets the image type for the given sport.
        /// </summary>
        public string ImageType { get; set; }

        /// <summary>
        /// Gets or sets the size of sport image requested.
        /// </summary>
        public string ImageSize { get; set; }

        /// <summary>
        /// Gets or sets an fallback URL if the request to the middletier fails
        /// </summary>
        public string FallBackUrl { get; set; }

        /// <summary>
        /// Gets or sets an alt description if the image fails to load.
        /// </summary>
        public string Alt { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the request for this sports image will prompt a GUI block.
        /// </summary>
        public bool RequiresBlocking { get; set; }
    }
}
