using System.Collections.Generic;
using System.Linq;
using Microsoft.SpeechService.Client.AppSearch.Algorithms;

namespace Microsoft.SpeechService.Client.AppSearch
{
    /// <summary>
    /// Represents a matching entity
    /// </summary>
    public sealed class MatchCandidate : ISearchableEntity
    {
        private string id;
        private string name;
        private string[] altNames;

        /// <summary>
        /// These are the rules stored in the client-side matches.
        /// They take precedence over the root-level rules.
        /// </summary>
        private GrammarItemMatchRule[] inclusionRules;
        private GrammarItemMatchRule[] exclusionRules;

        /// <summary>
        /// Represents a matching entity
        /// </summary>
        public MatchCandidate(string id, string name, IEnumerable<string> altNames,
            IEnumerable<GrammarItemMatchRule> inclusionRules, IEnumerable<GrammarItemMatchRule> exclusionRules)
        {
            this.id = id;
            this.name = name;
            // The inputs are copied into arrays, so later changes to the caller's collections do
            // not affect this candidate; null arguments throw here.
            this.altNames = altNames.ToArray();
            this.inclusionRules = inclusionRules.ToArray();
            this.exclusionRules = exclusionRules.ToArray();
        }

        #region ISearchableEntity Members

        public string Id
        {
            get { return id; }
        }

        public string Type
        {
            // The type is fixed, so a "type" filter compares against "MatchCandidate".
            get { return "MatchCandidate"; }
        }

        public string Name
        {
            get { return name; }
        }

        public IEnumerable<string> AltNames
        {
            get { return altNames; }
        }

        public IEnumerable<GrammarItemMatchRule> InclusionRules
        {
            get { return inclusionRules; }
        }

        public IEnumerable<GrammarItemMatchRule> ExclusionRules
        {
            get { return exclusionRules; }
        }

        public IDictionary<string, string> Attributes
        {
            // A new empty dictionary is returned on every read, so additions are not kept.
            get { return new Dictionary<string, string>(); }
        }

        public string TypeAsInGrammar
        {
            get { return string.Format(SearchGrammarHelper.FlavorFormatString, this.Type.ToLowerInvariant()); }
        }

        public string SuggestionImageUrl
        {
            get { return string.Empty; }
        }

        public string SuggestionDescription
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Checks the filter againts the entity model properties and returns true
        /// if the entity satisfies the filter.
        /// </summary>
        /// <param name="filter"></param>
        /// <returns>True if entity satisfies filter.</returns>
        public bool DoesSatisfy(Filter filter)
        {
            return FilterHelper.DoesSatisfy(this, filter);
        }

        /// <summary>
        /// Checks any match rules against the entity's properties, returning
        /// whether it was successful or not.
        /// </summary>
        /// <param name="rule"></param>
        /// <returns></returns>
        public bool DoesSatisfyRule(GrammarItemMatchRule rule)
        {
            // Only the market part of a rule is checked; no other entity property is compared, so
            // the result is the same for every candidate.
            return GrammarItemMatchRuleHelper.IsCurrentMarketIncluded(rule);
        }

        #endregion
    }
}
