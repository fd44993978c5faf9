/*
 * Returns the same three fixed suggestions for any query without touching the network. Each call
 * builds a new list, and the task completes immediately.
 */
namespace ValmeTec.Phone.Common.Providers.BdiProviders
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using ValmeTec.Phone.Common.Utils;
    using Platform;

    /// <summary>
    /// Mock provider for Bing query suggestions service
    /// </summary>
    public class MockQuerySuggestionsProvider : IQuerySuggestionsProvider<string>
    {
        public async Task<List<string>> GetSuggestions(string query, NetworkOptions networkOptions = NetworkOptions.None)
        {
            var queryData = new List<string>();
            queryData.Add("Microsoft");
            queryData.Add("Microsoft Corporation");
            queryData.Add("MSFT");

            return queryData;
        }
    }
}
