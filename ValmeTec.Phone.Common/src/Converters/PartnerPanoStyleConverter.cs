/*
 * Turns partner style strings into XAML values. The binding value is a dictionary of entries, and
 * the converter parameter is a PartnerStyleModel. The model's Name selects the entry, and its
 * Content is both the fallback and where the result is stored. Depending on the target type, the
 * entry is parsed as a hex color, a font family name or a numeric font weight. A missing entry, an
 * empty or non-dictionary value, or any other target type returns Content as it stands.
 */
namespace ValmeTec.Phone.Common.Converters
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows;
    using System.Windows.Media;
    using ValmeTec.Phone.Common.Models;
    using global::System;
    using Platform.Logging;

    public class PartnerPanoStyleConverter : IValueConverter
    {
        private ILoggingService classLogger = ApplicationService.Container.Resolve<ILoggingService, Type>(typeof(PartnerPanoStyleConverter));

        /// <summary>
        /// Alpha is always 0xFF and only the low 24 bits are read: "#80336699" parses to 0x80336699
        /// and still gives opaque R 0x33, G 0x66, B 0x99.
        /// </summary>
        public static Color FromARGB(int argb)
        {
            return Color.FromArgb(0xFF, (byte)((argb & 0x00FF0000) >> 16), (byte)((argb & 0x0000FF00) >> 8), (byte)(argb & 0x000000FF));
        }

        /// <summary>
        /// Only exact OpenType values map; anything else, such as 450 or 0, falls back to Normal.
        /// </summary>
        public static FontWeight FromOpenTypeWeight(int weightValue)
        {
            switch (weightValue)
            {
                case 100: return FontWeights.Thin;
                case 200: return FontWeights.ExtraLight;
                case 300: return FontWeights.Light;
                case 400: return FontWeights.Normal;
                case 500: return FontWeights.Medium;
                case 600: return FontWeights.SemiBold;
                case 700: return FontWeights.Bold;
                case 800: return FontWeights.ExtraBold;
                case 900: return FontWeights.Black;
                case 950: return FontWeights.ExtraBlack;
                default: return FontWeights.Normal;
            }
        }
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter's Content is overwritten in place, so a converted value persists on
            // that model across later conversions.
            var partnerStyle = (PartnerStyleModel)parameter;

            Dictionary<string, string> partnerProperties = null;
            try
            {
                // A value that is not a Dictionary<string, string> is logged at info level and
                // leaves partnerProperties null, so Content is returned unchanged.
                partnerProperties = (Dictionary<string, string>) value;
            }
            catch (Exception e)
            {
                classLogger.LogInfo(e.ToString());
            }

            if (targetType == typeof(Color))
            {
                if(partnerProperties != null && partnerProperties.Count > 0)
                {
                    string style;
                    if (partnerProperties.TryGetValue(partnerStyle.Name, out style))
                    {
                        // The '#' is stripped and the rest is parsed as hex; an entry that is not
                        // hex throws FormatException out of Convert.
                        var colorInt = int.Parse(style.Replace("#", ""), System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                        partnerStyle.Content = FromARGB(colorInt);
                    }
                    // Turns a brush held in Content into its Color, so a Color target gets a Color
                    // even when the entry was absent and the model held a brush.
                    if (partnerStyle.Content.GetType() == typeof(SolidColorBrush))
                    {
                        partnerStyle.Content = ((SolidColorBrush)partnerStyle.Content).Color;
                    }
                }
            }
            else if (targetType == typeof (Brush))
            {
                if (partnerProperties != null && partnerProperties.Count > 0)
                {
                    string style;
                    if (partnerProperties.TryGetValue(partnerStyle.Name, out style))
                    {
                        var colorInt = int.Parse(style.Replace("#", ""), System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                        partnerStyle.Content = new SolidColorBrush(FromARGB(colorInt));
                    }
                }
            }
            else if(targetType == typeof(FontFamily))
            {
                if (partnerProperties != null && partnerProperties.Count > 0)
                {
                    string fontFamily;
                    if (partnerProperties.TryGetValue(partnerStyle.Name, out fontFamily))
                    {
                        // The entry is used as the family name exactly as written.
                        partnerStyle.Content = new FontFamily(fontFamily);
                    }
                }
            }
            else if(targetType == typeof(FontWeight))
            {
                if (partnerProperties != null && partnerProperties.Count > 0)
                {
                    string fontWeight;
                    if (partnerProperties.TryGetValue(partnerStyle.Name, out fontWeight))
                    {
                        // Weight entries are decimal OpenType numbers: "600" gives SemiBold.
                        var fontWeightInt = int.Parse(fontWeight, CultureInfo.InvariantCulture);
                        partnerStyle.Content = FromOpenTypeWeight(fontWeightInt);
                    }
                }
            }
            // Returned for every target type; for types not listed above it is Content untouched.
            return partnerStyle.Content;
        }

        /// <summary>
        /// One-way only: back conversion always yields null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
