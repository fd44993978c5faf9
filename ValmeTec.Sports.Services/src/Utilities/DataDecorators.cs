using System;
using System.Globalization;
using Microsoft.AppEx.Sports.SportsEnums;

namespace ValmeTec.Sports.Services.Utilities
{
    /// <summary>
    /// Formats stat values and ranks for display.
    /// </summary>
    public static class DataDecorators
    {
        /// <summary>
        /// Groups the thousands of a whole-number stat ("1500" gives "1,500"); an empty value
        /// gives the default stat value and false.
        /// </summary>
        public static bool TryFormatStat(League league, string statName, string rawValue, out string formattedValue)
        {
            if (string.IsNullOrEmpty(rawValue))
            {
                formattedValue = SportsStaticData.DefaultStatValue;
                return false;
            }

            formattedValue = SportsHelperFunctions.NormalizeStatValue(rawValue);
            return true;
        }

        /// <summary>
        /// The English ordinal suffix of a rank: "1" gives "st", "12" gives "th", "22" gives
        /// "nd"; a rank that is not a number gives an empty string.
        /// </summary>
        public static string RankSuffix(string rank)
        {
            int number;
            if (!int.TryParse(rank, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return string.Empty;
            }

            int lastDigit = Math.Abs(number % 10);
            string key = (Math.Abs(number % 100) >= 11 && Math.Abs(number % 100) <= 13) || lastDigit == 0 || lastDigit > 4 ? "4" : lastDigit.ToString(CultureInfo.InvariantCulture);
            return SportsStaticData.NumberSuffix[key];
        }
    }
}
