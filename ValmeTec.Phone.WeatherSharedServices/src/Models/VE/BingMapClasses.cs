/*
 * Data contracts for the JSON reply of the Bing Maps REST location service. A Response holds
 * resource sets, each set holds Location results, and each Location carries its address, point,
 * bounding box and geocode points. The Name in every DataMember gives the camelCase key read from
 * the JSON, so property names can differ from those keys.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ValmeTec.Phone.WeatherSharedServices.Models.VE
{
    /// <summary>
    /// The root of the reply: its resource sets.
    /// </summary>
    [DataContract]
    public class Response
    {
        /// <summary>
        /// Null when the reply has no resourceSets key, because the deserializer leaves missing
        /// members at their defaults.
        /// </summary>
        [DataMember(Name = "resourceSets")]
        public ResourceSet[] ResourceSets { get; set; }
    }

    [DataContract]
    public class ResourceSet
    {
        [DataMember(Name = "estimatedTotal")]
        public long EstimatedTotal { get; set; }

        /// <summary>
        /// Typed as Location, so every resource in a set is read with the Location contract
        /// whatever its kind.
        /// </summary>
        [DataMember(Name = "resources")]
        public Location[] Resources { get; set; }
    }

    [DataContract]
    public class Point
    {
        /// <summary>
        /// A plain array of numbers; its length and order come from the reply, not from this class.
        /// </summary>
        [DataMember(Name = "coordinates")]
        public double[] Coordinates { get; set; }
    }

    [DataContract]
    public class BoundingBox
    {
        [DataMember(Name = "southLatitude")]
        public double SouthLatitude { get; set; }

        [DataMember(Name = "westLongitude")]
        public double WestLongitude { get; set; }

        [DataMember(Name = "northLatitude")]
        public double NorthLatitude { get; set; }

        [DataMember(Name = "eastLongitude")]
        public double EastLongitude { get; set; }
    }

    /// <summary>
    /// Extends Point, so a geocode point keeps the same coordinates key and adds how it was
    /// calculated and the usages it is meant for.
    /// </summary>
    [DataContract]
    public class GeocodePoint : Point
    {
        [DataMember(Name = "calculationMethod")]
        public string CalculationMethod { get; set; }

        [DataMember(Name = "usageTypes")]
        public string[] UsageTypes { get; set; }
    }

    /// <summary>
    /// The namespace only affects XML serialization; JSON reading matches members by their Name
    /// keys.
    /// </summary>
    [DataContract(Namespace = "http://schemas.microsoft.com/search/local/ws/rest/v1")]
    public class Location
    {
        [DataMember(Name = "boundingBox")]
        public BoundingBox BoundingBox { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "point")]
        public Point Point { get; set; }

        [DataMember(Name = "entityType")]
        public string EntityType { get; set; }

        [DataMember(Name = "address")]
        public Address Address { get; set; }

        [DataMember(Name = "confidence")]
        public string Confidence { get; set; }

        [DataMember(Name = "geocodePoints")]
        public GeocodePoint[] GeocodePoints { get; set; }

        [DataMember(Name = "matchCodes")]
        public string[] MatchCodes { get; set; }
    }

    [DataContract]
    public class Address
    {
        [DataMember(Name = "addressLine")]
        public string AddressLine { get; set; }

        [DataMember(Name = "adminDistrict")]
        public string AdminDistrict { get; set; }

        [DataMember(Name = "adminDistrict2")]
        public string AdminDistrict2 { get; set; }

        [DataMember(Name = "countryRegion")]
        public string CountryRegion { get; set; }

        [DataMember(Name = "countryRegionIso2")]
        public string CountryRegionIso2 { get; set; }

        [DataMember(Name = "formattedAddress")]
        public string FormattedAddress { get; set; }

        [DataMember(Name = "locality")]
        public string Locality { get; set; }

        [DataMember(Name = "landmark")]
        public string Landmark { get; set; }

        [DataMember(Name = "postalCode")]
        public string PostalCode { get; set; }
    }
}
