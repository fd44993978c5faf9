/*
 * Declares an internal contract for fetching DataProviderResponse results asynchronously, checking
 * connectivity, and exchanging provider state as XML.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Platform.DataServices;

namespace Platform.Networking
{
    internal interface IDataProvider
    {
        Task<DataProviderResponse> GetProviderResponseAsync(DataProviderRequest dataProviderRequest, CancellationToken cancel = default(CancellationToken));
        /// <summary>
        /// Each longer overload adds parameters to the one before it. First come an ETag and a
        /// last-modified time, then a progress reporter, then waitBeforeRetry. Every overload takes
        /// an optional cancellation token.
        /// </summary>
        Task<DataProviderResponse> GetProviderResponseAsync(DataProviderRequest dataProviderRequest, string previousETag, DateTimeOffset? lastModifiedDateTimeOffset, CancellationToken cancel = default(CancellationToken));
        Task<DataProviderResponse> GetProviderResponseAsync(DataProviderRequest dataProviderRequest, IProgress<QueryServiceProgress> progress, string previousETag, DateTimeOffset? lastModifiedDateTimeOffset, CancellationToken cancel = default(CancellationToken));
        Task<DataProviderResponse> GetProviderResponseAsync(DataProviderRequest dataProviderRequest, IProgress<QueryServiceProgress> progress, string previousETag, DateTimeOffset? lastModifiedDateTimeOffset, int waitBeforeRetry, CancellationToken cancel = default(CancellationToken));
        /// <summary>
        /// IsConnected and HasGoodConnectivity are separate checks, so a provider can report being
        /// connected without good connectivity.
        /// </summary>
        bool IsConnected();
        bool HasGoodConnectivity();
        /// <summary>
        /// Serialize returns the provider's state as an XElement, and Deserialize accepts an
        /// XElement.
        /// </summary>
        XElement Serialize();
        void Deserialize(XElement element);
    }
}
