namespace ValmeTec.Phone.Common.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using Microsoft.CSS.Core;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// The class to provide theme utils.
    /// </summary>
    public sealed class ThemeUtils
    {
        /// <summary>
        /// Extract resouce from cascade style sheet(css) object parsed from .css file and JSON object parsed from image_colors.json file.
        /// </summary>
        /// <param name="cssObj">The type of css file object.</param>
        /// <param name="jsonObj">The type of JSON file object.</param>
        /// <returns>Resource dictionary.</returns>
        public static Dictionary<string, string> ExtractTheme(StyleSheet cssObj, JObject jsonObj)
        {
            // Keys come from the JSON values and values from the CSS. The lookup key is the
            // selector's simple selectors joined without spaces, then ".", then the property name.
            // ".header { color: #fff }" with JSON {".header.color": "HeaderColor"} yields
            // "HeaderColor" mapped to "#fff".
            var dict = new Dictionary<string, string>();
            foreach (var rule in cssObj.RuleSets)
            {
                foreach (var selector in rule.Selectors)
                {
                    var sb = new StringBuilder();

                    foreach (var simpleSelector in selector.SimpleSelectors)
                    {
                        sb.Append(simpleSelector.Text);
                    }

                    var selectorStr = new StringBuilder();

                    foreach (var declaration in rule.Block.Declarations)
                    {
                        selectorStr.Clear();

                        selectorStr.AppendFormat(CultureInfo.InvariantCulture, "{0}.{1}", sb.ToString(), declaration.PropertyName.Text);

                        var jsonResource = string.Empty;
                        try
                        {
                            // Matching is exact-case. A missing key makes GetValue return null,
                            // ToString then throws, and the declaration is skipped.
                            jsonResource = jsonObj.GetValue(selectorStr.ToString(), StringComparison.Ordinal).ToString();
                        }
                        catch (Exception)
                        {
                            continue;
                        }

                        var stb = new StringBuilder();

                        foreach (var value in declaration.Values)
                        {
                            stb.AppendFormat(CultureInfo.InvariantCulture, "{0} ", value.Text);
                        }

                        // Multiple values are joined by single spaces. Two declarations mapping to
                        // the same JSON value make Add throw, and that is not caught.
                        dict.Add(jsonResource, stb.ToString().Trim());
                    }
                }
            }

            return dict;
        }
    } // End of class
} // End of namespace
