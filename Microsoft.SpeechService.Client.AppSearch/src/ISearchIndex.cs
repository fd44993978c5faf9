/*
 * Declares an index built from a list of entities and queried either by entity id or by text, with
 * prefix or exact matching and optional filters.
 */
namespace Microsoft.SpeechService.Client.AppSearch
{
    using System.Collections.Generic;

    public interface ISearchIndex
    {
        void Initialize(IList<ISearchableEntity> entities);

        ISearchableEntity Lookup(string id);

        IEnumerable<LookupResult> Lookup(string query, MatchType matchType);

        IEnumerable<LookupResult> Lookup(string query, MatchType matchType, IEnumerable<Filter> filters);
    }
}
