/*
 * Refreshes a tile from cached data only, with no network fetch, by handing the id to a new
 * TileUpdateHelper that shares the given cache.
 */
namespace BackgroundServices.TileManagement
{
    class OfflineModeTileUpdater
    {
        TileCacheManager tileCacheManager;
        public OfflineModeTileUpdater(TileCacheManager tileCacheManager)
        {
            this.tileCacheManager = tileCacheManager;
        }

        public void UpdateTile(string tileId)
        {
            TileUpdateHelper tileUpdateHelper = new TileUpdateHelper(tileCacheManager);
            tileUpdateHelper.UpdateTile(tileId);
        }
    }
}
