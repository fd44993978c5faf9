using System.Collections.Generic;

namespace BackgroundServices.TileManagement
{
    /// <summary>
    /// What a tile shows, kept in application settings as TileUpdateData.TileInfo so that the
    /// tile can be rebuilt later from the cached images.
    /// </summary>
    public class TileDataWrapper
    {
        public string Title { get; set; }
    }

    public class FlipTileDataWrapper : TileDataWrapper
    {
        public string BackTitle { get; set; }
        public string BackContent { get; set; }
        public string WideBackContent { get; set; }
        public TileUIElementInfo BackgroundImageInfo { get; set; }
        public TileUIElementInfo BackBackgroundImageInfo { get; set; }
        public TileUIElementInfo SmallBackgroundImageInfo { get; set; }
        public TileUIElementInfo WideBackgroundImageInfo { get; set; }
        public TileUIElementInfo WideBackBackgroundImageInfo { get; set; }
    }

    public class CyclicTileDataWrapper : TileDataWrapper
    {
        public int? Count { get; set; }
        public TileUIElementInfo SmallBackgroundImageUIElementInfo { get; set; }
        public IEnumerable<TileUIElementInfo> CycleImageUIElementInfos { get; set; }
    }
}
