/*
 * Builds match candidates from grammar items and inspects text for entity references written in
 * curly braces. CreateMatchCandidates turns each grammar item into a MatchCandidate: the first
 * alternative becomes its name, the remaining alternatives become extra names, and missing rule
 * lists become empty lists. The reference helpers count, detect or recognize references using the
 * delimiter properties. The flavor format string wraps a name in those same braces.
 */
namespace Microsoft.SpeechService.Client.AppSearch
{
    using Microsoft.SpeechService.Client.AppSearch.Algorithms;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class SearchGrammarHelper
    {
        public static string FlavorFormatString
        {
            get
            {
                // Doubled braces are escapes for string.Format, so formatting with "size" yields
                // "{flavor.size}", which IsEntityReference accepts.
                return "{{flavor.{0}}}";
            }
        }

        public static string EntityReferenceStartDelimiter
        {
            get
            {
                return "{";
            }
        }

        public static string EntityReferenceEndDelimiter
        {
            get
            {
                return "}";
            }
        }

        public static IList<ISearchableEntity> CreateMatchCandidates(AppSearchGrammarResponse grammar)
        {
            var entityCandidates = new List<ISearchableEntity>();
            if (grammar != null && grammar.GrammarData != null)
            {
                foreach (var item in grammar.GrammarData)
                {
                    // Each grammar item needs at least one alternative, because First throws on an
                    // empty sequence.
                    var currentAlt = item.Alts.First();
                    IList<string> additionalAlts = new List<string>();
                    if (item.Alts.Count() > 1)
                    {
                        // For Alts ["a", "b", "c"], the name is "a" and GetRange(1, 2) gives the
                        // extra names ["b", "c"]; a single alternative leaves the extra list
                        // empty.
                        additionalAlts = item.Alts.GetRange(1, item.Alts.Count() - 1);
                    }

                    // A null or empty rule list becomes a new empty list, so a candidate never
                    // receives null rules.
                    IList<GrammarItemMatchRule> inclusionRules = new List<GrammarItemMatchRule>();
                    if (item.InclusionRules != null && item.InclusionRules.Count() > 0)
                    {
                        inclusionRules = item.InclusionRules;
                    }

                    IList<GrammarItemMatchRule> exclusionRules = new List<GrammarItemMatchRule>();
                    if (item.ExclusionRules != null && item.ExclusionRules.Count() > 0)
                    {
                        exclusionRules = item.ExclusionRules;
                    }

                    entityCandidates.Add(new MatchCandidate(item.Key, currentAlt, additionalAlts, inclusionRules, exclusionRules));
                }
            }

            return entityCandidates;
        }

        /// <summary>
        /// Counts opening delimiters only, without pairing them with closing ones. "{a} and {b}"
        /// gives 2, "{{" gives 2, and null or empty text gives 0.
        /// </summary>
        public static int NumEntityReferences(string text)
        {
            int numRefs = 0;
            if (!string.IsNullOrEmpty(text))
            {
                var nextStartPos = text.IndexOf(SearchGrammarHelper.EntityReferenceStartDelimiter, 0);
                while (nextStartPos != -1)
                {
                    ++numRefs;
                    // Stops once the delimiter found is the last character, since nothing after it
                    // remains to search.
                    if (nextStartPos + 1 >= text.Length)
                    {
                        break;
                    }

                    nextStartPos = text.IndexOf(SearchGrammarHelper.EntityReferenceStartDelimiter, nextStartPos + 1);
                }
            }

            return numRefs;
        }

        /// <summary>
        /// Requires the first closing brace to come after the first opening brace: "x {y} z" is
        /// true, but "a}{b" is false because "}" at 1 comes before "{" at 2.
        /// </summary>
        public static bool HasEntityReferences(string text)
        {
            return !string.IsNullOrEmpty(text) 
                && text.Contains(SearchGrammarHelper.EntityReferenceStartDelimiter) 
                && text.Contains(SearchGrammarHelper.EntityReferenceEndDelimiter) 
                && text.IndexOf(SearchGrammarHelper.EntityReferenceEndDelimiter) > text.IndexOf(SearchGrammarHelper.EntityReferenceStartDelimiter);
        }

        /// <summary>
        /// Tests the whole word rather than searching inside it: "{city}" and "{}" pass, while
        /// "a{city}" and a lone "{" do not.
        /// </summary>
        public static bool IsEntityReference(string word)
        {
            return !string.IsNullOrEmpty(word)
                && word.StartsWith(SearchGrammarHelper.EntityReferenceStartDelimiter) 
                && word.EndsWith(SearchGrammarHelper.EntityReferenceEndDelimiter);
        }
    }
}
