/*
 * Represents a player as a searchable entity who may play in several leagues and teams. The
 * constructor records the first engagement, which fixes the local id, the "sports" attribute and
 * the image URL; AddParticipation appends further distinct engagements. PrimaryLeague is resolved
 * lazily from the engagements and drives Sport, Id, PrimaryTeam, filtering and rule matching.
 * SuggestionDescription looks the primary team up in SportsSearchDataset to show its name.
 */
using System;
using System.Collections.Generic;
using Microsoft.SpeechService.Client.AppSearch;
using System.Linq;
using ValmeTec.Sports.Services.Utilities;

using Microsoft.AppEx.Sports.SportsEnums;

namespace ValmeTec.Sports.Services.SportsSearch.SearchableEntities
{
    internal struct Player : ISearchableEntity
    {
        internal struct PlayerEngagement
        {
            internal Microsoft.AppEx.Sports.SportsEnums.League League;
            internal string TeamGlobalId;
            internal string PlayerLocalId;
        }

        private string playerGlobalId;
        private string name;
        private string[] altNames;

        /// <summary>
        /// Engagements are kept in insertion order; entries are only appended, so the constructor's
        /// engagement always stays at index 0.
        /// </summary>
        private List<PlayerEngagement> participations;

        // The internal variables that are created to improve the performance due to LINQ queries
        private string suggestionImageUrl;
        /// <summary>
        /// Undefined means "not resolved yet"; PrimaryLeague overwrites it on the first successful
        /// resolution.
        /// </summary>
        private Microsoft.AppEx.Sports.SportsEnums.League primaryLeague;
        /// <summary>
        /// Stays empty until PrimaryTeam builds a team id from the primary league's engagement.
        /// </summary>
        private string primaryTeam;

        public Player(string playerLocalId, string playerGlobalId, string name, string lastName, string teamGlobalId, Microsoft.AppEx.Sports.SportsEnums.League league)
        {
            this.playerGlobalId = playerGlobalId;
            this.name = name;
            // The last name is the only alternate name, and it is kept only when it has visible
            // characters.
            this.altNames = string.IsNullOrWhiteSpace(lastName) ? new string[0] : new string[] { lastName };
            this.primaryLeague = Microsoft.AppEx.Sports.SportsEnums.League.Undefined;
            this.primaryTeam = string.Empty;

            participations = new List<PlayerEngagement>();
            participations.Add(new PlayerEngagement() { League = league, TeamGlobalId = teamGlobalId, PlayerLocalId = playerLocalId });

            // The image URL is fixed from the constructor's league and local id; later
            // participations do not change it.
            this.suggestionImageUrl = ImageUrlConstructor.GetSearchEntityImageUrl(league, ImageType.Player, ImageSize.Small, playerLocalId);
        }

        public void AddParticipation(Microsoft.AppEx.Sports.SportsEnums.League league, string teamGlobalId, string playerLocalId)
        {
            // Only an exact duplicate of league, team and local id is skipped, so the same league
            // with a different team adds a new entry.
            if (!participations.Exists(p => { return p.League == league && p.TeamGlobalId == teamGlobalId && p.PlayerLocalId == playerLocalId; }))
            {
                participations.Add(new PlayerEngagement() { League = league, TeamGlobalId = teamGlobalId, PlayerLocalId = playerLocalId });
            }
        }

        public string Id
        {
            get
            {
                // The id has the form "Sport.PlayerGlobalId"; for example, Sport "Soccer" with
                // global id "42" gives "Soccer.Player42".
                return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}.{1}{2}", Sport, this.Type, this.playerGlobalId);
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
            get { return playerGlobalId; }
        }

        public string Type
        {
            get { return SearchableEntityType.Player.ToString(); }
        }

        public string Name
        {
            get { return name; }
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

                // Both attributes come from the first engagement, that is the constructor's, not
                // from the primary league.
                attributes.Add("localid", participations.ElementAt(0).PlayerLocalId.ToString());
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
                string teamName = string.Empty;
                // PrimaryTeam is built in the same "Sport.TeamGlobalId" shape as Team.Id, so the
                // Team index lookup can find the team; when nothing is found, the description is
                // the empty string.
                ISearchableEntity entity = SportsSearchDataset.Instance.GetEntity(PrimaryTeam, SearchableEntityType.Team.ToString());
                if (entity != null)
                {
                    teamName = ((Team)entity).Name;
                }
                return teamName;
            }
        }

        public Microsoft.AppEx.Sports.SportsEnums.League PrimaryLeague
        {
            get
            {
                // Undefined doubles as the "not computed" marker, so a player whose leagues match
                // nothing in the configuration is re-scanned on every call and stays Undefined.
                if (this.primaryLeague == Microsoft.AppEx.Sports.SportsEnums.League.Undefined)
                {
                    // A single engagement is taken directly. With several, the first league in the
                    // configured order that the player plays in wins; for example, configured
                    // order [A, B] with engagements added as B then A gives A.
                    if (participations.Count == 1)
                    {
                        this.primaryLeague = participations.ElementAt(0).League;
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

        private string PrimaryTeam
        {
            get
            {
                // The team id is computed once, and only when a primary league exists; otherwise
                // the empty string set by the constructor is returned.
                if (IsPrimaryLeagueValid() && string.IsNullOrEmpty(this.primaryTeam))
                {
                    Microsoft.AppEx.Sports.SportsEnums.League tempPrimaryLeague = this.PrimaryLeague;

                    // Find always succeeds here because the primary league was chosen from these
                    // engagements; when that league has several teams, the earliest-added one is
                    // used.
                    PlayerEngagement playerEngagement = participations.Find(p => { return p.League == tempPrimaryLeague; });

                    this.primaryTeam = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}.{1}{2}",
                                                       this.Sport, SearchableEntityType.Team.ToString(), playerEngagement.TeamGlobalId);
                }
                return this.primaryTeam;
            }
        }

        private bool IsPrimaryTeamValid()
        {
            return !string.IsNullOrEmpty(this.PrimaryTeam);
        }


        public bool DoesSatisfy(Filter filter)
        {
            // Keys match case-insensitively; "league" compares the primary league name and "team"
            // compares the primary team id, and both fail when that value is missing; other keys
            // go to the generic helper.
            switch (filter.Key.ToLowerInvariant())
            {
                case "league":
                    return IsPrimaryLeagueValid() && FilterHelper.DoesSatisfy(this.PrimaryLeague.ToString(), filter.Value, filter.Type);
                case "team":
                    return IsPrimaryTeamValid() && FilterHelper.DoesSatisfy(this.PrimaryTeam, filter.Value, filter.Type);
                default:
                    return FilterHelper.DoesSatisfy(this, filter);
            }
        }

        public bool DoesSatisfyRule(GrammarItemMatchRule rule)
        {
            // If no league, return FALSE
            if (!IsPrimaryLeagueValid()) return false;

            // When sub-rules exist, the primary league must also be present in the dataset's
            // League index, or the rule fails.
            ISearchableEntity league = SportsSearchDataset.Instance.GetEntity(this.PrimaryLeague.ToString(), SearchableEntityType.League.ToString());
            bool satisfyRule = true;

            // Without sub-rules, every player with a valid primary league passes.
            if (rule.SubRules != null && rule.SubRules.Count() > 0)
            {
                satisfyRule = league != null
                    && GrammarItemMatchRuleHelper.IsCurrentMarketIncluded(rule)
                    && SportsGrammarItemMatchRuleHelper.IsLeagueIncludedInRule(rule, ((League)league).Id);
            }
            return satisfyRule;
        }
    }
}
