namespace ValmeTec.Phone.Common.Mock
{
    using System;

    /// <summary>
    /// Specifies that this property should be fill with random words.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class SentenceAttribute : Attribute, IMockableAttribute
    {
        /// <summary>
        /// Random instance to generate random result.
        /// </summary>
        private static Random random = new Random();

        /// <summary>
        /// Array of sentence to be generated.
        /// </summary>
        /// <value>The sentences.</value>
        private static string[] sentences =
                    {
                        "Lorem ipsum dolor sit amet, consectetur adipiscing elit.",
                        "Duis vehicula ipsum ut lectus vestibulum lacinia.",
                        "Mauris sed enim erat, a semper neque.",
                        "Nunc id rutrum risus.",
                        "Duis imperdiet feugiat urna nec sodales.",
                        "Quisque a leo justo, at bibendum arcu.",
                        "Quisque aliquam justo sed felis aliquam sed tincidunt libero venenatis.",
                        "Donec dignissim metus rhoncus enim tincidunt aliquet.",
                        "Class aptent taciti sociosqu ad litora torquent per conubia nostra, per inceptos himenaeos.",
                        "Vestibulum blandit rutrum congue.",
                        "Proin porttitor purus eu nisi dapibus venenatis fringilla nisi aliquam.",
                    };

        /// <summary>
        /// Initializes a new instance of the <see cref="SentenceAttribute" /> class.
        /// </summary>
        public SentenceAttribute()
        {
            // The parameterless constructor defaults WordCount to 15.
            WordCount = 15;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SentenceAttribute" /> class.
        /// </summary>
        /// <param name="words">Length of the sentence.</param>
        public SentenceAttribute(int words)
        {
            WordCount = words;
        }

        /// <summary>
        /// Gets the length.
        /// </summary>
        /// <value>The length.</value>
        public int WordCount { get; private set; }

        /// <summary>
        /// A shared mocking generator that produces the sentence.
        /// </summary>
        /// <value>The generator.</value>
        public Func<object> GetGenerator()
        {
            // A sentence is picked on every call from one static Random shared by all instances,
            // so repeated attributes do not reseed to the same sequence. Random is not
            // thread-safe, so this must run on one thread.
            return () => sentences[random.Next(sentences.Length - 1)];
        }
    }
}
