/*
 * Attribute whose generator returns titles from a fixed list in rotation, with Length limiting how
 * many of the leading entries take part.
 */
using System;

namespace ValmeTec.Phone.Common.Mock
{
    /// <summary>
    ///     Sets property value as a string that contians a title.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class TitleAttribute : Attribute, IMockableAttribute
    {
        public int Length { get; private set; }

        /// <summary>
        /// Static, so the rotation position is shared by every instance whatever its Length.
        /// </summary>
        static int count = 0 ;
        static string[] titles = new string[] { "Find Flights", "Flight Status", "Flight Schedules", "Find Hotel", "Recent searches" }; 
        
        public TitleAttribute()
            : this(5)
        {
        }

        public TitleAttribute(int length)
        {
            this.Length = length;
        }

        public Func<object> GetGenerator()
        {
            return () =>
            {
                return GetTitle();
            };
        }

        string GetTitle()
        {
            // Example with Length 3: count goes 1, 2, 3, then resets to 1, returning entries 0, 1,
            // 2, 0.
            if (count >= Length)
                count = 1;
            else
                count++;

            return titles[count - 1];
        }
    }
}
