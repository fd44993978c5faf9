/*
 * Fetches raw tile XML from the weather tile service. For the main tile with tracking on, the
 * device position is checked against a cached location and reverse geocoded when far away;
 * otherwise the saved home location is used. That response is kept in a static field, so the lock
 * screen and later calls reuse it until it is cleared. Secondary tiles fetch afresh by location
 * id. Network calls block on their tasks, and failures end in null rather than an exception.
 */
using System;
using BackgroundServices.Utils;
using System.IO;
using System.Threading.Tasks;
using System.Device.Location;
using System.Net.Http;
using System.Linq;
using System.Globalization;
using System.Runtime.Serialization.Json;
using ValmeTec.Phone.WeatherSharedServices;
using ValmeTec.Phone.WeatherSharedServices.Models.VE;

namespace ValmeTec.Phone.WeatherBackgroundAgent
{
    /// <summary>
    /// Body and time to live of one tile service response.
    /// </summary>
    public class TileHttpResponse
    {
        public string Content { get; set; }
        public TimeSpan? TTL { get; set; }
    }
    public class WeatherTileDataManager
    {
        /// <summary>
        /// Shared by GetPrimaryTileResponse and GetLockScreenResponse; null means the next call
        /// fetches again.
        /// </summary>
        static TileHttpResponse primaryTileResponse;

        /// <summary>
        /// Returns the cached response if there is one; otherwise it picks a location and fetches.
        /// It gives null when tile permission is off or any step throws.
        /// </summary>
        public static TileHttpResponse GetPrimaryTileResponse()
        {
            if (primaryTileResponse == null)
            {
                try
                {

                    bool locationPermission = WeatherConfigurationCache.Instance.Get<bool>("LocationServicePermission");
                    bool isLocationTracking = WeatherConfigurationCache.Instance.Get<bool>("LocationTracking");
                    bool isAllow = WeatherConfigurationCache.Instance.Get<bool>("TileServicePermission");
                    GeocodeLocation homeLocation = LiveTileGeocodeCache.GetHomeLocation();

                    if (isAllow)
                    {
                        if (locationPermission && isLocationTracking)
                        {
                            // Null when location access is denied or no fix arrives within 15
                            // seconds.
                            GeoCoordinate currentGeocoordinate = GetCurrentGeocoordinate();
                            GeocodeLocation cachedLocation = LiveTileGeocodeCache.GetCurrentLocation();
                            if (currentGeocoordinate != null)
                            {
                                // GetDistanceTo measures meters, so the threshold setting is in
                                // meters. With 1000 and a distance of 400, the cached location is
                                // reused without geocoding.
                                if (cachedLocation != null)
                                {
                                    //we'll get the tile from the cached location
                                    double distance = currentGeocoordinate.GetDistanceTo(new GeoCoordinate(cachedLocation.Latitude, cachedLocation.Longitude));
                                    // If the current location is near to cached location, we can fetch its tile response
                                    if (distance < WeatherConfigurationCache.Instance.Get<int>("GeolocatorPositionAccuracyThreshold"))
                                    {
                                        primaryTileResponse = fetchTileHttpResponse(cachedLocation);
                                        return primaryTileResponse;
                                    }
                                }
                                // if we are here, either there is no cached location or the current geocoordinate and cached region location are far apart
                                GeocodeLocation currentGeocodeLocation = GetCurrentLocation(currentGeocoordinate).Result;

                                // Blocks on the reverse geocode task; null when it failed or found
                                // nothing.
                                if (currentGeocodeLocation != null)
                                {

                                    primaryTileResponse = fetchTileHttpResponse(currentGeocodeLocation);

                                    // The new location is cached only when its fetch succeeded, so
                                    // a failed fetch keeps the old cached location.
                                    if (primaryTileResponse != null)
                                    {
                                        // cache the current location and get its tile response
                                        LiveTileGeocodeCache.SetCurrentLocation(currentGeocodeLocation);
                                        return primaryTileResponse;
                                    }
                                }
                            }
                            // Reached with no fix, no geocode result or a failed fetch; falls back
                            // to the last cached location, else home.
                            primaryTileResponse = fetchTileHttpResponse(cachedLocation != null ? cachedLocation : homeLocation);
                            return primaryTileResponse;
                        }
                        else
                        {
                            // With location permission or tracking off, the saved home location is
                            // used.
                            primaryTileResponse = fetchTileHttpResponse(homeLocation);
                            return primaryTileResponse;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return primaryTileResponse;
        }

        /// <summary>
        /// Not cached: each call looks up the location saved under locationId and fetches anew. A
        /// null id, denied permission or an exception gives null.
        /// </summary>
        public static TileHttpResponse GetSecondaryTileResponse(string locationId)
        {
            TileHttpResponse secondaryTileResponse = null;
            try
            {
                if (locationId != null)
                {
                    bool isAllow = WeatherConfigurationCache.Instance.Get<bool>("TileServicePermission");
                    if (isAllow)
                    {
                        GeocodeLocation geocodeLocation = LiveTileGeocodeCache.Get(locationId);
                        secondaryTileResponse = fetchTileHttpResponse(geocodeLocation);
                        return secondaryTileResponse;
                    }
                }
            }
            catch (Exception)
            {
            }
            return secondaryTileResponse;
        }

        /// <summary>
        /// Home maps to the cached primary response and Secondary to a fresh fetch by locationId;
        /// any other category gives null.
        /// </summary>
        public static TileHttpResponse GetLiveTileResponse(AppTileCategory tileCategory, string locationId = null)
        {
            if (AppTileCategory.Home == tileCategory)
            {
                return GetPrimaryTileResponse();
            }
            else if (AppTileCategory.Secondary == tileCategory)
            {
                return GetSecondaryTileResponse(locationId);
            }

            return null;
        }

        /// <summary>
        /// Shares the main tile's cached response, so refreshing tiles and then the lock screen in
        /// one run needs one request.
        /// </summary>
        public static TileHttpResponse GetLockScreenResponse()
        {
            return GetPrimaryTileResponse();
        }

        /// <summary>
        /// Gives null for a null location, a non-success status or a blank body; .Result blocks
        /// until the request completes.
        /// </summary>
        private static TileHttpResponse fetchTileHttpResponse(GeocodeLocation location)
        {
            TileHttpResponse tileResponse = null;
            if (location != null)
            {
                string address = GetLiveTileUrl(location);
                var RequestTask = TileHTTPHelper.GetAsync(address);
                var httpResponse = RequestTask.Result;
                if (httpResponse.IsSuccessStatusCode)
                {
                    var result = TileHTTPHelper.GetContentAsStringAsync(httpResponse);
                    if (!string.IsNullOrWhiteSpace(result))
                    {
                        tileResponse = new TileHttpResponse();
                        tileResponse.Content = TileHTTPHelper.GetContentAsStringAsync(httpResponse);
                        tileResponse.TTL = TileHTTPHelper.GetTTL(httpResponse);
                    }
                }
            }
            return tileResponse;
        }

        /// <summary>
        /// Reverse geocodes a coordinate through the configured URL and returns the first location
        /// parsed from the JSON reply. Any exception or an empty list gives null.
        /// </summary>
        private async static Task<GeocodeLocation> GetCurrentLocation(GeoCoordinate currentGeocoordinate)
        {
            try
            {
                // Perform Reverse Geocoding to find the name of the current location

                string reverseGeocodeUrl = GetReverseGeocodeUrl(currentGeocoordinate);
                var reverseGeocodeHttpResponse = await TileHTTPHelper.GetAsync(reverseGeocodeUrl);
                var result = TileHTTPHelper.GetContentAsStringAsync(reverseGeocodeHttpResponse);
                // Parse the JSON content and extract the GeocodeLocation
                Stream geocodeJsonStream = await reverseGeocodeHttpResponse.Content.ReadAsStreamAsync();
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(Response));
                Response geocodeResponse = serializer.ReadObject(geocodeJsonStream) as Response;
                var geocodeLocations = SharedUtils.GetLocationFromVEResponse(geocodeResponse);
                return geocodeLocations.FirstOrDefault();
            }
            catch (Exception) { }
            return null;
        }
        /// <summary>
        /// Reads the watcher's last position and starts the watcher, for up to 15 seconds and
        /// without a permission prompt, only when that position is missing or unknown. Denied
        /// access or a still unknown position gives null.
        /// </summary>
        private static GeoCoordinate GetCurrentGeocoordinate()
        {
            GeoCoordinate currentGeocoordinate = null;
            using (GeoCoordinateWatcher watcher = new GeoCoordinateWatcher())
            {
                if (watcher.Permission != GeoPositionPermission.Denied)
                {
                    GeoPosition<GeoCoordinate> currentPosition = watcher.Position;
                    if (currentPosition == null || currentPosition.Location == null || currentPosition.Location.IsUnknown)
                    {
                        if (watcher.TryStart(true, TimeSpan.FromSeconds(15)))
                        {
                            currentPosition = watcher.Position;
                        }
                        watcher.Stop();
                    }
                    if (!currentPosition.Location.IsUnknown)
                    {
                        currentGeocoordinate = currentPosition.Location;
                    }
                }
            }
            return currentGeocoordinate;
        }

        /// <summary>
        /// Fills the configured template. Coordinates use invariant culture, so 47.6 and -122.3
        /// give "47.6,-122.3" even where the decimal separator is a comma.
        /// </summary>
        private static string GetReverseGeocodeUrl(GeoCoordinate geoCoordinate)
        {

            string reverseGeocodeUrl = WeatherConfigurationCache.Instance.Get<string>("ServerUriForReverseGeocoding");
            reverseGeocodeUrl = reverseGeocodeUrl
                .Replace("{point}", string.Format(CultureInfo.InvariantCulture, "{0},{1}", geoCoordinate.Latitude, geoCoordinate.Longitude))
                .Replace("{bingMapsKey}", WeatherConfigurationCache.Instance.Get<string>("BingMapsKey"))
                .Replace("{culture}", WeatherConfigurationCache.Instance.Get<string>("Language"))
                .Replace("{homeRegion}", WeatherConfigurationCache.Instance.Get<string>("Region"));

            return reverseGeocodeUrl;
        }

        private static string GetLiveTileUrl(GeocodeLocation location)
        {
            string CN = "CN";
            string liveTileUrl = string.Empty;
            // Region "CN" in any case, together with a location passing IsTianQiSupportedLocation,
            // selects the ServerUriForTianQiLiveTile template with host, city and coordinates
            // only. Otherwise ServerUriForLiveTile also takes unit, language, market, region and
            // app id.
            if (CN.Equals(WeatherConfigurationCache.Instance.Get<string>("Region"), StringComparison.OrdinalIgnoreCase) && location.IsTianQiSupportedLocation())
            {
                // City names are escaped, so "New York" becomes "New%20York".
                liveTileUrl = WeatherConfigurationCache.Instance.Get<string>("ServerUriForTianQiLiveTile")
                                .Replace("{middletierhosttile}", WeatherConfigurationCache.Instance.Get<string>("MiddleTierHostTile"))
                                .Replace("{city}", Uri.EscapeDataString(location.Name))
                                .Replace("{latitude}", location.Latitude.ToString(CultureInfo.InvariantCulture))
                                .Replace("{longitude}", location.Longitude.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                liveTileUrl = WeatherConfigurationCache.Instance.Get<string>("ServerUriForLiveTile")
                                .Replace("{middletierhosttile}", WeatherConfigurationCache.Instance.Get<string>("MiddleTierHostTile"))
                                .Replace("{city}", Uri.EscapeDataString(location.Name))
                                .Replace("{latitude}", location.Latitude.ToString(CultureInfo.InvariantCulture))
                                .Replace("{longitude}", location.Longitude.ToString(CultureInfo.InvariantCulture))
                                .Replace("{unit}", WeatherConfigurationCache.Instance.Get<string>("DisplayUnit"))
                                .Replace("{lang}", WeatherConfigurationCache.Instance.Get<string>("Language"))
                                .Replace("{mkt}", WeatherConfigurationCache.Instance.Get<string>("AppServerMarket"))
                                .Replace("{region}", WeatherConfigurationCache.Instance.Get<string>("AppServerRegion"))
                                .Replace("{appid}", WeatherConfigurationCache.Instance.Get<string>("AppID"));
            }
            return liveTileUrl;
        }

        //Clear the aggregated cache
        public static void ClearPrimaryTileResponseCache()
        {
            // Forces the next main tile or lock screen request to fetch again.
            primaryTileResponse = null;
        }
    }
}
