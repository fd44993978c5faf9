/*
 * Runs one tile refresh: it builds a TileManager over the shared TileCacheManager and updates the
 * primary tile before the secondary tiles.
 */
using Microsoft.Phone.Scheduler;

namespace BackgroundServices.TileManagement
{
    public class TileUpdateTaskHandler
    {
        public void OnUpdate(ITileUpdateDataProvider tileUpdateDataProvider)
        {
            TileCacheManager tileCacheManager = TileCacheManager.Instance();
            
            TileManager tileManager = new TileManager(tileUpdateDataProvider, tileCacheManager);
            tileManager.UpdateAppTile();
            tileManager.UpdateSecondaryTiles();
        }
    }
}
