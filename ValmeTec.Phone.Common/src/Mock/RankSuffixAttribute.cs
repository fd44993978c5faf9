namespace ValmeTec.Phone.Common.Mock
{
    using System;

    /// <summary>
    /// Specifies that this property will return a rank suffix.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class RankSuffixAttribute : Attribute, IMockableAttribute
    {
        /// <summary>
        /// Random instance to generate random result.
        /// </summary>
        private static Random random = new Random();

        /// <summary>
        /// Array of rank suffixes to be generated.
        /// </summary>
        /// <value>The rank suffixes.</value>
        private static string[] price =
                    {
                        "st",
                        "nd",
                        "rd",
                        "th",
                    };

        /// <summary>
        /// A shared mocking generator that produces a rank suffix.
        /// </summary>
        /// <value>The generator.</value>
        public Func<object> GetGenerator()
        {
            // The suffix is picked at random and is not derived from any rank number, so a mocked
            // "1" can come out with "rd".
            return () => price[random.Next(price.Length - 1)];
        }
    }
}
