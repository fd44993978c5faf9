using System;

namespace ValmeTec.Phone.WeatherSharedServices
{
    /// <summary>
    /// Provides the geographic and political coordinates of a geocoded location.
    /// </summary>
    /// <remarks>
    /// The default value can be useful when you design a binding object, for example, when you have a control that needs to be bound
    /// to an object during design time. You can create a default value for use at design time by instantiating an instance of
    /// the GeocodeLocationAddress object and assigning it to a variable.
    /// </remarks>
    public struct GeocodeLocationAddress
    {
        /// <summary>
        /// Gets or sets the address name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets an address subdivision (locality; for example, the city of Redmond, WA, USA) within the address.
        /// </summary>
        public string City { get; set; }
        /// <summary>
        /// Gets or sets a more specific city area, such as the neighborhood.
        /// </summary>
        public string District { get; set; }
        /// <summary>
        /// Gets or sets an address subdivision (the state of Washington in Redmond, WA, USA) within the address.
        /// </summary>
        public string State { get; set; }
        /// <summary>
        /// Gets or sets an address subdivision (country or region; for example, Japan or the United States) within the address.
        /// </summary>
        public string Country { get; set; }
        /// <summary>
        /// Gets or sets the post code support.
        /// </summary>
        public string ZipCode { set; get; }

        /// <summary>
        /// Gets or sets the code of the country/region as defined by ISO 3166.
        /// This is based on the selected Culture or the specific Culture of the query.
        /// </summary>
        public string IsoCode { get; set; }

        /// <summary>
        /// Any non-address argument returns false, including null. A boxed GeocodeLocationAddress
        /// passes the check.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is GeocodeLocationAddress))
            { return false; }
                   
            // The cast makes this call the typed overload below. Without the cast, this method
            // would call itself forever.
            return Equals((GeocodeLocationAddress)obj);
        }

        /// <summary>
        /// Two addresses are equal only when all seven fields match. The comparison is
        /// case-sensitive and depends on the culture current when it is called. Two null fields
        /// count as equal, but null and an empty string do not.
        /// </summary>
        public bool Equals(GeocodeLocationAddress obj)
        {
             
         if( !string.Equals(this.Name, obj.Name, StringComparison.CurrentCulture)) 
            { return false;}

         if (!string.Equals(this.City, obj.City, StringComparison.CurrentCulture))
         { return false; }

         if (!string.Equals(this.District, obj.District, StringComparison.CurrentCulture))
         { return false; }
         
         if (!string.Equals(this.State, obj.State, StringComparison.CurrentCulture))
         { return false; }

         if (!string.Equals(this.Country, obj.Country, StringComparison.CurrentCulture))
         { return false; }

         if (!string.Equals(this.ZipCode, obj.ZipCode, StringComparison.CurrentCulture))
         { return false; }

         if (!string.Equals(this.IsoCode, obj.IsoCode, StringComparison.CurrentCulture))
         { return false; }

         return true;
        }

        /// <summary>
        /// Both operators use the field-by-field Equals. As a struct, neither operand can be null.
        /// </summary>
        public static bool operator ==(GeocodeLocationAddress obj1, GeocodeLocationAddress obj2)
        {
            return obj1.Equals(obj2);
        }

        public static bool operator !=(GeocodeLocationAddress obj1, GeocodeLocationAddress obj2)
        {
            return !obj1.Equals(obj2);
        }

    }
}
