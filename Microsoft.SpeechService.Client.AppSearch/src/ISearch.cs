/*
 * Declares a search component that receives its dataset through Initialize and answers text
 * queries narrowed by filters.
 */
namespace Microsoft.SpeechService.Client.AppSearch
{
    using System.Collections.Generic;

    public interface ISearch
    {
        void Initialize(ISearchDataset searchDataset);

        IEnumerable<SearchResult> Search(string query, IEnumerable<Filter> filters);
    }
}
