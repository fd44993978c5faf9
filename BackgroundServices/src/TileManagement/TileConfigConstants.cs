using System.IO.IsolatedStorage;

namespace BackgroundServices.TileManagement
{
    /// <summary>
    /// Tile images live under /Shared/ShellContent, which is where tiles can load isostore: images
    /// from.
    /// </summary>
    public static class TileConfigConstants
    {
        public static string StorageScheme => "isostore:";
        public static string TileImageRootDir => @"/Shared/ShellContent";
        public static string ImageExtension => ".jpg";
        public static int JpegQuality => 100;
        /// <summary>
        /// The reserved id that selects the main tile instead of a URI match.
        /// </summary>
        public static string PrimaryTileId => "PRIMARY_TILE";

        /// <summary>
        /// Pixel sizes of wide and medium tiles. These fields are mutable, unlike the properties
        /// above.
        /// </summary>
        public static int WideTileWidth = 691;
        public static int WideTileHeight = 336;
        public static int MediumTileWidth = 336;
        public static int MediumTileHeight = 336;
    }
}
