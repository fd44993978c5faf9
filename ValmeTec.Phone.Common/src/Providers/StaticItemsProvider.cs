/*
 * Wraps an item collection fixed at construction as an items provider, returning the same
 * collection in an already completed task on every call and ignoring the network options; the
 * non-generic subclass fixes the item type to IIdentifierModel.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.ViewModels;

namespace ValmeTec.Phone.Common.Providers
{
    public class StaticItemsProvider<TModel> : IItemsProvider<TModel>
    {
        private IEnumerable<TModel> items;

        public StaticItemsProvider(IEnumerable<TModel> items)
        {
            this.items = items;
        }

        public Task<IEnumerable<TModel>> GetItems(NetworkOptions networkOptions = NetworkOptions.None)
        {
            return Task.FromResult(this.items);
        }
    }

    public class StaticItemsProvider : StaticItemsProvider<IIdentifierModel>
    {
        public StaticItemsProvider(IEnumerable<IIdentifierModel> items) : base(items)
        {
        }
    }
}
