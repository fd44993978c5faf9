/*
 * Reads the home region and current language from one shared static getter and reduces region and
 * language strings to short codes. HomeGeographicRegion keeps the last two characters upper-cased
 * and falls back to "US" when the getter returns null. Languages refills a single shared static
 * list on each read. Language maps two Chinese tags to script tags and otherwise cuts at the last
 * dash, while GeographicRegion keeps the last two characters of its string.
 */
using System;
using System.Collections.Generic;

namespace Platform.Globalization
{
    /// <summary>
    /// Represents region
    /// </summary>
    public static class GlobalizationPreferences
    {
        private static GeoIdGetter.CGeoIdGetter getter = new GeoIdGetter.CGeoIdGetter();
        private static List<string> languages = new List<string>();
        public static string HomeGeographicRegion
        {
            get
            {                
                var countryCode = getter.GetCountryRegionCode();
                if (countryCode != null)
                {
                    // For example "en-us" becomes "US".
                    countryCode = countryCode.Substring(countryCode.Length - 2).ToUpperInvariant();
                    return countryCode;
                }
                return "US";
            }
        }

        public static IReadOnlyList<string> Languages
        {
            get
            {
                // The list is rebuilt on every read and holds only the current language.
                languages.Clear();
                var lang = getter.GetLanguage().ToString();
                if(lang != null)
                {
                    languages.Add(lang);
                }
                else
                {
                    languages.Add("EN");
                }
                // The same list instance is returned every time, so a caller holding it sees its
                // contents replaced on the next read.
                return languages;
            }
        }

        internal static bool IsValidLocale(string p)
        {
            // A null string returns false without calling the getter.
            return p != null && getter.IsValidLocaleString(p);
        }
    }

    /// <summary>
    /// Represents a Language
    /// </summary>
    public class Language
    {
        private string lang;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lang"></param>
        public Language(string lang)
        {
            this.lang = lang;
        }

        public string DisplayName
        {
            get
            {
                return lang;
            }
        }

        public string LanguageTag
        {
            get
            {
                if(lang.Equals("zh-cn", StringComparison.OrdinalIgnoreCase))
                {
                    return "zh-hans";
                }
                else if(lang.Equals("zh-tw", StringComparison.OrdinalIgnoreCase))
                {
                    return "zh-hant";
                }
                else
                {
                    // "sr-Latn-RS" gives "sr-Latn" and "en-US" gives "en"; with no dash, or a dash
                    // at index 0, the first two characters are kept, so "de" stays "de".
                    int dash = lang.LastIndexOf('-');
                    if(dash > 0)
                    {
                        return lang.Substring(0, dash);
                    }
                    else
                    {
                        return lang.Substring(0, 2);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Represents a Geographic Region
    /// </summary>
    public class GeographicRegion
    {
        string region;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="region"></param>
        public GeographicRegion(string region)
        {
            this.region = region;
        }

        public string CodeTwoLetter
        {
            get
            {
                // "fr-FR" gives "FR"; Code below computes the same value.
                return region.Substring(region.Length-2).ToUpperInvariant();
            }
        }

        public string Code
        {
            get
            {
                return region.Substring(region.Length - 2).ToUpperInvariant();
            }
        }

        public string DisplayName
        {
            get
            {
                return region;
            }
        }
    }
}
