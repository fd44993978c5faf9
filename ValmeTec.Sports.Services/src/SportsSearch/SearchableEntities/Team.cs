/*
 * Represents a team as a searchable entity that can belong to several leagues. The constructor
 * records the first engagement, fixes the image URL and derives alternate names from the full
 * name. AddParticipation appends further distinct league/local-id pairs. PrimaryLeague is resolved
 * lazily and feeds Sport, Id, the league filter and rule matching, while SuggestionDescription
 * reads league data through SportsSearchDataset.
 */
using System;
using System.Collections.Generic;
using Microsoft.SpeechService.Client.AppSearch;
using System.Linq;
using ValmeTec.Sports.Services.Utilities;
using Microsoft.AppEx.Sports.SportsEnums;

namespace ValmeTec.Sports.Services.SportsSearch.SearchableEntities
{
    internal struct Team : ISearchableEntity
    {
        internal struct TeamEngagement
        {
            internal Microsoft.AppEx.Sports.SportsEnums.League League;
            internal string TeamLocalId;
        }

        private string teamGlobalId;
        private string fullTeamName;
        /// <summary>
        /// The short name, which PopulateAltNames also adds as an alternate name.
        /// </summary>
        private string teamName;

        private List<TeamEngagement> participations;

        // The internal variables that are created to improve the performance due to LINQ queries
        private HashSet<string> altNames;
        /// <summary>
        /// Undefined means "not resolved yet"; PrimaryLeague fills it on first success.
        /// </summary>
        private Microsoft.AppEx.Sports.SportsEnums.League primaryLeague;
        private string suggestionImageUrl;

        public Team(string teamLocalId, string teamGlobalId, string fullTeamName, string teamName, Microsoft.AppEx.Sports.SportsEnums.League league)
        {
            this.teamGlobalId = teamGlobalId;
            this.fullTeamName = fullTeamName;
            this.teamName = teamName;
            this.altNames = new HashSet<string>();
            this.primaryLeague = Microsoft.AppEx.Sports.SportsEnums.League.Undefined;

            participations = new List<TeamEngagement>();
            participations.Add(new TeamEngagement() { League = league, TeamLocalId = teamLocalId });

            // The image URL comes from the constructor's league and local id and is not updated
            // when participations are added.
            this.suggestionImageUrl = ImageUrlConstructor.GetSearchEntityImageUrl(league, ImageType.Team, ImageSize.FortyByForty, teamLocalId);

            // PopulateAltNames reads Name and teamName, so it must run after those fields are
            // assigned.
            PopulateAltNames();
        }

        public void AddParticipation(Microsoft.AppEx.Sports.SportsEnums.League league, string teamLocalId)
        {
            // Only an exact duplicate of league and local id is skipped; the same league with
            // another local id is appended.
            if (!participations.Exists(p => { return p.League == league && p.TeamLocalId == teamLocalId; }))
            {
                participations.Add(new TeamEngagement() { League = league, TeamLocalId = teamLocalId });
            }
        }

        public Microsoft.AppEx.Sports.SportsEnums.League PrimaryLeague
        {
            get 
            {
 	            // Resolution works as in Player: a single engagement is used directly; otherwise
 	            // the first configured league the team belongs to wins, and a team with no
 	            // matching league is re-scanned on every call.
 	            if (this.primaryLeague == Microsoft.AppEx.Sports.SportsEnums.League.Undefined)
                {
                    if (participations.Count == 1)
                    {
                        this.primaryLeague = participations[0].League;
                    }
                    else
                    {
                        foreach (var league in SportsConfigurationManager.GetAllLeagues())
                        {
                            if (participations.Exists(p => { return p.League == league; }))
                            {
                                this.primaryLeague = league;
                                break;
                            }
                        }
                    }
                }
                return this.primaryLeague;
            }
        }

        private bool IsPrimaryLeagueValid()
        {
            return this.PrimaryLeague != Microsoft.AppEx.Sports.SportsEnums.League.Undefined;
        }

        public string Id
        {
            get
            {
                // The id has the form "Sport.TeamGlobalId"; for example, Sport "Soccer" with
                // global id "7" gives "Soccer.Team7". Player.PrimaryTeam builds ids in this same
                // shape.
                return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}.{1}{2}", Sport, this.Type, this.teamGlobalId);
            }
        }

        public string Sport
        {
            get 
            { 
                return Utils.GetSportsFromLeague(PrimaryLeague).ToString(); 
            }
        }

        public string GlobalId
        {
            get { return teamGlobalId; }
        }

        public string Type
        {
            get { return SearchableEntityType.Team.ToString(); }
        }

        public string Name
        {
            get { return fullTeamName; }
        }

        public IEnumerable<string> AltNames
        {
            get
            {
                return this.altNames;
            }
        }

        public IDictionary<string, string> Attributes
        {
            get
            {
                IDictionary<string, string> attributes = new Dictionary<string, string>();

                // Both attributes come from the constructor's engagement at index 0, not from the
                // primary league.
                attributes.Add("localid", participations.ElementAt(0).TeamLocalId.ToString());
                attributes.Add("sports", participations.ElementAt(0).League.ToString());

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
                return this.suggestionImageUrl;
            }
        }

        public string SuggestionDescription
        {
            get
            {
                try
                {
                    // Soccer teams are described by the sport's display text. Other teams get
                    // their league's name, but only when they belong to exactly one league;
                    // otherwise the description is empty.
                    if (Utils.GetSportsFromLeague(this.PrimaryLeague) == Microsoft.AppEx.Sports.SportsEnums.Sport.Soccer)
                    {
                        return SportsConfigurationManager.GetSportDisplayText(Utils.GetSportsFromLeague(this.PrimaryLeague).ToString());
                    }
                    else
                    {
                        string leagueName = string.Empty;
                        if (this.participations != null && this.participations.Count == 1)
                        {
                            // If the League index lacks this league, GetEntity returns null and
                            // unboxing it to the League struct throws, and the catch turns that
                            // into an empty description.
                            League league = (League)SportsSearchDataset.Instance.GetEntity(this.participations.ElementAt(0).League.ToString(), SearchableEntityType.League.ToString());
                            leagueName = league.Name;
                        }
                        return leagueName;
                    }
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
        }

        public string TeamName
        {
            get { return this.teamName; }
        }

        public bool DoesSatisfy(Filter filter)
        {
            // Keys match case-insensitively; only "league" is handled here, comparing the primary
            // league name, and every other key goes to the generic helper.
            switch (filter.Key.ToLowerInvariant())
            {
                case "league":
                    return IsPrimaryLeagueValid() && FilterHelper.DoesSatisfy(this.PrimaryLeague.ToString(), filter.Value, filter.Type);
                default:
                    return FilterHelper.DoesSatisfy(this, filter);
            }
        }

        public bool DoesSatisfyRule(GrammarItemMatchRule rule)
        {
            // If no league, return FALSE
            if (!IsPrimaryLeagueValid()) return false;

            // When sub-rules exist, the primary league must be present in the dataset's League
            // index, the market must be included and the league must pass the League/Sport
            // sub-rule check; with no sub-rules, a valid primary league is enough.
            ISearchableEntity league = SportsSearchDataset.Instance.GetEntity(this.PrimaryLeague.ToString(), SearchableEntityType.League.ToString());
            bool satisfyRule = true;

            if (rule.SubRules != null && rule.SubRules.Count() > 0)
            {
                satisfyRule = league != null
                    && GrammarItemMatchRuleHelper.IsCurrentMarketIncluded(rule)
                    && SportsGrammarItemMatchRuleHelper.IsLeagueIncludedInRule(rule, ((League)league).Id);
            }
            return satisfyRule;
        }

        private void PopulateAltNames()
        {
            // Name returns the full team name, so the alternate names are built from its words.
            IList<string> wordBreakerResults = WordBreaker.Instance.Break(this.Name);

            // Each word suffix starting from the second word is added; for example, the words
            // "Golden", "State", "Warriors" give "State Warriors" and "Warriors". A one-word name
            // adds nothing here.
            for (int startWord = 1; startWord < wordBreakerResults.Count(); ++startWord)
            {
                string altTermToAdd = WordBreaker.Instance.Join(wordBreakerResults.Skip(startWord));
                altNames.Add(altTermToAdd);
            }

            // Add the original team name, e.g., "Celtics"
            if (!string.IsNullOrWhiteSpace(this.teamName) && !altNames.Contains(this.teamName))
            {
                // The short name is added last, and it is skipped when a suffix already equals it,
                // as with "Warriors" above.
                altNames.Add(this.teamName);
            }
        }
    }
}
