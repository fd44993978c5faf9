/*
 * Attribute whose generator returns a random whole number from -50 to 149, as a current-culture
 * string by default or as a boxed int.
 */
using System;
using System.Globalization;

namespace ValmeTec.Phone.Common.Mock.WeatherData
{
    /// <summary>
    /// Creates random integer between -50 and 150 and returns it as a string
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class Temperature : Attribute , IMockableAttribute
    {
        static Random random = new Random();
        public bool ReturnAsString { get; private set; }

        public Temperature()
        {
            ReturnAsString = true;
        }

        public Temperature(bool returnAsString)
        {
            ReturnAsString = returnAsString;
        }

        public Func<object> GetGenerator()
                {
            // The choice is fixed when the generator is built, so the property type must match the
            // returned string or int for the reflection assignment to succeed.
            if (ReturnAsString == true)
            {
                return () =>
                {
                    return random.Next(-50, 150).ToString(CultureInfo.CurrentCulture);
                };
                }
            else
            {
                return () =>
                    {
                    return random.Next(-50, 150);
                    };
                }
            }
    }
}
