/*
 * Renders and applies tile and lock screen images. Update walks the pinned tiles, treats the one
 * pointing at "/" as Home and the rest as Secondary, and sets flip tile images, falling back to
 * defaults. GenerateLockScreenImage renders the Home data under a rotating file name. Both go
 * through GetImageURL, which loads image bytes on the calling thread, renders on the UI dispatcher
 * and blocks until that finishes. Without a provider set through SetProvider, neither does
 * anything.
 */
using BackgroundServices.Utils;
using ValmeTec.Phone.WeatherSharedServices;
using Microsoft.Phone.Shell;
using System;
using System.Threading;
using Windows.Phone.System.UserProfile;
using System.Windows;

namespace ValmeTec.Phone.WeatherBackgroundAgent
{
    public class TileUpdaterAgent
    {
        TimeSpan mutexWaitTime = TimeSpan.FromSeconds(10);

        /// <summary>
        /// The lock screen URI is this base plus the rotated file name plus ".jpg".
        /// </summary>
        string lockScreenUriBase = "ms-appdata:///Local/Shared/ShellContent/LockScreen/";
        private TileDataProviderBase provider;

        public void Update()
        {
            // Without the TileServicePermission setting, no tile is touched.
            bool isAllow = WeatherConfigurationCache.Instance.Get<bool>("TileServicePermission");
            if (!isAllow)
            {
                return;
            }
                try
                {
                    if (ShellTile.ActiveTiles != null)
                    {
                        foreach (ShellTile tile in ShellTile.ActiveTiles)
                        {
                            UpdateSingleTile(tile);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
        }

        public void GenerateLockScreenImage()
        {
            if (provider == null)
            {
                return;
            }
            // Only the app that currently provides the lock screen may set its image, so otherwise
            // nothing is rendered.
            bool isProvideLockScreen = LockScreenManager.IsProvidedByCurrentApplication;

            if (!isProvideLockScreen)
            {
                return;
            }
                try
                {
                    SharedUtils.TryFreeMemory();
                    string iconicCategoryString = AppTileCategory.LockScreen.ToString();
                    // The lock screen shows the main tile's data, fetched as Home with the "/"
                    // URI. Null data (offline or no response) leaves the current image in place.
                    object data = provider.GetData(AppTileCategory.Home, new System.Uri("/", UriKind.Relative));
                    if (data == null)
                    {
                        return;
                    }
                    // Derives the next name from the current lock screen URI, e.g.
                    // ".../LockScreen3.jpg" gives "LockScreen4".
                    string tempLockString = provider.GetLockscreenFileName(LockScreen.GetImageUri().ToString());
                    var newName = GetImageURL(AppTileType.LOCKSCREEN, tempLockString, iconicCategoryString, data);
                    // The returned path only confirms that an image exists; the URI is rebuilt
                    // from the file name.
                    if (newName != null)
                    {
                        Uri p = new Uri(this.lockScreenUriBase + tempLockString + ".jpg");
                        LockScreen.SetImageUri(p);
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

        private void UpdateSingleTile(ShellTile tile)
        {
            if (provider == null)
            {
                return;
            }
            // The main tile is the one whose navigation URI is "/"; every other tile is Secondary.
            if (tile.NavigationUri != null && tile.NavigationUri.Equals("/"))
            {
                UpdateSingleTileCategory(AppTileCategory.Home, tile);
            }
            else
            {
                UpdateSingleTileCategory(AppTileCategory.Secondary, tile);
            }
        }

        private void UpdateSingleTileCategory(AppTileCategory appTileCategory, ShellTile tile)
        {
            // Data may be null; GetImageURL then returns only an image already saved under the
            // same name.
            object data = provider.GetData(appTileCategory, tile.NavigationUri);
            string tileId = String.Empty;
            // Home tiles use the fixed id "Home"; secondary tiles carry theirs in the navigation
            // URI.
            if (appTileCategory == AppTileCategory.Home)
            {
                tileId = AppTileCategory.Home.ToString();
            }
            else if (appTileCategory == AppTileCategory.Secondary)
            {
                tileId = SharedUtils.ExtractTileId(tile.NavigationUri);
            }
            // File names join tile id, tile type and category, e.g. "HomeFlipSmallHome", so each
            // tile and size gets its own image.
            string flipSmallTile = tileId + AppTileType.FlipSmall + appTileCategory.ToString();
            string flipTile = tileId + AppTileType.FlipMedium + appTileCategory.ToString();
            string iconicTile = tileId + AppTileType.FlipLarge + appTileCategory.ToString();
            Uri smallUri = GetImageURL(AppTileType.FlipSmall, flipSmallTile, tileId, data);
            Uri imageUri = GetImageURL(AppTileType.FlipMedium, flipTile, tileId, data);
            // A missing render still leaves the tile with the default picture for its size.
            if (imageUri == null)
            {
                imageUri = SharedUtils.GetDefaultTileImageUri(AppTileType.FlipMedium);
            }
            if (smallUri == null)
            {
                smallUri = SharedUtils.GetDefaultTileImageUri(AppTileType.FlipSmall);
            }
            FlipTileData flipTile2 = new FlipTileData
            {
                Title = SharedUtils.GetAppTitle(),
                BackgroundImage = imageUri,
                SmallBackgroundImage = smallUri
            };
            tile.Update(flipTile2);
        }

        /// <summary>
        /// Returns the local URI of the rendered image, or null.
        /// </summary>
        private Uri GetImageURL(AppTileType appTileType, string imageName, string tileId, object data)
        {
            SharedUtils.TryFreeMemory();
            SingleTileGenerator generator = new SingleTileGenerator(appTileType);
            if (data == null)
            {
                return generator.GetImageIfExists(imageName, tileId);
            }
            ManualResetEvent evt = new ManualResetEvent(false);
            Uri localPath = null;
            if (this.provider != null)
            {
                // Loads the bytes for this tile type into data before rendering starts, while
                // still on the calling thread.
                this.provider.GetImageData(appTileType, data);
            }
            // An exception inside this delegate never reaches this method, which then returns
            // null.
            Deployment.Current.Dispatcher.BeginInvoke(delegate
            {
                try
                {
                    try
                    {
                        generator.SetTileData(data, imageName, tileId);
                        localPath = generator.GetLocalImagePath();
                    }
                    catch(Exception err)
                    {
                        throw err;
                    }
                }
                finally
                {
                    // Set in finally so that WaitOne returns even when rendering throws.
                    evt.Set();
                }
            });
            // Blocks until the dispatcher runs the delegate, so this must not be called on the
            // dispatcher's own thread.
            evt.WaitOne();
            return localPath;
        }


        /// <summary>
        /// Must be called before Update or GenerateLockScreenImage.
        /// </summary>
        public void SetProvider(TileDataProviderBase tileDataProvider)
        {
            this.provider = tileDataProvider;
        }
    }
}
