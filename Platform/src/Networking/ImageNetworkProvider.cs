namespace Platform.Networking
{
    using System.Collections.Concurrent;
    using System.Net.Http;

    /// <summary>
    /// A network data provider.
    /// </summary>
    internal class ImageNetworkProvider : NetworkProvider
    {
        /// <summary>
        /// Thread safe collection to keep track of current image requests
        /// </summary>
        static ExBlockingCollection<DataProviderRequest> imageOperations = new ExBlockingCollection<DataProviderRequest>(8);

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageNetworkProvider" /> class.
        /// </summary>
        public ImageNetworkProvider()
            : base()
        {
        }

        /// <summary>
        /// Takes one item out to free a slot after a request finishes. It must pair one-to-one with
        /// NetworkPreprocess, or slots leak or underflow.
        /// </summary>
        protected override void NetworkPostProcess(DataProviderRequest dataProviderRequest)
        {
            // The item removed is not necessarily this request. Only the count matters.
            imageOperations.Take();
        }

        protected override void NetworkPreprocess(DataProviderRequest dataProviderRequest)
        {
            // The collection is shared by all instances and created with 8 as its argument, which
            // the description takes as the cap on image loads at once.
            imageOperations.AddThreadSafe(dataProviderRequest);
        }
    }
}
