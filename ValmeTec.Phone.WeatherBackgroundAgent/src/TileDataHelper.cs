/*
 * Turns the tile service's XML body into a WeatherAppTileData. It deserializes into the tile
 * classes, copies the current conditions, and formats today's high and low when present. It then
 * sorts the image URLs by id and parses the alert count; empty or unparseable input gives null.
 */
using ValmeTec.Phone.WeatherSharedServices;
using BackgroundServices.Utils;
using System;

namespace ValmeTec.Phone.WeatherBackgroundAgent
{
    internal class TileDataHelper
    {
        public static WeatherAppTileData GetTileData(string tileXML)
        {
            XMLDeserializer<tile> deserializer = new XMLDeserializer<tile>();

            if (string.IsNullOrEmpty(tileXML))
            {
                return null;
            }

            tile tile;

            try
            {
                tile = deserializer.Deserialize(tileXML);
            }
            catch (Exception)
            {
                return null;
            }

            var tileWeatherData = new WeatherAppTileData();

            // cc with its loc, cap and temp children, plus unit, img and ac, must be present,
            // since these reads sit outside the try.
            tileWeatherData.LocationName = tile.cc.loc.Value;
            tileWeatherData.WeatherCondition = tile.cc.cap.Value;
            tileWeatherData.Temperature = tile.cc.temp.Value;
            // A unit of "f" becomes "°F".
            tileWeatherData.Unit = string.Format("°{0}", tile.unit.Value.ToUpper());

            // Only the first forecast entry counts, and both hi and lo must be non-empty; "72"
            // becomes "72°".
            if (tile.fc != null && tile.fc.Length > 0 && !string.IsNullOrEmpty(tile.fc[0].hi.Value) && !string.IsNullOrEmpty(tile.fc[0].lo.Value))
            {
                tileWeatherData.isHiLoAvailable = true;
                tileWeatherData.TodayHi = string.Format("{0}°", tile.fc[0].hi.Value);
                tileWeatherData.TodayLo = string.Format("{0}°", tile.fc[0].lo.Value);
            }
            else
            {
                tileWeatherData.isHiLoAvailable = false;
            }

            foreach (var image in tile.img)
            {
                // Id 1 fills the small URL, 2 the large, 3 the medium and 4 the lock screen. Other
                // ids are ignored, and a repeated id keeps its last URL.
                switch (image.id)
                {
                    case 1: //Small background image
                        tileWeatherData.ImageUrlSmall = image.url;
                        break;

                    case 2: // Medium background image
                        tileWeatherData.ImageUrlLarge = image.url;
                        break;

                    case 3: // Wide background image
                        tileWeatherData.ImageUrlMedium = image.url;
                        break;

                    case 4:
                        //is the Lock Screen Image.
                        tileWeatherData.ImageUrlLock = image.url;
                        break;

                    default:
                        break;
                }
            }

            // A non-numeric value leaves alertCount at 0, since TryParse writes 0 on failure.
            int.TryParse(tile.ac.Value, out tileWeatherData.alertCount);

            return tileWeatherData;
        }
    }
}
