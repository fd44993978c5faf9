using System;
using System.Globalization;

namespace ValmeTec.Phone.Common.Mock.WeatherData
{
    /// <summary>
    /// Creates random integer between 0 and 30 and returns it as a string
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class Snow : Attribute, IMockableAttribute
    {
        static Random random = new Random();

        public Func<object> GetGenerator()
        {
            return () =>
            {
                // Values run from 0 to 29, always returned as a string.
                return random.Next(0, 30).ToString(CultureInfo.CurrentCulture);
            };
        }
    }
}
