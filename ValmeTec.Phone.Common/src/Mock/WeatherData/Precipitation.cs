/*
 * Attribute whose generator returns a random whole number from 0 to 99, either as a
 * current-culture string, which is the default, or as a boxed int.
 */
using System;
using System.Globalization;

namespace ValmeTec.Phone.Common.Mock.WeatherData
{
    /// <summary>
    /// Creates random integer between 0 and 100 and returns it as a string
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class Precipitation : Attribute, IMockableAttribute
    {
        static Random random = new Random();

        public bool ReturnAsString { get; private set; }

        public Precipitation()
        {
            ReturnAsString = true;
        }

        public Precipitation(bool returnAsString)
        {
            ReturnAsString = returnAsString;
        }

        public Func<object> GetGenerator()
        {
            // The branch runs when the generator is built, not per call, so one closure always
            // yields one type; the marked property must accept that type, since the value is
            // assigned by reflection.
            if (ReturnAsString == true)
            {
                return () =>
                    {
                        return random.Next(0, 100).ToString(CultureInfo.CurrentCulture);
                    };
            }
            else
            {
                return () =>
                    {
                        return random.Next(0, 100);
                    };
            }
        }
    }
}
