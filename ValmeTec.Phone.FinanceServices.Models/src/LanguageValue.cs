/*
 * Data-contract model for a localized string tagged with a language code, plus a collection that
 * picks the best value for a requested list of languages. GetLanguageMatch tries each requested
 * code in order, falls back from a regional code to its base language, and finally to the entry
 * flagged as default.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace ValmeTec.Phone.FinanceServices.Models
{
    [DataContract]
    public class LanguageValue
    {
        [DataMember(Name = "l")]
        public string LanguageCode { get; set; }

        [DataMember(Name = "v")]
        public string Value { get; set; }

        /// <summary>
        /// Only this member is omitted when null; LanguageCode and Value are always written, even
        /// when null.
        /// </summary>
        [DataMember(Name = "d", EmitDefaultValue = false)]
        public bool? IsDefault { get; set; }
    }

    [CollectionDataContract]
    public class LanguageValueCollection : List<LanguageValue>
    {
         /// <summary>
         /// Returns the Value of the first match, or null when nothing matches and no entry has
         /// IsDefault set to true; all comparisons ignore case. Example: for "fr-CA;en" with
         /// entries fr and en, fr-CA finds no exact entry, its base fr then matches, and the loop
         /// stops before en.
         /// </summary>
         public string GetLanguageMatch(string languageCodeString)
        {
            LanguageValue currentLanguageItem = null;
            string name = null;

            if (!string.IsNullOrEmpty(languageCodeString))
            {
                string[] languages = languageCodeString.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < languages.Length; i++)
                {
                    string languageCode = languages[i];

                    currentLanguageItem = this.FirstOrDefault(item => languageCode.Equals(item.LanguageCode, System.StringComparison.OrdinalIgnoreCase));
                    if (currentLanguageItem == null)
                    {
                        string[] languagParts = languageCode.Split(new char[] { '-' });
                        if (languagParts.Length > 1)
                        {
                            languageCode = languagParts[0];
                            if (!string.IsNullOrEmpty(languageCode))
                            {
                                currentLanguageItem = this.FirstOrDefault(item => languageCode.Equals(item.LanguageCode, System.StringComparison.OrdinalIgnoreCase));
                            }

                            if (currentLanguageItem == null)
                            {
                                // Second fallback: matches an entry whose own code shares the
                                // base, so a request for fr-CA can return an fr-FR entry; codes
                                // without a hyphen never reach this step.
                                currentLanguageItem = this.FirstOrDefault(item => !string.IsNullOrEmpty(item.LanguageCode) && item.LanguageCode.Split(new char[] { '-' })[0].Equals(languageCode, System.StringComparison.OrdinalIgnoreCase));
                            }
                        }
                    }
                    if (currentLanguageItem != null)
                    {
                        break;
                    }
                }
            }
            
            if (currentLanguageItem ==  null)
            {
                currentLanguageItem = this.FirstOrDefault(item => (item.IsDefault == true));
            }
            if (currentLanguageItem != null)
            {
                name = currentLanguageItem.Value;
            }

            return name;
        }
    }
}
