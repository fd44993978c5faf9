/*
 * Declares suggesting entities of one named type from a text prefix, narrowed by filters.
 */
namespace Microsoft.SpeechService.Client.AppSearch
{
    using System.Collections.Generic;

    public interface IEntitySuggest
    {
        IEnumerable<LookupResult> SuggestEntities(string prefix, string entityType, IEnumerable<Filter> filters);
    }
}
