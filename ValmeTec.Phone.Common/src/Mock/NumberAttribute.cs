namespace ValmeTec.Phone.Common.Mock
{
    using System;

    /// <summary>
    /// Specifies that this property should be a number.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class NumberAttribute : Attribute, IMockableAttribute
    {
        /// <summary>
        /// Array of scores to be generated.
        /// </summary>
        /// <value>The scores.</value>
        private static string[] score =
                    {
                        "93",
                        "99",
                        "91",
                        "100",
                        "99",
                        "93",
                        "100",
                        "91",
                        "115",
                        "78",
                        "78",
                        "115",
                        "79",
                        "105",
                        "105",
                        "79",
                    };

        /// <summary>
        /// Which score to use.
        /// </summary>
        /// <value>The index of selects the score.</value>
        public static int selectedScore = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="NumberAttribute" /> class.
        /// </summary>
        public NumberAttribute()
        {
            // The parameterless constructor defaults Length to 3.
            this.Length = 3;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NumberAttribute" /> class.
        /// </summary>
        /// <param name="length">Length of the number.</param>
        public NumberAttribute(int length)
        {
            this.Length = length;
        }

        /// <summary>
        /// Gets the length.
        /// </summary>
        /// <value>The length.</value>
        public int Length { get; private set; }

        /// <summary>
        /// A shared mocking generator that produces a score.
        /// </summary>
        /// <returns>The generator.</returns>
        public Func<object> GetGenerator()
        {
            // selectedScore is public and static, so every Number property and any outside code
            // advance one shared position. The modulus matches the 16 entries: the 17th call uses
            // index 0 again and yields "93".
            return () => score[selectedScore++ % 16].ToString();
        }
    }
}
