/*
 * Returns an empty AdInformation whose lists are all null; the object itself is never null, and
 * the network options are ignored.
 */
namespace ValmeTec.Phone.Common.Providers
{
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;
    using Models;
    using Platform;

    public class MockAdProvider : IAdProvider
    {
        public async Task<AdInformation> GetAdDataAsync(Utils.NetworkOptions networkOptions = Utils.NetworkOptions.None)
        {
            var adInformation = new AdInformation();
            return adInformation;
        }
    }
}
