using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Platform.Globalization;

namespace Microsoft.SpeechService.Client.AppSearch
{
    /// <summary>
    /// A match rule takes key-value pairs, to both inclusively and exclusively match
    /// against the grammar.
    /// </summary>
    [DataContract]
    public sealed class GrammarItemMatchRule
    {
        [DataMember]
        public IList<GrammarItemSubMatchRule> SubRules { get; set; }
    }

    public sealed class GrammarItemMatchRuleHelper
    {
        public static bool IsCurrentMarketIncluded(GrammarItemMatchRule rule)
        {
            bool included = true;
            // A rule with no "Market" sub-rule places no market limit and counts as included; key
            // matching is case-sensitive.
            if (rule.SubRules.Any(subrule => string.Equals(subrule.Key, "Market")))
            {
                included = rule.SubRules.Any(subrule => IsCurrentMarketIncludedInSubRule(subrule));
            }
            return included;
        }

        public static bool IsCurrentMarketIncludedInSubRule(GrammarItemSubMatchRule subrule)
        {
            // The current market is lowercased, so the Values list must hold lowercase market
            // codes to match.
            string market = Marketization.GetCurrentMarket().ToLowerInvariant();
            return (string.Equals(subrule.Key, "Market") && subrule.Values.Contains(market));
        }

        /// <summary>
        /// Returns true if a searchable entity does satisfy rules.
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="inclusionRules"></param>
        /// <param name="exclusionRules"></param>
        /// <returns></returns>
        public static bool DoesSatisfyRules(ISearchableEntity entity, IEnumerable<GrammarItemMatchRule> inclusionRules, IEnumerable<GrammarItemMatchRule> exclusionRules)
        {
            // An empty inclusion list admits the entity; an empty exclusion list excludes nothing,
            // and one satisfied exclusion rule rejects it.
            bool inclusive = (inclusionRules.Count() == 0 || inclusionRules.Any(rule => entity.DoesSatisfyRule(rule)));
            bool exclusive = (exclusionRules.Count() == 0 || !exclusionRules.Any(rule => entity.DoesSatisfyRule(rule)));
            return inclusive && exclusive;
        }
    }

    /// <summary>
    /// Representes a subset of a match rule - basically a single key/list-of-values
    /// grammar item match rule.
    /// </summary>
    [DataContract]
    public sealed class GrammarItemSubMatchRule
    {
        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public IList<string> Values { get; set; }
    }
}
