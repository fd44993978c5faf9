using System.Text;
using System.Collections.Generic;

namespace Microsoft.SpeechService.Client.AppSearch
{
    /// <summary>
    /// Extension methods for generic string.
    /// </summary>
    /// 
    public static class ExtensionMethods
    {
        /// <summary>
        /// Single-character mapping from accented vowels to plain ASCII; characters not listed,
        /// including uppercase accented letters, pass through unchanged.
        /// </summary>
        private static Dictionary<char, char> diacriticMap = new Dictionary<char, char>()
        {
            { 'á', 'a' },
            { 'ã', 'a' },
            { 'ä', 'a' },
            { 'é', 'e' },
            { 'ê', 'e' },
            { 'ö', 'o' },
            { 'ó', 'o' },
            { 'ü', 'u' },
            { 'ú', 'u' },
            { 'í', 'i' },
        };

        /// <summary>
        /// Replace the first occurrence of a string with another string
        /// </summary>
        /// <param name="text">Text to replace on</param>
        /// <param name="search">Text to find</param>
        /// <param name="replace">Text to replace with</param>
        /// <returns>Replaced string</returns>
        public static string ReplaceFirstOccurrence( this string text, string search, string replace )
        {
            // IndexEntry-style culture-sensitive IndexOf is used; an empty search string matches
            // at 0, so replace is prepended, e.g. "ab" with "" and "x" becomes "xab".
            int pos = text.IndexOf( search );
            if ( pos < 0 )
            {
                return text;
            }

            return text.Substring( 0, pos ) + replace + text.Substring( pos + search.Length );
        }

        /// <summary>
        /// Replace the last occurrence of a string with another string
        /// </summary>
        /// <param name="text">Text to replace on</param>
        /// <param name="search">Text to find</param>
        /// <param name="replace">Text to replace with</param>
        /// <returns>Replaced string</returns>
        public static string ReplaceLastOccurrence( this string text, string search, string replace )
        {
            int pos = text.LastIndexOf( search );
            if ( pos < 0 )
            {
                return text;
            }

            // The tail stays empty when the match ends the string, e.g. "a.b." with "." and "!"
            // becomes "a.b!".
            string tail = string.Empty;
            if ( pos + search.Length < text.Length )
            {
                tail = text.Substring( pos + search.Length );
            }
            return text.Substring( 0, pos ) + replace + tail;
        }

        /// <summary>
        /// Returns a new string with all punctuation removed from the input string.
        /// 
        /// Note: this method will NOT remove punctuation embedded within a token. For example,
        /// "Hun-dun" will remain unchanged. Also, it will NOT remove punctuation with accented characters.
        /// For example, the Unicode character representing an accented 'a' will remain unchanged.
        /// 
        /// To do this, use StripDiacritics()
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string StripPunctuation(this string s)
        {
            var sb = new StringBuilder();
            foreach (char c in s)
            {
                // Every punctuation character is removed, including any inside a word, e.g.
                // "Hun-dun" becomes "Hundun"; symbols such as '+' are kept.
                if (!char.IsPunctuation(c))
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Replaces all punctuation embedded in accented Unicode characters as simple ascii characters.
        /// For example, the Unicode character representing an accented 'a' will be replaced by a simple
        /// 'a'. The behavior of this function is undefined on strings containing punctuation which doesn't
        /// have a corresponding Unicode character mapping.
        /// 
        /// Note that this function will NOT remove standalone punctuation. For example, ( and ) will remain
        /// unchanged. To do this, use StripPunctuation().
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string StripDiacritics(this string s)
        {
            var sb = new StringBuilder();
            foreach (char c in s)
            {
                // Each character is looked up once in the map, so the output always has the same
                // length as the input.
                if (diacriticMap.ContainsKey(c))
                {
                    sb.Append(diacriticMap[c]);
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}
