/*
 * Supplies weather tile data to TileUpdaterAgent. GetData fetches and parses the tile response for
 * a category, and GetImageData downloads the image matching a tile type into the data's
 * ImageBytes. GetLockscreenFileName rotates the lock screen file among five names.
 */
using ValmeTec.Phone.WeatherSharedServices;
using BackgroundServices.Utils;
using System;
using System.Net.NetworkInformation;
namespace ValmeTec.Phone.WeatherBackgroundAgent
{
    public class WeatherTileDataProvider
            : TileDataProviderBase
    {
        /// <summary>
        /// Lock screen names cycle from LockScreen0 to LockScreen4.
        /// </summary>
        int LockScreenImageCount = 5;

        public override object GetData(AppTileCategory appTileCategory, Uri uri)
        {
            // Offline gives null right away, so callers fall back to saved or default images.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                return null;
            }
            string locationId = SharedUtils.ExtractLocationId(uri);
            string tileId = SharedUtils.ExtractTileId(uri);
            // locationId matters only for secondary tiles; Home uses the cached primary response.
            TileHttpResponse tileResponse = WeatherTileDataManager.GetLiveTileResponse(appTileCategory, locationId);
            if (tileResponse != null)
            {
                // Null when the body is empty or not valid tile XML.
                WeatherAppTileData tileData = TileDataHelper.GetTileData(tileResponse.Content);
                return tileData;
            }
            return null;
        }

        /// <summary>
        /// Changes tileData in place; an object that is not WeatherAppTileData is ignored.
        /// </summary>
        public override void GetImageData(AppTileType tileType, object tileData)
        {
            string imageUrl;
            WeatherAppTileData weatherTileData = tileData as WeatherAppTileData;
            if (weatherTileData == null)
            {
                return;
            }
            switch (tileType)
            {
                // FlipLarge takes the large URL and FlipMedium the medium one, which the helper
                // fills from image ids 2 and 3.
                case AppTileType.FlipLarge:
                    imageUrl = weatherTileData.ImageUrlLarge;
                    break;

                case AppTileType.FlipMedium:
                    imageUrl = weatherTileData.ImageUrlMedium;
                    break;

                case AppTileType.FlipSmall:
                    imageUrl = weatherTileData.ImageUrlSmall;
                    break;

                case AppTileType.LOCKSCREEN:
                    imageUrl = weatherTileData.ImageUrlLock;
                    break;

                default:
                    imageUrl = string.Empty;
                    break;
            }
            // An empty URL leaves ImageBytes as it was, possibly holding bytes loaded earlier for
            // another tile type.
            if (!string.IsNullOrEmpty(imageUrl))
            {
                var request = TileHTTPHelper.GetAsync(imageUrl);
                // The bytes are read before the status check and replaced with null when the
                // request failed.
                var bytes = TileHTTPHelper.GetContentAsByteAsync(request.Result);
                //If the request is successful, update the tileData
                if (request.Result.IsSuccessStatusCode)
                {
                    weatherTileData.ImageBytes = bytes;
                }
                else
                {
                    weatherTileData.ImageBytes = null;
                }
            }
        }

        /// <summary>
        /// Takes the character just before the four-character extension as the last index and
        /// returns the next one modulo 5. "LockScreen3.jpg" gives "LockScreen4", "LockScreen4.jpg"
        /// wraps to "LockScreen0", and a non-digit counts as 0, giving "LockScreen1". Null or names
        /// of five characters or fewer start at "LockScreen0".
        /// </summary>
        public override string GetLockscreenFileName(string lastname)
        {
            string nextName;
            if (!string.IsNullOrEmpty(lastname) && lastname.Length > 5)
            {
                string lastCh = lastname.Substring(lastname.Length - 5, 1);
                int lastindex;
                int result;
                Int32.TryParse(lastCh, out result);
                lastindex = (result + 1) % LockScreenImageCount;
                nextName = lastindex.ToString();
            }
            else
            {
                nextName = "0";
            }
            return AppTileCategory.LockScreen.ToString() + nextName;
        }
    }
}
