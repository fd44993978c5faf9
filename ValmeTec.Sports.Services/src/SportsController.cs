/*
 * Fetches sports data for a UI query and returns it as a WinRT asynchronous operation that reports
 * progress. Request and RequestV2 take the first backend query config, start a provider fetch, and
 * turn each progress report's cached response into a model through SportsDataModelFactory. On
 * completion, a cached result only gets its staleness refreshed, while a fresh one has its model
 * built. Request returns the bare DataObject. RequestV2 wraps it via
 * ResponseDataToSportsResponseData, which calls GetUrl, GetCacheId and GetCacheDefaultExpiry to
 * fill in the request URL and the remaining max age.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using ValmeTec.Phone.Common;
using ValmeTec.Sports.Services.Models;
using ValmeTec.Sports.Services.Storage;
using ValmeTec.Sports.Services.TypeDefs.Request;
using ValmeTec.Sports.Services.Utilities;
using Platform;
using Platform.Configuration;
using Platform.Configuration.Manifest;
using Platform.DataServices;
using Platform.Logging;
using Windows.Foundation;
using Cache = Platform.Configuration.Manifest.Cache;

namespace ValmeTec.Sports.Services
{
    public sealed class SportsController
    {
        /// <summary>
        /// Resolved once for the type and shared by all instances; only RequestV2 writes to it, for
        /// timing.
        /// </summary>
        private static readonly ILoggingService logger = ApplicationService.Container.Resolve<ILoggingService, Type>(typeof(SportsController));

        public SportsController()
        {
        }

        
        /// <summary>
        /// Only the first backend query shapes the URL. A null or empty list gives an empty string
        /// instead of a URL.
        /// </summary>
        public static string GetUrl(IUiQuery uiQuery)
        {
            var backendQueryList = uiQuery.BackendQueryList;
            if (backendQueryList == null || backendQueryList.Count == 0)
                return String.Empty;

            var queryParams = backendQueryList[0].ToDictionary();
            // The caller's query parameters are augmented with the configured middle-tier server
            // before the query service builds the URL.
            queryParams.Add("middleTierServer", SettingsManager.Instance.GetMiddleTierServer());
            var dataSource = backendQueryList[0].DataSourceName.ToString();
            var queryService = new QueryService(dataSource);
            var url = queryService.GetUrl(queryParams);

            // The scenario is always joined with "&", so a service URL "u" and scenario "S" yield
            // "u&uiScenario=S".
            return String.Format(CultureInfo.InvariantCulture, "{0}&uiScenario={1}", url, uiQuery.UiScenario);
        }

        /// <summary>
        /// Uses the same first-query rule as GetUrl. It returns an empty string when there are no
        /// backend queries, so GetCacheDefaultExpiry then finds no match.
        /// </summary>
        public static string GetCacheId(IUiQuery uiQuery)
        {
            var backendQueryList = uiQuery.BackendQueryList;
            if (backendQueryList == null || backendQueryList.Count == 0)
                return String.Empty;

            var dataSource = backendQueryList[0].DataSourceName.ToString();
            var queryService = new QueryService(dataSource);
            var cacheId = queryService.GetCacheID();

            return cacheId;
        }

        /// <summary>
        /// Scans the manifest caches in order and takes the first whose Id equals cacheId. If none
        /// matches, it returns 0.
        /// </summary>
        public static int GetCacheDefaultExpiry(string cacheId)
        {
            var caches = ConfigurationManager.Manifest.Caches;

            var maxAge = 0;
            foreach (var cache in caches)
            {
                if (cache.Id == cacheId)
                {
                    maxAge = cache.DefaultExpiry;
                    break;
                }
            }

            return maxAge;
        }

        /// <summary>
        /// Completes with the raw DataObject, or null when the query has no backend config.
        /// Progress reports carry the factory's model built from each cached response.
        /// </summary>
        public IAsyncOperationWithProgress<object, SportsServiceProgress> Request(IUiQuery uiQuery)
        {
            return AsyncInfo.Run<object, SportsServiceProgress>(async (cancellationToken, progress) =>
            {
                var task = Task.Run(async () =>
                {
                    Object dataModel = null;

                    SportsProvider sportsProvider = new SportsProvider();
                    var backendQueryConfig = uiQuery.BackendQueryList.FirstOrDefault<BackendQueryConfig>();
                    if (backendQueryConfig != null)
                    {
                        IAsyncOperationWithProgress<ResponseData, QueryServiceProgress> asyncOperation = sportsProvider.FetchBdiDataAsync(backendQueryConfig, 0, uiQuery.PassThroughResponse, uiQuery.BypassCache);
                        AsyncOperationProgressHandler<ResponseData, QueryServiceProgress> handler = (r, opProgress) =>
                        {
                            var result_OnProgress = new SportsServiceProgress(opProgress);
                            result_OnProgress.ModelResponse = SportsDataModelFactory.Create(uiQuery, opProgress.CachedResponse);
                            progress.Report(result_OnProgress);
                        };
                        asyncOperation.Progress = handler;

                        var response = await asyncOperation.AsTask(cancellationToken);

                        // A result counts as cached when it came from the cache, or when the
                        // server reported not-modified and the caller did not ask to bypass the
                        // cache.
                        var isCachedResponse = (response.IsCachedResponse || (response.ServerResponseNotModified && !uiQuery.BypassCache));

                        // A cached result already has its model, so only staleness is updated.
                        // Otherwise the factory builds the model into the response before
                        // DataObject is read below.
                        if (isCachedResponse)
                            SportsHelperFunctions.UpdateStalenessParametersForDM(response);
                        else
                            SportsDataModelFactory.Create(uiQuery, response);
                        dataModel = response.DataObject;
                    }

                    return dataModel;
                });
                // The token is checked once after the work starts. The fetch itself observes
                // cancellation through AsTask.
                cancellationToken.ThrowIfCancellationRequested();

                var result = await task;

                return result;
            });
        }

        /// <summary>
        /// Returns back a SportsResponseData. DataObject is the IDataModel
        /// </summary>
        /// <param name="uiQuery"></param>
        /// <returns></returns>
        private static SportsResponseData ResponseDataToSportsResponseData(ResponseData responseData, IUiQuery uiQuery)
        {
            // Copies the transport fields into a new SportsResponseData and then adds values
            // derived from the model and from cache configuration.
            var responseToReturn = new SportsResponseData();

            responseToReturn.DataObject = responseData.DataObject;
            responseToReturn.DataString = (responseData.DataString != null) ? responseData.DataString : string.Empty;
            responseToReturn.IsCachedResponse = responseData.IsCachedResponse;
            responseToReturn.IsStaleResponse = responseData.IsStaleResponse;
            responseToReturn.LastUpdateTime = responseData.LastUpdateTime;
            responseToReturn.ServerResponseNotModified = responseData.ServerResponseNotModified;
            responseToReturn.Etag = responseData.ResponseId;

            // When the server sent no response id, the model's hash code serves as the Etag unless
            // it still holds the default value.
            if (string.IsNullOrEmpty(responseData.ResponseId))
            {
                ISportsBaseDataModel dm = responseData.DataObject as ISportsBaseDataModel;
                if (dm != null && dm.HashCode != SportsStaticData.DefaultHashCode)
                {
                    responseToReturn.Etag = dm.HashCode.ToString();
                }
            }

            var cacheId = GetCacheId(uiQuery);
            var cacheDefaultExpiry = GetCacheDefaultExpiry(cacheId);
            // Remaining freshness in seconds is the cache's default expiry minus the response's
            // age against UTC now, truncated to whole seconds. For example, expiry 300 with an
            // update 120.7 seconds ago gives "180". An older response gives a negative value.
            responseToReturn.MaxAge = (cacheDefaultExpiry - (int)(DateTime.Now.ToUniversalTime() - responseData.LastUpdateTime).TotalSeconds).ToString(CultureInfo.CurrentCulture);
            responseToReturn.RequestUrl = SportsController.GetUrl(uiQuery);
            // Uses the same cached rule as Request, so consumers can tell that the payload did not
            // change.
            responseToReturn.ProgressResponseNotModified = (responseData.IsCachedResponse || (responseData.ServerResponseNotModified && !uiQuery.BypassCache));

                // At this point Platform should have already validated our response. However, the sports model/dm gets validated through
                // the XML Schema validation. Use that result in this case.
            if (uiQuery.PassThroughResponse && !String.IsNullOrEmpty(responseData.DataString))
            {
                // A pass-through request with a non-empty raw string is marked valid without
                // consulting any model.
                responseToReturn.IsValid = true;
            }
            else
            {
                // Otherwise a sports model, when present, overrides validity, staleness and last
                // update time with its own values. Any other DataObject leaves IsValid at its
                // default.
                if (responseData.DataObject != null)
                {
                    ISportsBaseDataModel dm = responseData.DataObject as ISportsBaseDataModel;
                    if (dm != null)
                    {
                        responseToReturn.IsValid = dm.IsValid;
                        responseToReturn.IsStaleResponse = dm.IsStaleResponse;
                        responseToReturn.LastUpdateTime = dm.LastUpdateTime;
                    }
                }
            }

            return responseToReturn;
        }
        /// <summary>
        /// Same fetch flow as Request, but both progress reports and the final result are
        /// SportsResponseData wrappers rather than bare models.
        /// </summary>
        public IAsyncOperationWithProgress<object, SportsServiceProgress> RequestV2(IUiQuery uiQuery)
        {
            return AsyncInfo.Run<object, SportsServiceProgress>(async (cancellationToken, progress) =>
            {
                var task = Task.Run(async () =>
                {
                    Stopwatch sw = new Stopwatch();
                    sw.Start();

                    Object returnObject = null;

                    SportsProvider sportsProvider = new SportsProvider();
                    var backendQueryConfig = uiQuery.BackendQueryList.FirstOrDefault<BackendQueryConfig>();
                    if (backendQueryConfig != null)
                    {
                        IAsyncOperationWithProgress<ResponseData, QueryServiceProgress> asyncOperation = sportsProvider.FetchBdiDataAsync(backendQueryConfig, 0, uiQuery.PassThroughResponse, uiQuery.BypassCache);
                        
                        asyncOperation.Progress = (r, opProgress) =>
                        {
                            var result_OnProgress = new SportsServiceProgress(opProgress);
                            SportsDataModelFactory.Create(uiQuery, opProgress.CachedResponse); // Fills in opProcess.CachedResponse.DataObject with the DM.
                            // The wrapper is built only after the factory call above has put the
                            // model into the cached response.
                            result_OnProgress.ModelResponse = SportsController.ResponseDataToSportsResponseData(opProgress.CachedResponse, uiQuery);
                            progress.Report(result_OnProgress);
                        };

                        var responseData = await asyncOperation.AsTask(cancellationToken);
                        
                        var isCachedResponse = (responseData.IsCachedResponse || (responseData.ServerResponseNotModified && !uiQuery.BypassCache));

                        // Unlike Request, a fresh response whose DataObject is already a sports
                        // model also gets only a staleness update. The factory runs only when no
                        // model exists yet.
                        if (isCachedResponse || responseData.DataObject as ISportsBaseDataModel != null)
                            SportsHelperFunctions.UpdateStalenessParametersForDM(responseData);
                        else
                            SportsDataModelFactory.Create(uiQuery, responseData);

                        returnObject = SportsController.ResponseDataToSportsResponseData(responseData, uiQuery);

                        sw.Stop();
                        // The logged time covers the fetch, model handling and conversion. It is
                        // logged only when a backend config was present.
                        SportsController.logger.LogPerf(String.Format("RequestV2 for {0} took {1} ms.", GetUrl(uiQuery), sw.ElapsedMilliseconds));
                    }

                    return returnObject;
                });
                // If cancellation was requested by now, this throws before the result is awaited.
                cancellationToken.ThrowIfCancellationRequested();

                var result = await task;

                return result;
            });
        }
    }
}
