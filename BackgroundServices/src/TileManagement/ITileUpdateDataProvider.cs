/*
 * Supplies TileUpdateData for the primary tile and a sequence for secondary tiles; TileManager
 * skips a null sequence.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace BackgroundServices.TileManagement
{
    public interface ITileUpdateDataProvider
    {
        TileUpdateData GetTileUpdateDataForPrimaryTile();
        IEnumerable<TileUpdateData> GetTileUpdateDataForSecondaryTiles();
    }
}
