/*
 * Requests a response and pulls out one URL. The constructor sets the market on the NetworkInfo
 * from the region before any request is made. ParseResponseString reads "Path" from the first
 * element of the JSON "urls" array and returns an empty string when "urls" is absent.
 */
using System.Threading.Tasks;
using ValmeTec.Phone.Common.Utils;
using Platform;
using Platform.Utilities;
using Newtonsoft.Json.Linq;

namespace ValmeTec.Phone.Common.Providers.BedrockProviders
{
    public sealed class SourcesUrlProvider : NetworkProvider
    {
        public SourcesUrlProvider(NetworkInfo info, string region) : base(info)
        {
            GlobalizationUtils.SetMarketToNetworkInfo(info, region);
        }

        public async Task<string> GetUrl(NetworkOptions networkOptions = NetworkOptions.None)
        {

            ResponseData response = await GetNetworkResponse(networkOptions);

            string url = response.DataObject as string;
            return url;
        }

        protected override object ParseResponseString(string data)
        {
            var urlsResponse = JObject.Parse(data);
            var urls = urlsResponse["urls"];
            
            string url = "";

            if (urls != null)
                url = (string)urls.First["Path"];

            return url;
        }
    }
}
