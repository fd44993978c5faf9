/*
 * Holds a suggestion's text together with the grammar match and entity matches behind it. It
 * defines value equality over those three parts, and its hash code is built from the same parts.
 */
namespace Microsoft.SpeechService.Client.AppSearch
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Linq;

    public sealed class SearchSuggestion
    {
        /// <summary>
        /// Entity matches start as an empty list, so Equals and GetHashCode work on a new
        /// suggestion without any further setup.
        /// </summary>
        public SearchSuggestion(string suggestionText, LookupResult grammarMatch)
        {
            this.SuggestionText = suggestionText;
            this.GrammarMatch = grammarMatch;
            this.EntityMatches = new List<LookupResult>();
        }

        public string SuggestionText
        {
            get;
            set;
        }

        public LookupResult GrammarMatch
        {
            get;
            set;
        }

        public IList<LookupResult> EntityMatches
        {
            get;
            set;
        }

        /// <summary>
        /// Any object that is not a SearchSuggestion, or is null, compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is SearchSuggestion))
            {
                return false;
            }

            var suggestion = (SearchSuggestion)obj;

            // The grammar match and each entity match are compared with their own Equals, and the
            // entity matches are compared in order, so the same matches in a different order make
            // two suggestions unequal.
            return string.Equals(this.SuggestionText, suggestion.SuggestionText)
                && object.Equals(this.GrammarMatch, suggestion.GrammarMatch)
                && this.EntityMatches.SequenceEqual(suggestion.EntityMatches);
        }

        public override int GetHashCode()
        {
            // Without an entity match list, this falls back to the reference hash; Equals cannot
            // compare such suggestions either.
            if (this.EntityMatches != null)
            {
                // Concatenates the text, the grammar match's hash (0 when it is null) and each
                // entity match's hash as decimal text, then hashes that string. For text "cafe",
                // grammar hash 12 and match hashes 3 and 45, the string is "cafe12345".
                var hashBuilder = new StringBuilder();
                hashBuilder.Append(this.SuggestionText).Append(this.GrammarMatch == null ? 0 : this.GrammarMatch.GetHashCode());

                foreach (var match in this.EntityMatches)
                {
                    hashBuilder.Append(match.GetHashCode());
                }

                return hashBuilder.ToString().GetHashCode();
            }

            return base.GetHashCode();
        }
    }
}
