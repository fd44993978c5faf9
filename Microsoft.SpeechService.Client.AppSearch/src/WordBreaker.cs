namespace Microsoft.SpeechService.Client.AppSearch
{
    using System.Collections.Generic;

    /// <summary>
    /// Stateless singleton that splits and joins words on a single space.
    /// </summary>
    public sealed class WordBreaker : IWordBreaker
    {
        internal const string WordSeparator = " ";
        private static IWordBreaker instance = new WordBreaker();

        private WordBreaker()
        {
        }

        public static IWordBreaker Instance
        {
            get
            {
                return instance;
            }
        }

        public IList<string> Break(string text)
        {
            var words = new List<string>();
            if (!string.IsNullOrWhiteSpace(text))
            {
                // Only spaces separate words. Tabs and newlines stay inside words.
                string[] tokenizedWords = text.Split(new string[] { WordBreaker.WordSeparator }, System.StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < tokenizedWords.Length; ++i)
                {
                    words.Add(tokenizedWords[i]);
                }
            }

            return words;
        }

        public string Join(IEnumerable<string> words)
        {
            if (words == null)
            {
                return string.Empty;
            }

            return string.Join(WordBreaker.WordSeparator, words);
        }

        /// <summary>
        /// Lowercases with the current culture and collapses runs of spaces. For example, "  New
        /// York " becomes "new york". Null text throws.
        /// </summary>
        public string Normalize(string text)
        {
            string lowerCaseStr = text.ToLower();
            List<string> normalizedWords = new List<string>();

            foreach (string word in this.Break(lowerCaseStr))
            {
                normalizedWords.Add(word);
            }

            return this.Join(normalizedWords);
        }

        /// <summary>
        /// Given a text string remove a wordToRemove word (for example remove "mall" from "northlake mall")
        /// </summary>
        /// <param name="text">Text string to remove</param>
        /// <param name="wordToRemove">Word to be removed from text</param>
        /// <returns>Text string with word removed or Empty string if resulting string is empty</returns>
        public string RemoveWord(string text, string wordToRemove)
        {
            if (string.IsNullOrWhiteSpace(text) || string.IsNullOrEmpty(wordToRemove))
            {
                return text;
            }

            // Removes only whole words in the middle. "a mall mall b" becomes "a mall b", because
            // matches overlap on the shared space.
            string editedString = text.Replace(" " + wordToRemove + " ", " ");

            // Only a whole leading or trailing word is removed.
            if (editedString.StartsWith(wordToRemove + " ", System.StringComparison.Ordinal))
            {
                editedString = editedString.Substring(wordToRemove.Length + 1);
            }

            if (editedString.EndsWith(" " + wordToRemove, System.StringComparison.Ordinal))
            {
                editedString = editedString.Substring(0, editedString.Length - wordToRemove.Length - 1);
            }

            // A text equal to the word is reduced to empty.
            if (editedString.Equals(wordToRemove))
            {
                return string.Empty;
            }

            return editedString;
        }

        /// <summary>
        /// Given a text string remove all words contained in wordsToRemove (for example remove "Mobile" and "Inc" from "Example Mobile Inc")
        /// </summary>
        /// <param name="text">Text string to remove</param>
        /// <param name="wordsToRemove">Words to be removed from text</param>
        /// <returns>Text string with words removed or Empty string if resulting string is empty</returns>
        public string RemoveWord(string text, IEnumerable<string> wordsToRemove)
        {
            // Words are removed in sequence, and each removal sees the previous result. A null
            // word list throws.
            var editedText = text;
            foreach (var word in wordsToRemove)
            {
                editedText = this.RemoveWord(editedText, word);
            }

            return editedText;
        }

        /// <summary>
        /// Append word with space delimiter to text
        /// </summary>
        /// <param name="text">Base string</param>
        /// <param name="wordToAppend">Word to append</param>
        /// <returns>Base string with appended word</returns>
        public string AppendWord(string text, string wordToAppend)
        {
            // No trimming is done, so an empty text gives a leading space.
            return text + " " + wordToAppend;
        }
    }
}
