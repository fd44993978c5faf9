using System.Linq;
using System.Collections.Generic;
using Microsoft.SpeechService.Client.AppSearch.Algorithms;

namespace Microsoft.SpeechService.Client.AppSearch
{
    /// <summary>
    /// Represents a provider for entity suggestions.
    /// </summary>
    public sealed class EntitySuggestionProvider : IEntitySuggest
    {
        /// <summary>
        /// The search dataset.
        /// </summary>
        private ISearchDataset searchDataset;

        /// <summary>
        /// Constructs a new EntitySuggestProvider.
        /// </summary>
        /// <param name="searchDataset">The search dataser.</param>
        public EntitySuggestionProvider(ISearchDataset searchDataset)
        {
            this.searchDataset = searchDataset;
        }
        
        /// <summary>
        /// From IEntitySuggestProvider interface. Looks up given entities constrained to the dataset and the types.
        /// </summary>
        /// <param name="prefix">The prefix string to lookup.</param>
        /// <param name="entityType">The entity types to restrict the lookup.</param>
        /// <param name="filters">The collection of filters to filter entities</param>
        /// <returns>Matched entities.</returns>
        public IEnumerable<LookupResult> SuggestEntities(string prefix, string entityType, IEnumerable<Filter> filters)
        {
            // An empty prefix is allowed and still reaches the index lookup, but a null prefix or
            // a missing entity type returns no results.
            if (prefix == null || string.IsNullOrEmpty(entityType))
            {
                return Enumerable.Empty<LookupResult>();
            }

            // Normalize the prefix by removing punctuation
            string normalizedPrefix = WordBreaker.Instance.Normalize(prefix);

            // An entity type with no index gives an empty result, not an error.
            ISearchIndex searchIndex = searchDataset.GetEntityIndex(entityType);
            if (searchIndex != null)
            {
                // The lookup uses the normalized prefix, so indexed keys must be normalized the
                // same way for prefix matches to hit.
                return searchIndex.Lookup(normalizedPrefix, MatchType.Prefix, filters);
            }

            return Enumerable.Empty<LookupResult>();
        }
    }
}
