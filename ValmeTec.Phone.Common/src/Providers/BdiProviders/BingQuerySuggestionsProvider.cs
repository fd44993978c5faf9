/*
 * Fetches search query suggestions for a locale over the network and returns them as a list of
 * strings. Each call writes the locale and query into the instance's network URL parameters,
 * requests the response, parses it as a JSON array and takes the entries of its second element. A
 * missing or failed response, or any exception while parsing, gives null; exceptions are logged at
 * info level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValmeTec.Phone.Common.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Platform;

namespace ValmeTec.Phone.Common.Providers.BdiProviders
{
    public class BingQuerySuggestionsProvider : NetworkProvider, IQuerySuggestionsProvider<string>
    {
        private string locale;

        public BingQuerySuggestionsProvider(string locale) : base(new NetworkInfo("QuerySuggestions"))
        {
            this.locale = locale;
        }

        /// <summary>
        /// This constructor leaves locale null, so every request sends a null locale parameter.
        /// </summary>
        public BingQuerySuggestionsProvider(NetworkInfo info) : base(info)
        {
        }

        public async Task<List<string>> GetSuggestions(string query, NetworkOptions networkOptions = NetworkOptions.None)
        {
            List<string> result = new List<string>();
            try
            {
                // These parameters are overwritten on each call, so all calls on one instance
                // share the same info object.
                this.info.UrlParams["locale"] = this.locale;
                this.info.UrlParams["query"] = query;

                ResponseData responseData = await GetNetworkResponse(networkOptions);

                if (responseData != null && !responseData.ResponseFailed && responseData.DataString != null)
                {
                    JArray j = JArray.Parse(responseData.DataString);

                    // The second array element holds the suggestions: ["cat", ["cat food",
                    // "cats"]] yields "cat food" and "cats". An array with fewer than two elements
                    // throws, and the catch turns that into null.
                    JToken jsonForEach = j.ElementAt(1);

                    foreach (JToken jsonEach in jsonForEach)
                    {
                        result.Add(jsonEach.ToString());
                    }

                    return result;
                }

            }
            catch (Exception e)
            {
                this.classLogger.LogInfo(e.ToString());
            }

            return null;
        }
    }
}
