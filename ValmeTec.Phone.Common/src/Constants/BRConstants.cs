namespace ValmeTec.Phone.Common.Constants
{
    using ValmeTec.Client.Types.CommonJson;

    /// <summary>
    /// The image sizes of the content service that entity lists show.
    /// </summary>
    public static class BRConstants
    {
        public const ImageTypeView LOCALUX_ENTITYLIST_LOW_RES_SIZE = ImageTypeView.Thumbnail;

        public const ImageTypeView LOCALUX_ENTITYLIST_HIGH_RES_SIZE = ImageTypeView.Screen;
    }
}
