/*
 * Represents one league as a searchable entity, keyed by its id, which also serves as the "sports"
 * attribute, the image lookup key and the value checked against grammar rules. Filtering is
 * delegated entirely to FilterHelper, while rule matching combines the current-market check with
 * the League/Sport sub-rule check in SportsGrammarItemMatchRuleHelper.
 */
using System;
using System.Collections.Generic;
using Microsoft.SpeechService.Client.AppSearch;
using System.Linq;
using ValmeTec.Sports.Services.Utilities;

using Microsoft.AppEx.Sports.SportsEnums;

namespace ValmeTec.Sports.Services.SportsSearch.SearchableEntities
{
    internal struct League : ISearchableEntity
    {
        private string id;
        private string name;
        private string[] altNames;

        public League(string id, string name, IEnumerable<string> altNames)
        {
            this.id = id;
            this.name = name;
            // ToArray takes a snapshot of the caller's sequence, and null becomes an empty array,
            // so AltNames never returns null and later changes to the source sequence are not
            // seen.
            this.altNames = altNames != null ? altNames.ToArray() : new string[0];
        }

        public string Id
        {
            get { return this.id; }
        }

        public string Type
        {
            get { return SearchableEntityType.League.ToString(); }
        }

        public string Name
        {
            get { return this.name; }
        }

        public IEnumerable<string> AltNames
        {
            get
            {
                return this.altNames;
            }
            set
            {
                this.altNames = value != null ? value.ToArray() : new string[0];
            }
        }

        public IDictionary<string, string> Attributes
        {
            get 
            {
                IDictionary<string, string> attributes = new Dictionary<string, string>();

                // Unlike Player and Team, whose "sports" attribute is a league enum name, a league
                // puts its own id here.
                attributes.Add("sports", this.id);

                return attributes;
            }
        }

        public string TypeAsInGrammar
        {
            get { return string.Format(System.Globalization.CultureInfo.CurrentCulture, Microsoft.SpeechService.Client.AppSearch.SearchGrammarHelper.FlavorFormatString, Type.ToLowerInvariant()); }
        }

        public string SuggestionImageUrl
        {
            get
            {
                Microsoft.AppEx.Sports.SportsEnums.League league;
                // If the id is not a league enum name, TryParse leaves league at the enum's
                // default value, and the raw id is still passed to the URL builder.
                Enum.TryParse<Microsoft.AppEx.Sports.SportsEnums.League>(this.id, out league);
                return ImageUrlConstructor.GetSearchEntityImageUrl(league, ImageType.League, ImageSize.FortyByForty, this.id);
            }
        }

        public string SuggestionDescription
        {
            get 
            { 
                return string.Empty; 
            }
        }

        public bool DoesSatisfy(Filter filter)
        {
            return FilterHelper.DoesSatisfy(this, filter);
        }

        public bool DoesSatisfyRule(GrammarItemMatchRule rule)
        {
            // With no sub-rules the league always qualifies; otherwise the current market must be
            // included and, when any League or Sport sub-rule exists, one of them must name this
            // id or the sport derived from it.
            bool satisfyRule = true;
            if (rule.SubRules != null && rule.SubRules.Count() > 0)
            {
                satisfyRule = GrammarItemMatchRuleHelper.IsCurrentMarketIncluded(rule)
                    && SportsGrammarItemMatchRuleHelper.IsLeagueIncludedInRule(rule, this.Id);
            }
            return satisfyRule;
        }
    }
}
