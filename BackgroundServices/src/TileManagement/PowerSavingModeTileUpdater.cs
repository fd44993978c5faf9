/*
 * Makes a tile show one image by replacing its content with cycle tile data that holds only
 * imageFilePath, which must be an absolute URI.
 */
using Microsoft.Phone.Shell;
using System;
using System.Linq;

namespace BackgroundServices.TileManagement
{
    class PowerSavingModeTileUpdater
    {
        public void UpdateTile(string tileId, string imageFilePath)
        {
            // First throws InvalidOperationException when no pinned tile's navigation URI contains
            // tileId.
            ShellTile appTile = ShellTile.ActiveTiles.First(x => x.NavigationUri.ToString().Contains(tileId));
            CycleTileData imageTileData = new CycleTileData
            {
                CycleImages = new[] { new Uri(imageFilePath) }
            };
            appTile.Update(imageTileData);
        }
    }
}
