/*
 * Declares producing search suggestions from a text prefix, narrowed by filters.
 */
namespace Microsoft.SpeechService.Client.AppSearch
{
    using System.Collections.Generic;

    public interface ISuggest
    {
        IEnumerable<SearchSuggestion> Suggest(string prefix, IEnumerable<Filter> filters);
    }
}
