namespace ValmeTec.Phone.Common.Utils
{
    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using System.Windows;
    using Platform;

    /// <summary>
    /// The utility class for data.
    /// </summary>
    public static class DataUtils
    {
        /// <summary>
        /// Remove all html.
        /// </summary>
        /// <param name="text"> The text.</param>
        /// <param name="tag">The replace tag...if null never mind</param>
        /// <param name="replace">The replace substring for tag.</param>
        /// <returns>The result text in which all html been removed.</returns>
        public static string CleanHtmlTags(string text, string tag = null, string replace = "")
        {
            Regex re;

            if (tag == null)
            {
                // With no tag, every "<...>" span is replaced. With a tag, both opening and
                // closing forms are replaced. The tag goes into the pattern unescaped, and "b"
                // also matches "<br>".
                re = new Regex("<([^>]*)>");
            }
            else
            {
                re = new Regex("</?" + tag + "([^>]*)>");
            }

            string after = re.Replace(text, replace);
            return after;
        }

        public static string CleanSpecialCharacters(string text, string tag = null, string replace = "")
        {
            string after = text;

            // Tab and carriage return become replace, and line feed becomes Environment.NewLine.
            // With replace empty, "\r\n" ends up as one newline.
            after = after.Replace("\t", replace);
            after = after.Replace("\r", replace);
            after = after.Replace("\n", Environment.NewLine);

            return after;
        }

        public static string RemoveBDIMarkers(string str)
        {
            // Strips the private-use characters U+E000 and U+E001 wherever they occur.
            string leftbdi = char.ConvertFromUtf32(0xE000);
            string rightbdi = char.ConvertFromUtf32(0xE001);
            str = str.Replace(leftbdi, string.Empty);
            str = str.Replace(rightbdi, string.Empty);
            return str;
        }

        public static string AddFlowDirectionMark(FlowDirection direction, CultureInfo culture, string input)
        {
            // Appends U+200E, the left-to-right mark, or U+200F for right-to-left, so trailing
            // punctuation follows the given direction.
            string add = "{0}\u200E";
            if (direction == FlowDirection.RightToLeft)
            {
                add = "{0}\u200F";
            }

            return string.Format(culture, add, input);
        }
    }
}
