using System.Linq;
using Microsoft.SpeechService.Client.AppSearch;

namespace ValmeTec.Sports.Services.SportsSearch
{
    /// <summary>
    /// Helper functions to decide if a sponsored search entity type should be displayed in current market.
    /// </summary>
    public sealed class SportsGrammarItemMatchRuleHelper
    {
        /// <summary>
        /// Check whether the league is included in sub-rule.
        /// </summary>
        /// <param name="subrule">Sub-rule.</param>
        /// <param name="leagueId">League id.</param>
        /// <returns>Whether the league is included in sub-rule.</returns>
        public static bool IsLeagueIncludedInSubRule(GrammarItemSubMatchRule subrule, string leagueId)
        {
            // A League sub-rule matches on the league id; a Sport sub-rule matches on the sport
            // that league belongs to.
            return (string.Equals(subrule.Key, "League") && subrule.Values.Contains(leagueId)) ||
                    (string.Equals(subrule.Key, "Sport") && subrule.Values.Contains(Utils.GetSportsFromLeague(leagueId)));
        }

        /// <summary>
        /// Check whether the league is included in rule.
        /// </summary>
        /// <param name="rule">Rule.</param>
        /// <param name="leagueId">League id.</param>
        /// <returns>Whether the league is included in rule.</returns>
        public static bool IsLeagueIncludedInRule(GrammarItemMatchRule rule, string leagueId)
        {
            // A null sub-rule list counts as included.
            bool includeInRule = true;
            if (rule.SubRules != null)
            {
                // always include if there's no league sub-rule
                if (rule.SubRules.Any(subrule => string.Equals(subrule.Key, "League") || string.Equals(subrule.Key, "Sport")))
                {
                    // Once any League or Sport sub-rule exists, at least one of them must match
                    // this league.
                    includeInRule = rule.SubRules.Any(subrule => IsLeagueIncludedInSubRule(subrule, leagueId));
                }
            }
            return includeInRule;
        }
    }
}
