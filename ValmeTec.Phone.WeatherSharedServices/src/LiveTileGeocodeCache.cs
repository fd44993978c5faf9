/*
 * Keeps the locations used by live tiles in one dictionary, stored in WeatherConfigurationCache
 * under LiveTileGeocodeCacheKey, with the home location held in the same dictionary under a fixed
 * key. The current location is kept apart in IsolatedStorageSettings. The dictionary methods read
 * the dictionary, change it and hand it back with Set, while Save calls SaveConfig on the same
 * cache. Current-location access goes through a named mutex and turns any storage exception into a
 * null result or a dropped change.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Threading;
using ValmeTec.Phone.WeatherSharedServices;

namespace ValmeTec.Phone.WeatherSharedServices
{
    public class LiveTileGeocodeCache
    {
        /// <summary>
        /// Named mutex: every process that opens the name CurrentLocationMutex waits on the same
        /// lock, so the current-location get and set don't interleave across processes.
        /// </summary>
        private static Mutex currentLocationMutex = new Mutex(false, "CurrentLocationMutex");
        private static string CurrentLocationKey = "CurrentLocation";
        private static readonly string HomeLocationKey = "HomeLocation";

        public static string LiveTileGeocodeCacheKey
        {
            get { return "LiveTileGeocodeCache"; }
        }

        public static void Save()
        {
            WeatherConfigurationCache.Instance.SaveConfig();
        }

        // beware that, dictionary is not thread safe, beware of your action here.
        public static void AddToLiveTileGeocodeCache(GeocodeLocation loc, string key = null)
        {
            Dictionary<string, GeocodeLocation> dict = null;
            if (loc != null)
            {
                if (WeatherConfigurationCache.Instance.Contains(LiveTileGeocodeCacheKey))
                {
                    dict = WeatherConfigurationCache.Instance.Get<Dictionary<string, GeocodeLocation>>(LiveTileGeocodeCacheKey);
                }
                else
                {
                    dict = new Dictionary<string, GeocodeLocation>();
                }
                // Without an explicit key the entry is stored under the location's Id; an existing
                // entry with the same key is replaced, not duplicated, and a null location is
                // ignored.
                key = key ?? loc.Id;
                dict[key] = loc;
                WeatherConfigurationCache.Instance.Set(LiveTileGeocodeCacheKey, dict);
            }
        }

        // beware that, dictionary is not thread safe, beware of your action here.
        public static void RemoveFromLiveTileGeocodeCache(string locationId)
        {
            Dictionary<string, GeocodeLocation> dict = null;
            if (locationId != null && WeatherConfigurationCache.Instance.Contains(LiveTileGeocodeCacheKey))
            {
                dict = WeatherConfigurationCache.Instance.Get<Dictionary<string, GeocodeLocation>>(LiveTileGeocodeCacheKey);
                // Removing an id that is not present leaves the stored dictionary alone and skips
                // the Set call.
                if (dict.ContainsKey(locationId))
                {
                    dict.Remove(locationId);
                    WeatherConfigurationCache.Instance.Set(LiveTileGeocodeCacheKey, dict);
                }
            }
        }

        public static GeocodeLocation Get(string locationId)
        {
            if (locationId != null && WeatherConfigurationCache.Instance.Contains(LiveTileGeocodeCacheKey))
            {
                var dict = WeatherConfigurationCache.Instance.Get<Dictionary<string, GeocodeLocation>>(LiveTileGeocodeCacheKey);
                if (dict.ContainsKey(locationId))
                {
                    return dict[locationId];
                }
            }
            return null;
        }

        public static List<GeocodeLocation> GetAllLocations()
        {
            var locs = new List<GeocodeLocation>();
            if (WeatherConfigurationCache.Instance.Contains(LiveTileGeocodeCacheKey))
            {
                var dict = WeatherConfigurationCache.Instance.Get<Dictionary<string, GeocodeLocation>>(LiveTileGeocodeCacheKey);
                if (dict != null)
                {
                    // The values include the entry stored under HomeLocationKey, so the home
                    // location appears in this list alongside the tile locations.
                    locs.AddRange(dict.Values);
                }
            }

            return locs;
        }

        public static GeocodeLocation GetCurrentLocation()
        {
            GeocodeLocation currentLocation;

            // use named mutex to make sure isolated storage and our cache are in the same value all the time.
            IsolatedStorageSettings settings = null;

            currentLocationMutex.WaitOne();
            try
            {
                settings = IsolatedStorageSettings.ApplicationSettings;
                // A missing key leaves the result null, the same as a storage failure in the catch
                // below.
                if (!settings.TryGetValue<GeocodeLocation>(CurrentLocationKey, out currentLocation))
                {
                    currentLocation = null;
                }
            }
            catch (Exception)
            {
                // we can hardly recover from this now, so just report no location
                currentLocation = null;
            }
            finally
            {
                currentLocationMutex.ReleaseMutex();
            }

            return currentLocation;
        }

        public static void SetCurrentLocation(GeocodeLocation currentLocation)
        {
            // use named mutex to make sure isolated storage and our cache are in the same value all the time.
            IsolatedStorageSettings settings = null;

            currentLocationMutex.WaitOne();
            try
            {
                settings = IsolatedStorageSettings.ApplicationSettings;
                if (settings.Contains(CurrentLocationKey))
                {
                    // The indexer returns object, so != compares references and
                    // GeocodeLocation.Equals is not used; an equal but distinct instance is still
                    // assigned, and Save runs on every call either way.
                    if (settings[CurrentLocationKey] != currentLocation)
                    {
                        settings[CurrentLocationKey] = currentLocation;
                    }
                }
                else
                {
                    settings.Add(CurrentLocationKey, currentLocation);
                }

                settings.Save();
            }
            catch (Exception)
            {
                // we can hardly recover from this now, so the change is dropped
            }
            finally
            {
                currentLocationMutex.ReleaseMutex();
            }
        }

        public static GeocodeLocation GetHomeLocation()
        {
            // Looked up in the live-tile dictionary by HomeLocationKey, so this stays null until
            // SetHomeLocation has stored a location.
            return LiveTileGeocodeCache.Get(HomeLocationKey);
        }

        public static void SetHomeLocation(GeocodeLocation loc)
        {
            if (loc != null)
            {
                // A null location is ignored, so the previous home location stays in place.
                LiveTileGeocodeCache.AddToLiveTileGeocodeCache(loc, HomeLocationKey);
            }
        }
    }
}
