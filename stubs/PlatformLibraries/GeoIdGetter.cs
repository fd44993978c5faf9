// Stand-in for the native GeoIdGetter component, which reads the phone's home region and language:
// here they are those of the current culture.
using System.Globalization;

namespace GeoIdGetter
{
    public sealed class CGeoIdGetter
    {
        public string GetCountryRegionCode() =>
            CultureInfo.CurrentCulture.Name.Length == 0 ? null : new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName;

        public object GetLanguage() => CultureInfo.CurrentUICulture.Name;

        public bool IsValidLocaleString(string locale)
        {
            try
            {
                return CultureInfo.GetCultureInfo(locale, true).Name.Length > 0;
            }
            catch (CultureNotFoundException)
            {
                return false;
            }
        }
    }
}
