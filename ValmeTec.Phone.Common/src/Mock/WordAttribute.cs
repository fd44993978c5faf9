using System;

namespace ValmeTec.Phone.Common.Mock
{
	/// <summary>
	///     Sets property value as a string that contians a on of the 
	///     predifined words.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class WordAttribute : Attribute, IMockableAttribute
    {
		static Random random = new Random();
		static string[] words = new string[] {"lorem", "ipsum", "dolor", "amet"};

		public int Length { get; private set; }

		public WordAttribute() : this(8)
        {
        }

        public WordAttribute(int length)
        {
            this.Length = length;
        }

        /// <summary>
        /// Length is not used here, and each call returns one random word.
        /// </summary>
        public Func<object> GetGenerator()
        {
            return () =>
                {
                    return words[random.Next(words.Length - 1)];
                }; 
        }
    }
}
