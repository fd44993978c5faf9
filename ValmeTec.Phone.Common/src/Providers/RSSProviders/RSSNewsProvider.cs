/*
 * Fetches an RSS or Atom feed through the network provider base and turns the response text into
 * entity models: the constructor sets the feed address as the url parameter, GetItems awaits the
 * base response, and ParseResponseString supplies the XML parsing step.
 */
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ValmeTec.Phone.Common.Providers.RSSProviders
{
    public class RSSNewsProvider : NetworkProvider, IItemsProvider<EntityModel>
    {
        public RSSNewsProvider(NetworkInfo info, string query) : base(info)
        {
            this.info.UrlParams["url"] = query;
            this.info.QueryServiceOptions.UseExtendedEncoding = true;
        }

        public async Task<IEnumerable<EntityModel>> GetItems(NetworkOptions networkOptions = NetworkOptions.None)
        {
            var response = await GetNetworkResponse(networkOptions);
            // Yields null both when there is no response and when its data object is not an
            // IEnumerable<EntityModel>.
            return response == null ? null : response.DataObject as IEnumerable<EntityModel>;
        }

        protected override object ParseResponseString(string data)
        {
            XDocument xmlDocument = XDocument.Parse(data);
            return RSSParser.ParseRSS(xmlDocument);
        }
    }
}
