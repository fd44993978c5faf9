/*
 * Formats numbers, percentages, dates and times for tile text. Percentages use a copy of the
 * number format captured once, with the % sign placed directly after the number. Plain numbers,
 * dates and times use CultureInfo.CurrentCulture at each call.
 */
using System;
using System.Globalization;

namespace ValmeTec.Phone.TileServices.Utils
{
    public class Formatters
    {
        private static NumberFormatInfo userFormat;
        private static CultureInfo currentCulture;

        static Formatters()
        {
            currentCulture = CultureInfo.CurrentCulture;
            userFormat = (System.Globalization.NumberFormatInfo)currentCulture.NumberFormat.Clone();
            // Pattern 1 is "n%" for positive and "-n%" for negative values, with no space before
            // the sign.
            userFormat.PercentPositivePattern = 1;
            userFormat.PercentNegativePattern = 1;
        }

        public static string FormatDoubleToString(Double? number, int maxDigits, bool withSign = false)
        {
            string formatString = "{0:N" + maxDigits + "}";

            if (withSign && Convert.ToDouble(number) > 0)
            {
                formatString = "+{0:N" + maxDigits + "}";
            }

            var formattedNumber = number != null ? String.Format(CultureInfo.CurrentCulture, formatString, number) : "-";

            return formattedNumber;
        }

        public static string FormatDoubleToStringWithRounding(Double? number, int maxDigits, int roundTo, bool withSign = false)
        {
            // number.Value throws InvalidOperationException when number is null.
            number = Math.Round(number.Value, roundTo);
            return FormatDoubleToString(number, maxDigits, withSign);
        }

        public static string FormatPercentageToStringWithRounding(Double? number, int maxDigits, int roundTo, bool withSign = false)
        {
            number = Math.Round(number.Value, roundTo);
            return FormatPercentage(number, maxDigits, withSign);
        }

        public static string FormatPercentage(Double? doubleValue, int maxDigits, bool withSign = false)
        {
            // Null input yields " - ", with surrounding spaces.
            string percentageString = " - ";
            if (doubleValue != null)
            {
                // Input is in percent units; dividing by 100 offsets "P" multiplying by 100. 1.234
                // gives "1.23%", and with withSign "+1.23%".
                doubleValue /= 100;
                var formatString = "P" + maxDigits;
                percentageString = doubleValue.Value.ToString(formatString, userFormat);

                if (withSign && Convert.ToDouble(doubleValue) > 0)
                    percentageString = "+" + percentageString;
            }
            return percentageString;
        }
        /// <summary>
        /// Same day-month-four-digit-year parsing as in GetTileData; FormatException on other
        /// forms.
        /// </summary>
        public static string DateModify(string Dt)
        {
            DateTime TileLastDt = DateTime.ParseExact(Dt, "dd-MM-yyyy", System.Globalization.CultureInfo.CurrentCulture).Date;
            return TileLastDt.ToString("d", CultureInfo.CurrentCulture);
        }
        public static string TimeModify(string time, string TimeZone)
        {
            DateTime LastTradedDate = System.DateTime.Parse(time);
            return LastTradedDate.ToString("hh:mm tt", CultureInfo.CurrentCulture) + " " + TimeZone;
        }

    }
}
