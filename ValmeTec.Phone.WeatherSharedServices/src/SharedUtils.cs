/*
 * Static helpers shared by the app and its background agent. GetLocationFromVEResponse turns a
 * geocoding response into GeocodeLocation objects, rounding coordinates to the precision in
 * WeatherConfigurationCache. The tile helpers choose a default tile image by tile type.
 * ExtractTileId and ExtractLocationId read query parameters back out of a navigation Uri.
 * GetAppTitle reads the short title from the same cache, and TryFreeMemory forces a full garbage
 * collection.
 */
using System;
using System.Collections.Generic;
using ValmeTec.Phone.WeatherSharedServices.Models.VE;

namespace ValmeTec.Phone.WeatherSharedServices
{
    public class SharedUtils
    {
        public static bool IsRunningInBackgroundAgent { get; set; }

        public static readonly Uri DefaultSmallTileImageUrl = new Uri("/Assets/Logos/Weather_FlipCycle_Small.png", UriKind.Relative);
        public static readonly Uri DefaultMediumTileImageUrl = new Uri("/Assets/Logos/Weather_FlipCycle_Medium.png", UriKind.Relative);
        public static readonly Uri DefaultLargeTileImageUrl = new Uri("/Assets/Logos/Weather_FlipCycle_Large.png", UriKind.Relative);

        /// <summary>
        /// Walks every resource of every resource set and keeps only complete city entries. The
        /// result is empty, not null, when nothing qualifies. The foreach casts each resource to
        /// Location, so a resource of another type throws InvalidCastException.
        /// </summary>
        public static List<GeocodeLocation> GetLocationFromVEResponse(Response responseVE)
        {
            List<GeocodeLocation> locations = new List<GeocodeLocation>();

            foreach (ResourceSet rset in responseVE.ResourceSets)
            {
                foreach (Location l in rset.Resources)
                {
                    // An entry is kept only if it has exactly two coordinates (latitude first,
                    // then longitude) and a locality, country name and two-letter country code;
                    // state, district and postal code may be missing.
                    if(l. 
                        Address != null && 
                        l.Point != null && 
                        l.Point.Coordinates != null &&
                        l.Point.Coordinates.Length == 2 &&
                        l.Address.Locality != null &&
                        l.Address.CountryRegion != null &&
                        l.Address.CountryRegionIso2 != null )
                    {
                        // Get reads the dictionary directly, so a missing LatLongDecimalPlaces key
                        // throws. With 2 places, 47.60621 becomes 47.61.
                        var lat = Math.Round(l.Point.Coordinates[0], WeatherConfigurationCache.Instance.Get<int>("LatLongDecimalPlaces"));
                        var lon = Math.Round(l.Point.Coordinates[1], WeatherConfigurationCache.Instance.Get<int>("LatLongDecimalPlaces"));
                        string name = l.Address.Locality;
                        string state = l.Address.AdminDistrict ?? "";
                        string district= l.Address.AdminDistrict2 ?? "";
                        string country = l.Address.CountryRegion;
                        // Empty parts are kept, so a locality with no state gives "Lyon, ,
                        // France".
                        string query = string.Join(", ", new string[] { l.Address.Locality, state, country });
                        LocationEntityType type = LocationEntityType.City;
                        string zipCode = l.Address.PostalCode ?? "";
                        string isoCode = l.Address.CountryRegionIso2 ?? "";


                        GeocodeLocation loc = null;
                        // An ArgumentException from the GeocodeLocation constructor drops only
                        // this entry, and the loop goes on with the next resource.
                        try
                        {
                            loc = new GeocodeLocation(
                               new GeocodeLocationAddress()
                               {
                                 Name = name,
                                 State = state,
                                 District = district,
                                 Country = country,
                                 IsoCode = isoCode,
                                 ZipCode = zipCode
                               },
                                lat,
                                lon,
                                type,
                                query);
                             locations.Add(loc);
                        }
                        catch(ArgumentException ai)
                        {
                            //To avoid scenario where we dont have enough address to crete the object; like a location with a city name and no state.
                        }

                       
                    }
                }
            }
      
            return locations;
        }

        /// <summary>
        /// Small and SmallBack map to the small image and Medium and MediumBack to the medium one;
        /// any other tile type falls through to the large image.
        /// </summary>
        public static Uri GetDefaultTileImageUri(AppTileType tileType)
        {
            if (tileType == AppTileType.FlipSmall || tileType == AppTileType.FlipSmallBack)
            {
                return DefaultSmallTileImageUrl;
            }
            else if (tileType == AppTileType.FlipMedium || tileType == AppTileType.FlipMediumBack)
            {
                return DefaultMediumTileImageUrl;
            }

            return DefaultLargeTileImageUrl;
        }
        
        public static string ExtractTileId(Uri navigationUri)
        {
            return ExtractIdByType(navigationUri, "tileId");
        }

        public static string ExtractLocationId(Uri navigationUri)
        {
            // Percent-escapes are undone only after lookup, so "locationId=New%20York" yields "New
            // York".
            string locationId = ExtractIdByType(navigationUri, "locationId");
            if (!string.IsNullOrEmpty(locationId))
            {
                locationId = Uri.UnescapeDataString(locationId);
            }
            return locationId;
        }

        /// <summary>
        /// Takes the text after the first '?', splits it on '&amp;', then on '=', and returns the
        /// value of the first parameter whose name matches exactly and case-sensitively. For
        /// "/MainPage.xaml?tileId=7&amp;locationId=a" and "tileId" it returns "7".
        /// </summary>
        public static string ExtractIdByType(Uri navigationUri, string id)
        {   
            string uri = navigationUri.ToString();
	        // A Uri with no query and a query without the requested name both give an empty
	        // string, so callers can't tell the two cases apart.
	        if (!uri.Contains("?")) return string.Empty;
	        string param = uri.Split(new char[] { '?' })[ 1];
            string[] parameters = param.Split(new char[] { '&' });
	
	        foreach(string parameter in parameters)
	        {
                string[] tmp = parameter.Split(new char[]{ '='});
		        if (tmp[0].Equals(id))
                {
			        return tmp[ 1];
                }
	        }
            return string.Empty;
        }

        public static string GetAppTitle()
        {
            string title;
            // TryGet also returns false when the stored value isn't a string, so in that case the
            // title falls back to "Weather" as well.
            if(!WeatherConfigurationCache.Instance.TryGet("ApplicationShortTitle", out title))
            {
                return "Weather";
            }
            return title;
        }

        public static void TryFreeMemory()
        {
            GC.Collect();
            // Waiting for finalizers and then collecting again also reclaims objects that were
            // released only when their finalizers ran in the first pass.
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
    }
}
