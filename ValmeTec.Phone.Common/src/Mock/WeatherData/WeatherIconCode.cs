/*
 * Attribute whose generator returns an icon code string drawn at random from a fixed table on
 * every call.
 */
using System;

namespace ValmeTec.Phone.Common.Mock.WeatherData
{
    /// <summary>
    /// returns a string of a random weather icon code
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class WeatherIconCode : Attribute, IMockableAttribute
    {
        /// <summary>
        /// One Random shared across all instances, so draws form a single sequence.
        /// </summary>
        static Random random = new Random();
        /// <summary>
        /// Codes are returned unchanged as strings, including entries with letter suffixes or
        /// underscores.
        /// </summary>
        static string[] iconCodes = new string[] { "1", "11", "12", "13_41_46", "17", "19", "19b", "19c", "1b", "20", "20b", "20c", "23", "25", "25b", "26", "27", "27b", "29", "29b", "31", "31b", "34_33", "40", "43", "44", "5", "7", "9", "9b", "9c" };

        public Func<object> GetGenerator()
        {
            return () =>
            {
                return iconCodes[random.Next(iconCodes.Length - 1)];
            };
        }
    }
}
