/*
 * Maps languages to preferred market tags, and two-letter locations to the language tags used
 * there. Each key holds one semicolon-separated string in a case-insensitive dictionary that is
 * built on first use. LookupByLanguage walks a tag from most to least specific, dropping the last
 * hyphen-separated part on each pass, until a key matches; LookupByLocation does a single key
 * match with no fallback. Both split the stored string on ';' and give an empty list when nothing
 * matches. OverrideLanguageMarket writes into the same per-instance dictionary that
 * LookupByLanguage and the public property read, so an override changes every later lookup on that
 * instance.
 */
namespace Platform.Globalization
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Encapsulates the supported market settings.
    /// </summary>
    internal class SupportedMarkets
    {
        /// <summary>
        /// The supported markets map between a language and its best supported locations.
        /// </summary>
        private Lazy<Dictionary<string, string>> supportedMarketsByLanguage = new Lazy<Dictionary<string, string>>(() =>
        {
            // The case-insensitive comparer lets inputs such as 'EN' or 'zh-Hans' find keys
            // written here in other casing. The split keeps the order within each value, so the
            // first tag listed is the first element LookupByLanguage returns; for example, 'pt'
            // gives ['pt-BR', 'pt-PT'].
            return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                 { "ar", "ar-SA;ar-AE;ar-EG;ar-JO;ar-OM" },
                 { "az-Latn", "az-Latn-AZ" },
                 { "be", "be-BY" },
                 { "bg", "bg-BG" },
                 { "ca", "ca-ES" },
                 { "cs", "cs-CZ" },
                 { "da", "da-DK" },
                 { "de", "de-DE;de-AT;de-CH;de-LI" },
                 { "el", "el-GR" },
                 { "en", "en-US;en-AU;en-BE;en-CA;en-DK;en-FI;en-GB;en-GR;en-ID;en-IE;en-IL;en-IN;en-IS;en-NL;en-NZ;en-OM;en-PH;en-SG;en-TH;en-VN;en-ZA" },
                 { "es", "es-ES;es-AR;es-CL;es-CO;es-CR;es-EC;es-GT;es-MX;es-NI;es-PE;es-SV;es-US;es-VE" },
                 { "et", "et-EE" },
                 { "fi", "fi-FI" },
                 { "fil", "fil-PH" },
                 { "fr", "fr-FR;fr-BE;fr-CA;fr-CH;fr-MC" },                 
                 { "he", "he-IL" },
                 { "hi", "hi-IN" },
                 { "hr", "hr-HR" },
                 { "hu", "hu-HU" },
                 { "id", "id-ID" },                 
                 { "it", "it-IT;it-CH;it-SM" },
                 { "ja", "ja-JP" },
                 { "kk", "kk-KZ" },
                 { "ko", "ko-KR" },
                 { "lt", "lt-LT" },
                 { "lv", "lv-LV" },
                 { "mk", "mk-MK" },
                 { "ms", "ms-MY" },
                 { "nb", "nb-NO" },                 
                 { "nl", "nl-NL;nl-BE" },
                 { "pl", "pl-PL" },
                 { "pt", "pt-BR;pt-PT" },
                 { "ro", "ro-RO" },
                 { "ru", "ru-RU" },
                 { "sk", "sk-SK" },
                 { "sl", "sl-SI" },
                 { "sq", "sq-AL" },
                 { "sr-Latn", "sr-Latn-RS" },
                 { "sv", "sv-SE" },
                 { "th", "th-TH" },
                 { "tr", "tr-TR" },
                 { "uk", "uk-UA" },
                 { "uz-Latn", "uz-Latn-KG;uz-latn-UZ" },
                 { "vi", "vi-VN" },
                 { "zh-hans", "zh-CN" },
                 { "zh-hant", "zh-TW;zh-HK;zh-MO" },
                 { "qps-ploc", "en-US;en-GB;en-AU;en-BZ;en-CA;en-IN;en-IE;en-JM;en-MY;en-NZ;en-PH;en-SG;en-ZA;en-TT;en-ZW" },              
            };
        });

        /// <summary>
        /// The supported markets map between a location and its supported languages.
        /// </summary>
        private Lazy<Dictionary<string, string>> supportedMarketsByLocation = new Lazy<Dictionary<string, string>>(() =>
        {
            // Keyed by two-letter region code, matched ignoring case; each value lists the
            // language-region tags for that region in order, so 'CH' yields 'de-CH', 'fr-CH',
            // 'it-CH' in that sequence.
            return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                 { "AD", "es-AD" },
                 { "AE", "ar-AE" },
                 { "AG", "en-AG" },
                 { "AL", "sq-AL" },
                 { "AO", "pt-AO" },
                 { "AR", "es-AR" },
                 { "AT", "de-AT" },
                 { "AU", "en-AU" },
                 { "AZ", "az-Latn-AZ" },
                 { "BB", "en-BB" },
                 { "BE", "fr-BE;en-BE;nl-BE" },
                 { "BF", "fr-BF" },
                 { "BG", "bg-BG" },
                 { "BH", "ar-BH" },
                 { "BI", "fr-BI" },
                 { "BJ", "fr-BJ" },
                 { "BO", "es-BO" },
                 { "BR", "pt-BR" },
                 { "BS", "en-BS" },
                 { "BT", "en-BT" },
                 { "BY", "be-BY;ru-BY" },
                 { "BZ", "en-BZ" },
                 { "CA", "en-CA;fr-CA" },
                 { "CF", "fr-CF" },
                 { "CG", "fr-CG" },
                 { "CH", "de-CH;fr-CH;it-CH" },
                 { "CI", "fr-CI" },
                 { "CL", "es-CL" },
                 { "CM", "en-CM" },                 
                 { "CN", "zh-CN" },
                 { "CO", "es-CO" },                 
                 { "CR", "es-CR" },                 
                 { "CV", "pt-CV" },
                 { "CY", "el-CY" },                 
                 { "CZ", "cs-CZ" },
                 { "DE", "de-DE" },
                 { "DJ", "fr-DJ" },
                 { "DK", "da-DK;en-DK" },
                 { "DM", "en-DM" },
                 { "DO", "es-DO" },
                 { "DZ", "ar-DZ" },
                 { "EC", "es-EC" },
                 { "EE", "et-EE;ru-EE" },
                 { "EG", "ar-EG;en-EG" },
                 { "ES", "es-ES;ca-ES" },
                 { "FI", "fi-FI;en-FI" },
                 { "FM", "en-FM" },
                 { "FO", "da-FO" },
                 { "FR", "fr-FR" },
                 { "GA", "fr-GA" },
                 { "GB", "en-GB" },
                 { "GD", "en-GD" },
                 { "GL", "en-GL" },
                 { "GN", "fr-GN" },
                 { "GR", "el-GR;en-GR" },
                 { "GT", "es-GT" },
                 { "GW", "pt-GW" },
                 { "GY", "en-GY" },
                 { "HK", "zh-HK" },
                 { "HN", "es-HN" },
                 { "HR", "hr-HR;en-HR" },
                 { "HT", "fr-HT" },
                 { "HU", "hu-HU" },
                 { "ID", "id-ID;en-ID" },
                 { "IE", "en-IE" },
                 { "IL", "he-IL;en-IL" },
                 { "IN", "en-IN;hi-IN" },
                 { "IQ", "ar-IQ" },
                 { "IS", "en-IS" },
                 { "IT", "it-IT" },
                 { "JM", "en-JM" },
                 { "JO", "ar-JO" },
                 { "JP", "ja-JP" },
                 { "KG", "uz-Latn-KG" },
                 { "KI", "en-KI" },
                 { "KM", "fr-KM" },
                 { "KN", "en-KN" },
                 { "KR", "ko-KR" },
                 { "KW", "ar-KW" },
                 { "KZ", "kk-KZ" },
                 { "LB", "ar-LB" },
                 { "LC", "en-LC" },
                 { "LI", "de-LI" },
                 { "LR", "en-LR" },
                 { "LT", "lt-LT" },
                 { "LU", "fr-LU" },
                 { "LV", "lv-LV" },
                 { "LY", "ar-LY" },
                 { "MA", "ar-MA" },
                 { "MC", "fr-MC" },
                 { "MG", "fr-MG" },
                 { "MH", "en-MH" },
                 { "MK", "mk-MK" },
                 { "ML", "fr-ML" },
                 { "MM", "en-MM" },
                 { "MO", "zh-MO" },
                 { "MV", "en-MV" },                 
                 { "MX", "es-MX" },                      
                 { "MY", "en-MY;ms-MY" },                 
                 { "NG", "en-NG" },
                 { "NI", "es-NI" },                 
                 { "NL", "nl-NL;en-NL" },
                 { "NO", "nb-NO" },
                 { "NR", "en-NR" },
                 { "NZ", "en-NZ" },
                 { "OM", "ar-OM;en-OM" },
                 { "PA", "es-PA" },
                 { "PE", "es-PE" },
                 { "PG", "en-PG" },
                 { "PH", "fil-PH;en-PH" },
                 { "PL", "pl-PL" },
                 { "PT", "pt-PT" },
                 { "PW", "en-PW" },
                 { "PY", "es-PY" },
                 { "QA", "ar-QA" },
                 { "RO", "ro-RO" },
                 { "RS", "sr-Latn-RS" },
                 { "RU", "ru-RU" },
                 { "SA", "ar-SA" },
                 { "SB", "en-SB" },
                 { "SC", "en-SC" },
                 { "SE", "sv-SE" },
                 { "SG", "en-SG" },
                 { "SI", "sl-SI" },
                 { "SK", "sk-SK" },
                 { "SL", "en-SL" },
                 { "SM", "it-SM" },
                 { "SR", "nl-SR" },
                 { "ST", "pt-ST" },
                 { "SV", "es-SV" },
                 { "TD", "fr-TD" }, 
                 { "TG", "fr-TG" },
                 { "TH", "th-TH;en-TH" },
                 { "TL", "pt-TL" },
                 { "TN", "ar-TN" },
                 { "TR", "tr-TR" },
                 { "TT", "en-TT" },
                 { "TV", "en-TV" },                 
                 { "TW", "zh-TW" },
                 { "UA", "uk-UA;ru-UA" },
                 { "US", "en-US;es-US" },
                 { "UY", "es-UY" },
                 { "UZ", "uz-latn-UZ" },
                 { "VC", "en-VC" },
                 { "VE", "es-VE" },
                 { "VN", "vi-VN;en-VN" },
                 { "VU", "en-VU" },
                 { "WS", "en-WS" },
                 { "YE", "ar-YE" },
                 { "ZA", "en-ZA" },
                 { "ZM", "en-ZM" },
                 { "ZW", "en-ZW" },
            };
        });

        /// <summary>
        /// Gets the supported markets by language.
        /// </summary>
        public IDictionary<string, string> SupportedMarketsByLanguage
        {
            get
            {
                // Returns the live dictionary rather than a copy, so a caller that changes it
                // changes what LookupByLanguage sees; reading it also forces the lazy table to be
                // built.
                return this.supportedMarketsByLanguage.Value;
            }
        }

        /// <summary>
        /// Gets the supported markets by language.
        /// </summary>
        /// <param name="language">Targeted language.</param>
        /// <returns>List of best locations for the language.</returns>
        internal List<string> LookupByLanguage(string language)
        {
            // Each pass tries the whole tag, then shortens it; null, empty or whitespace-only
            // input skips the loop and yields an empty list. Trace for 'zh-Hant-TW': no key
            // matches, so it becomes 'zh-Hant', which matches 'zh-hant' ignoring case and returns
            // ['zh-TW', 'zh-HK', 'zh-MO'].
            while (!string.IsNullOrWhiteSpace(language))
            {
                string markets = null;
                // Reading Value builds the table on the first lookup; a Lazy<T> created with only
                // a factory runs that factory once even when several threads ask at the same time.
                if (this.supportedMarketsByLanguage.Value.TryGetValue(language, out markets))
                {
                    // No blank entries are removed here, so a value such as 'en-US;' set through
                    // OverrideLanguageMarket returns ['en-US', ''].
                    string[] splitMarkets = markets.Split(';');
                    return splitMarkets.ToList();
                }
                else
                {
                    // Cutting at the last hyphen falls back to the parent tag; for example,
                    // 'sr-Latn-RS' becomes 'sr-Latn' on the next pass.
                    int lastIndex = language.LastIndexOf('-');
                    // A hyphen at index 0 (as in '-x') or no hyphen at all (index -1) leaves no
                    // parent tag to try.
                    if (lastIndex > 0)
                    {
                        language = language.Substring(0, lastIndex);
                    }
                    else
                    {
                        // Clearing the tag ends the loop, so a call makes at most one pass per
                        // hyphen plus one.
                        language = string.Empty;
                    }
                }
            }

            // Reached only when no prefix of the tag is a key; callers get an empty list, never
            // null.
            return new List<string>();
        }

        /// <summary>
        /// Override the SupportedMarketsByLanguage if for test purpose.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <param name="locations">The override value.</param>
        internal void OverrideLanguageMarket(string language, string locations)
        {
            // The indexer adds a new key or replaces an existing one. The change lasts for this
            // instance and affects later LookupByLanguage calls, but not the location table. A
            // null language makes Dictionary throw ArgumentNullException.
            this.supportedMarketsByLanguage.Value[language] = locations;
        }

        /// <summary>
        /// Gets the supported markets by location.
        /// </summary>
        public IDictionary<string, string> SupportedMarketsByLocation
        {
            get
            {
                // Returns the live location table, so changes made through it are seen by
                // LookupByLocation.
                return this.supportedMarketsByLocation.Value;
            }
        }

        /// <summary>
        /// Gets the supported markets by location.
        /// </summary>
        /// <param name="location">Targeted location.</param>
        /// <returns>List of languages for the location.</returns>
        internal IEnumerable<string> LookupByLocation(string location)
        {
            string markets = null;
            // The location must be non-null, since ToUpperInvariant is called on it directly, and
            // it must equal a key apart from case; unlike LookupByLanguage, nothing shorter is
            // tried.
            if (this.supportedMarketsByLocation.Value.TryGetValue(location.ToUpperInvariant(), out markets))
            {
                string[] splitMarkets = markets.Split(';');
                // Where is deferred, so the split result is filtered as it is enumerated. Blank
                // entries from a trailing or doubled ';' are dropped, so 'en-US;;es-US' yields
                // 'en-US' and 'es-US'.
                return splitMarkets.Where(market => !string.IsNullOrWhiteSpace(market));
            }

            // An unknown location such as 'XX' gives an empty list rather than null.
            return new List<string>();
        }
    }
}
