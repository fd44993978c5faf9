/*
 * Attribute whose generator returns the current local time minus a random 0 to 239 minutes, so
 * mocked times fall within the last four hours.
 */
using System;

namespace ValmeTec.Phone.Common.Mock
{
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class TimestampAttribute : Attribute, IMockableAttribute
    {
        static Random random = new Random();

        public Func<object> GetGenerator()
        {
            return () =>
            {
                return DateTime.Now.Subtract(TimeSpan.FromMinutes(random.Next(240)));
            };
        }
    }
}
