/*
 * Builds a fixed number of fake TModel instances, 15 by default. Each one is filled by cached
 * mocking metadata for the type, and the list comes back as a completed task; networkOptions is
 * ignored.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ValmeTec.Phone.Common.Utils;

namespace ValmeTec.Phone.Common.Providers
{
    public class MockItemsProvider<TModel> : IItemsProvider<TModel>
    {
        private int count;

        public MockItemsProvider()
            : this(15)
        {
        }

        public MockItemsProvider(int count)
        {
            this.count = count;
        }

        public Task<IEnumerable<TModel>> GetItems(NetworkOptions networkOptions = NetworkOptions.None)
        {
            IList<TModel> instances = new List<TModel>();

            // A count of zero or less gives an empty list.
            for (int i = 0; i < this.count; i++)
            {
                // Requires a public parameterless constructor; otherwise Activator throws.
                TModel instance = (TModel)Activator.CreateInstance(typeof(TModel));

                Common.Mock.TypeMockingMetadata typeMockingMetadata = Common.Mock.MockMetacache.Instance.GetOrCreate(typeof(TModel));
                typeMockingMetadata.MockAllProperties(instance);

                instances.Add(instance);
            }

            return Task.FromResult((IEnumerable<TModel>)instances);
        }
    }
}
