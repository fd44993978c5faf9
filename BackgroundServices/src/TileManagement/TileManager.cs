/*
 * Decides how the primary and secondary tiles are refreshed, based on network availability. With a
 * network, it asks the data provider for fresh TileUpdateData and passes each item to
 * TileManagerHelper, which renders, caches and applies it. Without one, it reuses cached data
 * through OfflineModeTileUpdater and finds secondary tiles from the pinned tiles' navigation URIs.
 */
using Microsoft.Phone.Shell;
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace BackgroundServices.TileManagement
{
    public class TileManager
    {
        TileCacheManager tileCacheManager;
        ITileUpdateDataProvider tileUpdateDataProvider;

        public TileManager(ITileUpdateDataProvider tileUpdateDataProvider, TileCacheManager tileCacheManager)
        {
            this.tileCacheManager = tileCacheManager;
            this.tileUpdateDataProvider = tileUpdateDataProvider;
        }

        public void UpdateAppTile()
        {
            // On the online path the helper is built over TileCacheManager.Instance() rather than
            // the injected cache; the offline path uses the injected cache.
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                TileManagerHelper helper = new TileManagerHelper(TileCacheManager.Instance());
                helper.UpdateTile(this.tileUpdateDataProvider.GetTileUpdateDataForPrimaryTile());
            }
            else
            {
                OfflineModeTileUpdater offlineTileUpdateManager = new OfflineModeTileUpdater(tileCacheManager);
                offlineTileUpdateManager.UpdateTile(TileConfigConstants.PrimaryTileId);
            }
        }

        public void UpdateSecondaryTiles()
        {
            IEnumerable<TileUpdateData> secondaryTilesUpdateData = tileUpdateDataProvider.GetTileUpdateDataForSecondaryTiles();
            // A null result from the provider skips both paths, so cached secondary tiles are not
            // refreshed offline either.
            if (secondaryTilesUpdateData != null)
            {
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    TileManagerHelper helper = new TileManagerHelper(TileCacheManager.Instance());
                    foreach (TileUpdateData tileUpdateData in secondaryTilesUpdateData)
                        helper.UpdateTile(tileUpdateData);
                }
                else
                {
                    OfflineModeTileUpdater offlineTileUpdateManager = new OfflineModeTileUpdater(tileCacheManager);
                    // Offline, the pinned tiles drive the loop, not the provider's list; tiles
                    // whose URI has no tileId parameter are skipped.
                    foreach (ShellTile tile in ShellTile.ActiveTiles)
                    {
                        string tileId = ExtractTileId(tile.NavigationUri);
                        if (tileId != null)
                            offlineTileUpdateManager.UpdateTile(tileId);
                    }
                }
            }
        }

        public static string ExtractTileId(Uri navigationUri)
        {
            return ExtractIdByType(navigationUri, "tileId");
        }


        /// <summary>
        /// Splits the query at '&amp;' and '=' and compares keys case-sensitively. For example,
        /// "/Page.xaml?tileId=T1&amp;a=b" with id "tileId" gives "T1", and a URI with no '?' or no
        /// matching key gives null. A matching key with no '=' throws IndexOutOfRangeException at
        /// keyValuePairs[1].
        /// </summary>
        public static string ExtractIdByType(Uri navigationUri, string id)
        {
            string[] uriParts = navigationUri.ToString().Split('?');
            if (uriParts.Length < 2)
                return null;
            string[] queryPortions = uriParts[1].Split('&');
            foreach (string queryPortion in queryPortions)
            {
                string[] keyValuePairs = queryPortion.Split('=');
                if (keyValuePairs[0].Equals(id))
                    return keyValuePairs[1];
            }
            return null;
        }
    }
}
