/*
 * Contract for applying one TileUpdateData to its tile.
 */
namespace BackgroundServices.TileManagement
{
    interface ITileUpdateHelper
    {
        void UpdateTile(TileUpdateData tileUpdateData);
    }
}
