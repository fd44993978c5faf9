namespace ValmeTec.Phone.Common.Mock
{
    using System;

    /// <summary>
    /// Specifies that this property should generate a destination for a flight.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class Destination : Attribute, IMockableAttribute
    {
        /// <summary>
        /// Position of the last generated destination.
        /// </summary>
        private static int count = 0;

        /// <summary>
        /// Gets the length.
        /// </summary>
        /// <value>The length.</value>
        public int Length { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Destination"/> class.
        /// </summary>
        public Destination() : this(3)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Destination"/> class.
        /// </summary>
        /// <param name="length">The length.</param>
        public Destination(int length)
        {
            // Length is how many entries of the destinations array the cycle uses. It must be
            // between 1 and 5, or the index goes past the array.
            Length = length;
        }

        /// <summary>
        /// A shared mocking generator that produces a flight destination.
        /// </summary>
        /// <value>The generator.</value>
        public Func<object> GetGenerator()
        {
            return () => GetDestination();
        }

        /// <summary>
        /// Get the destination.
        /// </summary>
        /// <returns>The destination.</returns>
        private string GetDestination()
        {
            // count is static, so every Destination attribute shares one position. With the
            // default Length of 3, successive calls give entries 0, 1, 2, 0, 1, 2, and so on.
            if (count >= Length)
            {
                count = 1;
            }
            else
            {
                count++;
            }

            return destinations[count - 1];
        }

        /// <summary>
        /// Destinations to be generated.
        /// </summary>
        /// <value>The destinations.</value>
        private static string[] destinations = 
        {
            "Seattle, Washington",
            "London, England",
            "New Orleans, Louisiana",
            "San Francisco, California",
            "Milan, Italy"
        };
    }
}
