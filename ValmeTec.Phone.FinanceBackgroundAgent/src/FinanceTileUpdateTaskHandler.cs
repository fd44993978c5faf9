/*
 * Refreshes tiles once: the provider draws the primary tile itself, then a TileManager built on
 * the shared tile cache handles the secondary tiles.
 */
using BackgroundServices.TileManagement;
using ValmeTec.Phone.FinanceBackgroundAgent;

namespace Valmetec.Phone.FinanceBackgroundAgent
{
  internal class FinanceTileUpdateTaskHandler
  {
    public void OnUpdate(FinanceTileUpdateDataProvider tileUpdateDataProvider)
    {
      TileCacheManager cacheManager = TileCacheManager.Instance();
      TileManager tileManager = new TileManager(tileUpdateDataProvider, cacheManager);
      // Runs first because it loads the static LivetilePermission that
      // GetTileUpdateDataForSecondaryTiles checks.
      tileUpdateDataProvider.UpdateAppTileData();
      tileManager.UpdateSecondaryTiles();
    }
  }
}
