using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using ValmeTec.Phone.WeatherSharedServices.Models.VE;
using System.Globalization;
using ValmeTec.Phone.WeatherSharedServices;

namespace ValmeTec.Phone.WeatherSharedServices
{
    /// <summary>
    /// The data represents the location object in caches
    /// </summary>
    [DataContract]
    public class GeocodeLocation : IEquatable<GeocodeLocation>
    {
        #region Public Properties

        /// <summary>
        /// Identifier for the location
        /// </summary>
        [DataMember]
        public string Id
        {
            get { return this.id; }
            set { this.id = value; }
        }
        private string id;

        /// <summary>
        /// Name of the location
        /// </summary>
        [DataMember]
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
        private string name;

        /// <summary>
        /// Country or region part of the location
        /// </summary>
        [DataMember]
        public string Country
        {
            get { return this.country; }
            set { this.country = value; }
        }
        private string country;

        /// <summary>
        /// ISO country / region code of the location
        /// </summary>
        [DataMember]
        public string IsoCode
        {
            get { return this.isoCode; }
            set { this.isoCode = value; }
        }
        private string isoCode;

        /// <summary>
        /// Latitudinal part of the location
        /// </summary>
        [DataMember]
        public double Latitude
        {
            get { return this.latitude; }
            set { this.latitude = value; }
        }
        private double latitude;

        /// <summary>
        /// Longitudinal part of the location
        /// </summary>
        [DataMember]
        public double Longitude
        {
            get { return this.longitude; }
            set { this.longitude = value; }
        }
        private double longitude;

        /// <summary>
        /// Type of the location, such as city, ski site and beach
        /// </summary>
        [DataMember]
        public LocationEntityType LocationType { get; set; }

        /// <summary>
        /// Subsidiary part of the given location, such as district, city and state
        /// </summary>
        [DataMember]
        public string District
        {
            get { return this.district; }
            // Null is stored as empty so the display-name checks can test State without a null
            // guard. City, State and ZipCode behave the same way, but Name, Country and IsoCode
            // keep null.
            set { this.district = value ?? ""; }
        }
        private string district;

        /// <summary>
        /// City part of the given location
        /// </summary>
        [DataMember]
        public string City
        {
            get { return this.city; }
            set { this.city = value ?? ""; }
        }
        private string city;

        /// <summary>
        /// State part of the given location
        /// </summary>
        [DataMember]
        public string State
        {
            get { return this.state; }
            set { this.state = value ?? ""; }
        }
        private string state;

        /// <summary>
        /// Zip code of the given location
        /// </summary>
        [DataMember]
        public string ZipCode
        {
            get { return this.zipcode; }
            set { this.zipcode = value ?? ""; }
        }
        private string zipcode;

        /// <summary>
        /// The name of the location (and if appropriate State and Country).
        /// </summary>
        public string FullName
        {
            get
            {
                // Null parts still keep their separator, e.g. Name "Seattle", State "", Country
                // "United States" gives "Seattle, , United States". This is the same text the
                // constructor uses as the default Id.
                return string.Join(", ", new string[] { this.Name, this.State, this.Country });
            }
        }

        #endregion Public Properties

        #region Constructors and Destructors

        /// <summary>
        /// The constructor for the Location class.
        /// </summary>
        /// <param name="Address">The address information of the location</param>
        /// <param name="Latitude">The latitude of the location</param>
        /// <param name="Longitude">The longitude of the location</param>
        /// <param name="LocationType">The location entity type</param>
        /// <param name="Id">The id which uniquely identify the location</param>
        public GeocodeLocation(GeocodeLocationAddress Address, double Latitude, double Longitude, LocationEntityType LocationType = LocationEntityType.City, string Id = null)
        {
            // Address must not be null. Every part is copied before the Id is built, because the
            // default Id reads Name, State and Country after State has been turned from null into
            // empty.
            this.Latitude = Latitude;
            this.Longitude = Longitude;
            this.LocationType = LocationType;
            this.Name = Address.Name;
            this.Country = Address.Country;
            this.IsoCode = Address.IsoCode;
            this.City = Address.City;
            this.State = Address.State;
            this.District = Address.District;
            this.ZipCode = Address.ZipCode;

            // The default Id is only name, state and country. Two places that share all three get
            // the same Id, so they compare equal and take one slot in the Id-keyed tile cache.
            if (string.IsNullOrEmpty(Id))
            {
                this.Id = string.Join(", ", new string[] { this.Name, this.State, this.Country });
            }
            else
            {
                this.Id = Id;
            }
        }

        #endregion Constructors and Destructors

        #region Public Methods

        /// <summary>
        /// Determines if the location is supported by Tianqi
        /// </summary>
        /// <returns>A boolean value indicating if it is supported or not</returns>
        public bool IsTianQiSupportedLocation()
        {
            // List of countries/regions that Tianqi can support
            string[] TianQicountries = {
                                           "CN", "MO", "HK", "TW"
                                       };

            // Array.IndexOf matches ordinally and is case-sensitive, so "cn" or a null IsoCode
            // gives false.
            return Array.IndexOf(TianQicountries, this.IsoCode) != -1;
        }

        /// <summary>
        /// Determines if the location is supported by Alerts
        /// </summary>
        /// <returns>A boolean value indicating if it is supported or not</returns>
        public bool IsAlertsSupportedLocation()
        {
            // List of countries/regions that Alerts can support
            string[] AlertsCountries = {
                                          "US", "AS", "GU", "MP", "PR", "VI", "UM"
                                      };

            // Same case-sensitive match as the Tianqi list, so lowercase codes are not found.
            return Array.IndexOf(AlertsCountries, this.IsoCode) != -1;
        }

        /// <summary>
        /// Determines if the location is in the current market
        /// </summary>
        /// <returns>A boolean value indicating if it is or not</returns>
        public bool IsCurrentMarketLocation()
        {
            // The market is read from configuration on every call, so a region change takes effect
            // without rebuilding the location.
            string currentMarket = WeatherConfigurationCache.Instance.Get<string>("Region");

            // in case of China, we need to ensure the city can be supported by Tianqi
            if (currentMarket == "CN")
            {
                // For the "CN" market, HK, MO and TW locations also count as current-market, so
                // their country is hidden as well.
                return this.IsTianQiSupportedLocation();
            }

            // Unlike the two list checks above, this comparison ignores case.
            return string.Equals(IsoCode, currentMarket, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Both format strings come from configuration. The short one must accept {0} and {1}, the
        /// long one {0} to {2}. BypassCountryCheck keeps the country even for current-market
        /// places. IgnoreNameFormatReversal forces name-first order whatever the setting says.
        /// </summary>
        public string GetFullDisplayName(bool BypassCountryCheck = false, bool IgnoreNameFormatReversal = false)
        {
            bool nameFormatReversed = (!IgnoreNameFormatReversal && WeatherConfigurationCache.Instance.Get<bool>("LocationNameFormatReversed"));
            string formatStringShort = WeatherConfigurationCache.Instance.Get<string>("FormatLocationNameShort");
            string formatStringLong = WeatherConfigurationCache.Instance.Get<string>("FormatLocationNameLong");

            // Workaround for Asia, where Bing returns weird state data
            if (string.IsNullOrEmpty(State) || string.Equals(State, Name, StringComparison.CurrentCultureIgnoreCase) || string.Equals(State, Country, StringComparison.CurrentCultureIgnoreCase))
            {
                if (!nameFormatReversed)
                {
                    return string.Format(CultureInfo.CurrentUICulture, formatStringShort, Name, Country);
                }
                else
                {
                    return string.Format(CultureInfo.CurrentUICulture, formatStringShort, Country, Name);
                }
            }

            // For our current market, we don't need to display the country.
            if (!BypassCountryCheck && IsCurrentMarketLocation())
            {
                if (!nameFormatReversed)
                {
                    return string.Format(CultureInfo.CurrentUICulture, formatStringShort, Name, State);
                }
                else
                {
                    return string.Format(CultureInfo.CurrentUICulture, formatStringShort, State, Name);
                }
            }

            if (!nameFormatReversed)
            {
                return string.Format(CultureInfo.CurrentUICulture, formatStringLong, Name, State, Country);
            }
            else
            {
                // Reversed order runs from broadest to narrowest: country, state, name.
                return string.Format(CultureInfo.CurrentUICulture, formatStringLong, Country, State, Name);
            }
        }

        /// <summary>
        /// This method never produces three parts. Outside the current market it drops State and
        /// shows Name with Country. It always follows the reversal setting.
        /// </summary>
        public string GetShortDisplayName()
        {
            bool nameFormatReversed = WeatherConfigurationCache.Instance.Get<bool>("LocationNameFormatReversed");
            string formatStringShort = WeatherConfigurationCache.Instance.Get<string>("FormatLocationNameShort");

            // Workaround for Asia, where Bing returns weird state data
            if (string.IsNullOrEmpty(State) || string.Equals(State, Name, StringComparison.CurrentCultureIgnoreCase) || string.Equals(State, Country, StringComparison.CurrentCultureIgnoreCase))
            {
                if (!nameFormatReversed)
                {
                    return string.Format(CultureInfo.CurrentUICulture, formatStringShort, Name, Country);
                }
                else
                {
                    return string.Format(CultureInfo.CurrentUICulture, formatStringShort, Country, Name);
                }
            }

            // For our current market, we don't need to display the country.
            if (IsCurrentMarketLocation())
            {
                if (!nameFormatReversed)
                {
                    return string.Format(CultureInfo.CurrentUICulture, formatStringShort, Name, State);
                }
                else
                {
                    return string.Format(CultureInfo.CurrentUICulture, formatStringShort, State, Name);
                }
            }

            if (!nameFormatReversed)
            {
                return string.Format(CultureInfo.CurrentUICulture, formatStringShort, Name, Country);
            }
            else
            {
                return string.Format(CultureInfo.CurrentUICulture, formatStringShort, Country, Name);
            }
        }

        /// <summary>
        /// Always returns two elements, with the name on one line and the rest on the other. There
        /// is no market check, so the country is always shown. When reversed, the name moves to the
        /// second line, e.g. ["Seattle", short format of "WA" and "United States"].
        /// </summary>
        public string[] GetTwoLineDisplayName()
        {
            bool nameFormatReversed = WeatherConfigurationCache.Instance.Get<bool>("LocationNameFormatReversed");
            string formatStringShort = WeatherConfigurationCache.Instance.Get<string>("FormatLocationNameShort");

            // Workaround for Asia, where Bing returns weird state data
            if (string.IsNullOrEmpty(State) || string.Equals(State, Name, StringComparison.CurrentCultureIgnoreCase) || string.Equals(State, Country, StringComparison.CurrentCultureIgnoreCase))
            {
                if (!nameFormatReversed)
                {
                    return new string[] { Name, Country };
                }
                else
                {
                    return new string[] { Country, Name };
                }
            }

            if (!nameFormatReversed)
            {
                return new string[] { Name, string.Format(CultureInfo.CurrentUICulture, formatStringShort, State, Country) };
            }
            else
            {
                return new string[] { string.Format(CultureInfo.CurrentUICulture, formatStringShort, Country, State), Name };
            }
        }

        #endregion Public Methods

        /// <summary>
        /// Equality looks only at Id. Coordinates, type and the other name parts are ignored.
        /// </summary>
        public bool Equals(GeocodeLocation other)
        {
            if (other == null)
                return false;

			return this.Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            var other = obj as GeocodeLocation;
            return other != null && this.Equals(other);
        }
    }
}
