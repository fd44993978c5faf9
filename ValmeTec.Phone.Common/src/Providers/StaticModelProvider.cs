/*
 * Wraps a model fixed at construction as a model provider, returning it in an already completed
 * task each time and ignoring the network options.
 */
using System.Threading.Tasks;
using ValmeTec.Phone.Common.Utils;

namespace ValmeTec.Phone.Common.Providers
{
    public class StaticModelProvider<TModel> : IModelProvider<TModel>
    {
        private TModel model;

        public StaticModelProvider(TModel model)
        {
            this.model = model;
        }

        public Task<TModel> GetModel(NetworkOptions networkOptions = NetworkOptions.None)
        {
            return Task.FromResult<TModel>(this.model);
        }
    }
}
