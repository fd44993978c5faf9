/*
 * Declares splitting text into words, joining words back, normalizing text, and appending or
 * removing words. RemoveWord has two overloads, and DefaultOverload marks the single-word one as
 * the overload Windows Runtime callers get by default.
 */
namespace Microsoft.SpeechService.Client.AppSearch
{
    using Windows.Foundation.Metadata;
    using System.Collections.Generic;

    public interface IWordBreaker
    {
        IList<string> Break(string text);

        string Join(IEnumerable<string> words);

        string Normalize(string text);

        string AppendWord(string text, string wordToAppend);

        [DefaultOverload]
        string RemoveWord(string text, string wordToRemove);

        string RemoveWord(string text, IEnumerable<string> wordsToRemove);
    }
}
