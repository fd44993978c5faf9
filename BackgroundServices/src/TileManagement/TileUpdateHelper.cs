/*
 * Applies cached tile data to a pinned tile, and can reset a flip tile to the images declared in
 * the app manifest. Both methods find the tile the same way: the primary id takes the first active
 * tile, and any other id takes the first tile whose navigation URI contains it. UpdateTile then
 * asks TileCacheManager for unexpired data and updates the tile only if some comes back.
 */
using Microsoft.Phone.Shell;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml.Linq;

namespace BackgroundServices.TileManagement
{
    public class TileUpdateHelper
    {
        TileCacheManager tileCacheManager;
        public TileUpdateHelper(TileCacheManager tileCacheManager)
        {
            this.tileCacheManager = tileCacheManager;
        }

        public void UpdateTile(string tileId)
        {
           
            ShellTile appTile = null;
            // Other ids match by substring, so "T1" also matches a URI containing "T10", and First
            // throws InvalidOperationException when nothing matches.
            if (tileId.Equals(TileConfigConstants.PrimaryTileId))
                appTile = ShellTile.ActiveTiles.FirstOrDefault();
            else
                appTile = ShellTile.ActiveTiles.First(x => x.NavigationUri.ToString().Contains(tileId));

            ShellTileData oneTileData = tileCacheManager.GetUnexpiredTileUpdateData(tileId);
            // No tile data, as returned for ICONIC or an unknown id, leaves the tile as it is.
            if (oneTileData != null)
                appTile.Update(oneTileData);
        }

        public static void SetDefaultTile(string tileId, TileTemplateType tileType)
        {
            var wmHelper = XDocument.Load("WMAppManifest.xml");
            ShellTile appTile = null;
            if (tileId.Equals(TileConfigConstants.PrimaryTileId))
                appTile = ShellTile.ActiveTiles.FirstOrDefault();
            else
                appTile = ShellTile.ActiveTiles.First(x => x.NavigationUri.ToString().Contains(tileId));

            // Only FLIP resets the tile; any other template type returns without changing it.
            if (tileType == TileTemplateType.FLIP)
            {
                var flipTile = new FlipTileData();
                // A missing manifest element throws NullReferenceException. The back images then
                // reuse the front ones, with empty back content.
                var dTemplateFlip = wmHelper.Descendants("Tokens").First().Element("PrimaryToken").Element("TemplateFlip");

                flipTile.SmallBackgroundImage = new Uri(dTemplateFlip.Element("SmallImageURI").Value, UriKind.Relative);
                flipTile.BackgroundImage = new Uri(dTemplateFlip.Element("BackgroundImageURI").Value, UriKind.Relative);
                flipTile.WideBackgroundImage = new Uri(dTemplateFlip.Element("LargeBackgroundImageURI").Value, UriKind.Relative);
                flipTile.BackContent = string.Empty;
                flipTile.BackBackgroundImage = flipTile.BackgroundImage;
                flipTile.WideBackContent = string.Empty;
                flipTile.WideBackBackgroundImage = flipTile.WideBackgroundImage;

                appTile.Update(flipTile);
            }
        }
    }
}
