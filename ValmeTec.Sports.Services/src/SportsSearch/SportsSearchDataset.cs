using System.Collections.Generic;
using ValmeTec.Sports.Services.Utilities;
using ValmeTec.Sports.Services.SportsSearch.SearchableEntities;
using Microsoft.SpeechService.Client.AppSearch;

namespace ValmeTec.Sports.Services.SportsSearch
{
    /// <summary>
    /// Sports search dataset
    /// </summary>
    public sealed class SportsSearchDataset : ISearchDataset
    {
        /// <summary>
        /// One search index per entity type, keyed by the type name; every read and swap of an
        /// index is done under lockObjForDictionary.
        /// </summary>
        private IDictionary<string, ISearchIndex> entityDictionary;
        private IList<string> orderedEntityTypes;
        private IList<ISearchableEntity> matchCandidates;
        private ISearchIndex grammarSearchIndex;
        private AppSearchGrammarResponse grammar;
        private object lockObjForDictionary = new object();

        // private constructor
        private SportsSearchDataset()
        {
            // Initialize the ordered entity types
            orderedEntityTypes = new List<string>();
            // Leagues come before teams and players in this order.
            this.orderedEntityTypes.Add(SearchableEntityType.League.ToString());
            this.orderedEntityTypes.Add(SearchableEntityType.Team.ToString());
            this.orderedEntityTypes.Add(SearchableEntityType.Player.ToString());

            // Empty indexes are set up so lookups return nothing instead of null before the market
            // data is loaded.
            InitDictionary();
        }

        /// <summary>
        /// Gets SportsSearchDataset instance
        /// </summary>
        public static SportsSearchDataset Instance
        {
            get { return SportsSearchDataset.instance; }
        }

        /// <summary>
        /// Gets grammarSearchIndex
        /// </summary>
        public ISearchIndex GrammarMatchIndex
        {
            get { return grammarSearchIndex; }
        }

        /// <summary>
        /// Gets grammar
        /// </summary>
        public AppSearchGrammarResponse Grammar
        {
            get { return grammar; }
        }

        /// <summary>
        /// Gets orderedEntityTypes
        /// </summary>
        public IList<string> OrderedEntityTypes
        {
            get { return orderedEntityTypes; }
        }

        /// <summary>
        /// Initializes the Dictionary
        /// </summary>
        private void InitDictionary()
        {            
            //Init the dict for other entity type
            this.entityDictionary = new Dictionary<string, ISearchIndex>();

            IList<ISearchableEntity> eventList = new List<ISearchableEntity>();
            this.entityDictionary.Add(SearchableEntityType.League.ToString(), new SearchIndex(eventList));

            IList<ISearchableEntity> poiList = new List<ISearchableEntity>();
            this.entityDictionary.Add(SearchableEntityType.Team.ToString(), new SearchIndex(poiList));

            IList<ISearchableEntity> userList = new List<ISearchableEntity>();
            this.entityDictionary.Add(SearchableEntityType.Player.ToString(), new SearchIndex(userList));
        }

        /// <summary>
        /// Initialize the Leagues and Grammar within the current market.
        /// </summary>
        /// <param name="leagues">Contains the Leagues of current market.</param>
        /// <param name="grammar">Contains the grammar of current market.</param>
        public void InitializeLeaguesAndGrammar(IList<ISearchableEntity> leagues, AppSearchGrammarResponse grammar)
        {
            lock (lockObjForDictionary)
            {
                if (this.entityDictionary.ContainsKey(SearchableEntityType.League.ToString()))
                {
                    // The index is replaced as a whole, so a lookup already in progress keeps
                    // using the old one.
                    this.entityDictionary[SearchableEntityType.League.ToString()] = new SearchIndex(leagues);
                }
                else
                {
                    this.entityDictionary.Add(SearchableEntityType.League.ToString(), new SearchIndex(leagues));
                }
            }

            // The grammar and its match index are set outside the lock, so a reader can briefly
            // see the new leagues with the old grammar.
            this.grammar = grammar;
            // Match candidates are built from the grammar, so this must come after the grammar is
            // stored.
            this.matchCandidates = SearchGrammarHelper.CreateMatchCandidates(this.grammar);
            this.grammarSearchIndex = new SearchIndex(this.matchCandidates, false);
        }

        /// <summary>
        /// Initialize the Teams within the current market.
        /// </summary>
        /// <param name="teams">Contains the Teams of current market.</param>
        public void InitializeTeams(IList<ISearchableEntity> teams)
        {
            lock (lockObjForDictionary)
            {
                if (this.entityDictionary.ContainsKey(SearchableEntityType.Team.ToString()))
                {
                    this.entityDictionary[SearchableEntityType.Team.ToString()] = new SearchIndex(teams);
                }
                else
                {
                    this.entityDictionary.Add(SearchableEntityType.Team.ToString(), new SearchIndex(teams));
                }
            }
        }

        /// <summary>
        /// Initialize the Players within the current market.
        /// </summary>
        /// <param name="players">Contains the Players of current market.</param>
        public void InitializePlayers(IList<ISearchableEntity> players)
        {
            lock (lockObjForDictionary)
            {
                if (this.entityDictionary.ContainsKey(SearchableEntityType.Player.ToString()))
                {
                    this.entityDictionary[SearchableEntityType.Player.ToString()] = new SearchIndex(players);
                }
                else
                {
                    this.entityDictionary.Add(SearchableEntityType.Player.ToString(), new SearchIndex(players));
                }
            }
        }

        /// <summary>
        /// Get the index for specified entity type.
        /// </summary>
        /// <param name="entityType">Entity type.</param>
        /// <returns>The index.</returns>
        public ISearchIndex GetEntityIndex(string entityType)
        {
            lock (lockObjForDictionary)
            {
                // A null, empty or unknown type gives null.
                if (!string.IsNullOrEmpty(entityType) && entityDictionary.ContainsKey(entityType))
                {
                    return entityDictionary[entityType];
                }
            }

            return null;
        }

        /// <summary>
        /// Get full entity detail from SportsSearchDataSet.
        /// </summary>
        /// <param name="id">The id of the entity</param>
        /// <param name="entityType">The type of the entity</param>
        /// <returns>The entity, or null if it is not found.</returns>
        public ISearchableEntity GetEntity(string id, string entityType)
        {
            ISearchableEntity entity = null;
            ISearchIndex index = GetEntityIndex(entityType);
            if (index != null)
            {
                // Lookup is by entity Id, such as "Soccer.Team123" for a team.
                entity = index.Lookup(id);
            }

            return entity;
        }

        /// <summary>
        /// The only instance of SportsSearchDataset
        /// </summary>
        private static SportsSearchDataset instance = new SportsSearchDataset();
    }
}
