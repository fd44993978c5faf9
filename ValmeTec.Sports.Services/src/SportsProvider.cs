/*
 * Downloads sports data through the platform QueryService for a backend query config and returns
 * the transformed ResponseData as a Windows Runtime async operation with progress.
 * FetchDataModelResponse passes only the first config of its list to FetchBdiDataAsync.
 * FetchBdiDataAsync builds the parameters, picks the transformer and the cache and encoding
 * options, downloads, and logs the duration. A download failure becomes a ResponseData with
 * ResponseFailed set, unless swallowing is turned off; then the exception reaches the awaiting
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.AppEx.Sports.SportsEnums;
using ValmeTec.Sports.Services.Storage;
using ValmeTec.Sports.Services.TypeDefs.Request;
using Platform;
using Platform.DataServices;
using Platform.Logging;
using AsyncInfo = System.Runtime.InteropServices.WindowsRuntime.AsyncInfo;
namespace ValmeTec.Sports.Services
{
    public sealed class SportsProvider
    {
        /// <summary>
        /// Resolved once for the type from the shared container; it is used only for the timing log
        /// after a completed download.
        /// </summary>
        private static readonly ILoggingService logger = ValmeTec.Phone.Common.ApplicationService.Container.Resolve<ILoggingService, Type>(typeof(SportsProvider));
        public SportsProvider()
        {
        }

        /// <summary>
        /// Defaults swallowDataLayerException to true, so download errors come back as a failed
        /// ResponseData instead of a thrown exception.
        /// </summary>
        public Windows.Foundation.IAsyncOperationWithProgress<object, Platform.DataServices.QueryServiceProgress> FetchDataModelResponse(System.Collections.Generic.IList<BackendQueryConfig> backendScenarioList, bool passThroughResponse, bool bypassCache)
        {
            return FetchDataModelResponse(backendScenarioList, passThroughResponse, bypassCache, true);
        }

        public Windows.Foundation.IAsyncOperationWithProgress<object, Platform.DataServices.QueryServiceProgress> FetchDataModelResponse(System.Collections.Generic.IList<BackendQueryConfig> backendScenarioList, bool passThroughResponse, bool bypassCache, bool swallowDataLayerException)
        {
            return AsyncInfo.Run<object, QueryServiceProgress>(async (cancellationToken, progress) =>
            {
                object data = null;
                // Only the first config is fetched and any others are ignored; an empty list
                // yields null data, and a null list makes FirstOrDefault throw
                // ArgumentNullException.
                var backendQuery = backendScenarioList.FirstOrDefault();
                if (backendQuery != null)
                {
                    var op = FetchBdiDataAsync(backendQuery, delay: 0, passThroughResponse: passThroughResponse, bypassCache: bypassCache, swallowDataLayerException: swallowDataLayerException);
                    // Forwards every report from the inner operation to this operation's progress.
                    op.Progress = (_, opProgress) => progress.Report(opProgress);
                    var responseData = await op.AsTask(cancellationToken);
                    data = responseData;
                }
                // Even after the fetch finished, a cancellation requested in the meantime turns
                // the result into an OperationCanceledException.
                cancellationToken.ThrowIfCancellationRequested();
                return data;
            });
        }
        public Windows.Foundation.IAsyncOperationWithProgress<Platform.ResponseData, Platform.DataServices.QueryServiceProgress> FetchBdiDataAsync(BackendQueryConfig backendQuery, int delay, bool passThroughResponse, bool bypassCache)
        {
            return FetchBdiDataAsync(backendQuery, delay, passThroughResponse, bypassCache, true);
        }

        public Windows.Foundation.IAsyncOperationWithProgress<Platform.ResponseData, Platform.DataServices.QueryServiceProgress> FetchBdiDataAsync(BackendQueryConfig backendQuery, int delay, bool passThroughResponse, bool bypassCache, bool swallowDataLayerException)
        {
            return AsyncInfo.Run<ResponseData, QueryServiceProgress>( async (cancellationToken, progress) =>
            {
                var parameters = backendQuery.ToDictionary();

                // This is a settings parameter which can be used to change middle tier server from settings.
                parameters.Add("middleTierServer", SettingsManager.Instance.GetMiddleTierServer());

                var dataManagerName = backendQuery.DataSourceName.ToString();
                var queryService = new QueryService(dataManagerName);

                object response = null;
                var resultResponse = new ResponseData();
                // Both names refer to the same dictionary, so the service receives identical
                // parameters in both roles.
                var queryString = parameters;
                var optionalQueryString = parameters;

                SportsDataTransformer transformer = null;
                Windows.Foundation.IAsyncOperationWithProgress<ResponseData, QueryServiceProgress> operation = null;
                // CountryCheck requests pass a null transformer to DownloadDataAsync. Every other
                // scenario gets a SportsDataTransformer built from the query's league, its service
                // and the pass-through flag.
                if (backendQuery.ScenarioName != BackendScenarioName.CountryCheck)
                {
                    transformer = new SportsDataTransformer(backendQuery.LeagueName, backendQuery.ServiceName, passThroughResponse);
                }

                QueryServiceOptions queryOptions = null;
                // Only an explicit true selects the extended-encoding options, which also set
                // NetworkTimeoutInSeconds to 0; both branches carry the caller's BypassCache
                // choice.
                if (backendQuery.UseExtendedEncoding == true)
                {
                    queryOptions = new QueryServiceOptions
                    {
                        NetworkTimeoutInSeconds = 0,
                        BypassCache = bypassCache,
                        UseExtendedEncoding = true
                    };
                }
                else
                {
                    queryOptions = new QueryServiceOptions
                    {
                        BypassCache = bypassCache
                    };
                }

                // The stopwatch spans from the start of the download to its completion, and the
                // time is logged only when the await succeeds.
                Stopwatch watch = new Stopwatch();
                watch.Start();

                operation = queryService.DownloadDataAsync(queryString, optionalQueryString, transformer, queryOptions);
                var url = queryService.GetUrl(queryString);

                // Only cached-entry reports, which carry the cached response as a sub-result, reach
                // the caller; all other status codes are dropped.
                operation.Progress = (_, opProgress) =>
                {
                    if (opProgress.StatusCode == QueryServiceStatusCode.CachedEntryFound)
                    {
                        progress.Report(opProgress);
                    }
                };

                try
                {
                    response = await operation.AsTask(cancellationToken);
                    watch.Stop();
                    logger.LogPerf("DownloadDataAsync for " + url + " finished in " + watch.ElapsedMilliseconds + " ms.");

                    // A result that is not a ResponseData becomes null here rather than throwing.
                    resultResponse = response as ResponseData;
                }
                catch (Exception exception)
                {
                    PlatformExceptionCode errorCode;
                    Enum.TryParse(exception.Message, out errorCode);

                    // With swallowing on, the caller gets the ResponseData created above, whose
                    // only set state is ResponseFailed = true.
                    resultResponse.ResponseFailed = true;
                    if (!swallowDataLayerException)
                    {
                        throw exception;
                    }
                }
                // Cancellation is checked again after a completed download or a swallowed failure,
                // so a request cancelled by this point throws instead of returning.
                cancellationToken.ThrowIfCancellationRequested();
                return resultResponse;
            });
        }
    }
}
