/*
 * Supplies a HeroModel without any network call: a new instance is filled by Mocker.Mock and
 * returned, and the network options argument is ignored.
 */
using System.Threading.Tasks;
using ValmeTec.Phone.Common.Mock;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Utils;

namespace ValmeTec.Phone.Common.Providers.BedrockProviders
{
    public sealed class MockHeroProvider : IModelProvider<HeroModel>
    {
        public async Task<HeroModel> GetModel(NetworkOptions networkOptions = NetworkOptions.None)
        {
            var model = new HeroModel();

            Mocker.Mock(model);

            return model;
        }
    }
}
