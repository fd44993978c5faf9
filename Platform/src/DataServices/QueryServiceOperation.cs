using Microsoft.Telemetry;
using Newtonsoft.Json;
using Platform.Configuration;
using Platform.Diagnostics;
using Platform.Logging;
using Platform.Networking;
using Platform.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Platform.DataServices
{
    internal class QueryServiceOperation
    {
        static Platform.Diagnostics.LogCategory classLogger = new Platform.Diagnostics.LogCategory(typeof(QueryServiceOperation));
        private List<Encoding> encodings;

        public QueryServiceOperation()
        {
            encodings = new List<Encoding>();
            encodings.Add(Encoding.UTF8);
            encodings.Add(Encoding.Unicode); // This is UTF-16
        }

        public Task<ResponseData> DownloadDataAsync(QueryServiceTaskDescriptor taskDescriptor, IProgress<QueryServiceProgress> progress, CancellationToken cancel)
        {
            // The bundle task count is raised before the work starts, so the bundle shows pending
            // work at once. It is lowered when the task ends, also when the task throws.
            if (!string.IsNullOrWhiteSpace(taskDescriptor.BundleId))
            {
                BundleCache.AddOrIncrementBundleTasksCount(taskDescriptor.BundleId);
            }

            Task<ResponseData> task = Task.Run<ResponseData>(async () =>
            {
                classLogger.Write(DiagnosticLogLevel.Info, "Beginning asynchronous Query Service fetch object operation for URI: " + taskDescriptor.DataProviderRequest.Url);

                // The helper is disposed on every exit from the task, including exceptions thrown
                // by QueryServiceFailure.
                try
                {
                    using (AutoPendingRequestHelper autoPendingRequestHelper = new AutoPendingRequestHelper(taskDescriptor.DataProviderRequest))
                    {
                        // check the network connectivity
                        bool networkIsAvailable = taskDescriptor.DataProvider.IsConnected();

                        // Always check the cache (for action tokens such as dismiss AU, we still want to check the cache to see if ETag is available)
                        CacheResponse cachedResponseData = null;
                        if (taskDescriptor.dataCache != null && taskDescriptor.DataProviderRequest != null)
                        {
                            cachedResponseData = await this.GetCachedResponse(taskDescriptor.dataCache, taskDescriptor.DataProviderRequest, progress, cancel);
                        }

                        bool cachedDataFound = cachedResponseData != null;
                        // A network fetch is forced when a cached entry exists but is stale and
                        // allowed to refresh, or when its stored URL differs from the requested URL,
                        // ignoring case. With no cache entry this stays false, and refreshData picks
                        // that case up on its own.
                        bool getNetworkResponse = cachedDataFound && (cachedResponseData.IsStale && cachedResponseData.CanRefreshEntryBasedOnActiveStartTime || 0 != string.Compare(taskDescriptor.DataProviderRequest.Url, cachedResponseData.Entry.OriginalUri, StringComparison.OrdinalIgnoreCase));
                        bool refreshData = taskDescriptor.BypassCache || !cachedDataFound || getNetworkResponse;
                        bool fetchFromNetwork = networkIsAvailable && refreshData;

                        // Create a bool here for auto-refresh
                        bool suspendForAutoRefresh = taskDescriptor.DataProviderRequest.EnableAutoRefresh && !networkIsAvailable && refreshData;

                        // Bundled local data is tried only when the cache missed, and only if the
                        // device is offline or the manifest does not limit the first-run fallback to
                        // offline starts.
                        bool triedLocalCache = !cachedDataFound && (!networkIsAvailable || !ConfigurationManager.Manifest.EnableFREForOfflineOnly);
                        if (triedLocalCache && ConfigurationManager.Manifest.LocalProviderFREOnly)
                        {
                            // With LocalProviderFREOnly set, local data stays limited to the first
                            // run, so it is skipped once FREDone is true.
                            triedLocalCache = !Process.Instance.FREDone;
                        }

                        ResponseData networkResponseData = null;
                        bool localProviderResponseFound = false;
                        ResponseData localProviderResponse = null;

                        if (triedLocalCache)
                        {
                            classLogger.WriteInfoDelegate(() => { return string.Format(CultureInfo.InvariantCulture, "DownloadDataAsync: Getting local data for {0}", taskDescriptor.DataProviderRequest.Url); });

                            // Primary data is not in the cache. Check to see if this is a hard-offline start case and there may only be
                            // local data to feed the UI.
                            //
                            localProviderResponse = await this.GetAndReportLocalResponse(taskDescriptor, progress, cancel);
                            localProviderResponseFound = localProviderResponse != null;
                        }

                        // Local data counts as available only when it was actually tried and returned
                        // something. That keeps the failure below from firing on a hard-offline first
                        // run that local data can serve.
                        bool cachedDataAvailable = cachedDataFound || triedLocalCache && localProviderResponseFound;
                        if (!cachedDataAvailable)
                        {
                            ReportQueryServiceProgress(progress, QueryServiceStatusCode.CachedEntryNotFound, "no cache entry found");
                        }

                        // the clock is running down
                        if (suspendForAutoRefresh)
                        {
                            QueryServiceController.Instance.SuspendQueryServiceTask(taskDescriptor.DataProviderRequest, progress, cancel);

                            // try again
                            fetchFromNetwork = true;
                        }

                        if (fetchFromNetwork)
                        {
                            string previousETag = null;
                            DateTimeOffset? lastModifiedDateTimeOffset = null;

                            // build some HTTP conditional headers if there is a cache entry
                            if (cachedResponseData != null && cachedResponseData.Entry != null)
                            {
                                previousETag = cachedResponseData.Entry.ETag;
                                lastModifiedDateTimeOffset = cachedResponseData.Entry.ServerLastModifiedTime;
                            }

                            networkResponseData = await this.GetNetworkResponse(taskDescriptor, progress, cancel, cachedResponseData, previousETag, lastModifiedDateTimeOffset);
                        }

                        // QueryServiceFailure throws only when FailWithException is set and the task
                        // is not a prefetch. In every other case execution falls through and null is
                        // returned.
                        if (networkResponseData == null && !cachedDataAvailable)
                        {
                            classLogger.WriteQueryServiceFetchObjectAsyncStop(taskDescriptor.DataProviderRequest.Url);

                            // we need to fail
                            QueryServiceFailure(taskDescriptor, PlatformExceptionCode.NetworkFailureWithNoCachedData, null, cachedDataAvailable);
                        }

                        // Make sure we are able to stop the watch so even in the event of a cached-only read we are sure to stop it
                        //
                        classLogger.WriteQueryServiceFetchObjectAsyncStop(taskDescriptor.DataProviderRequest.Url);

                        ResponseData responseData = null;
                        // This is kept apart from responseData so that the bundle rewrite below runs
                        // only when the returned object is the transformed cache entry, not local
                        // data.
                        ResponseData cachedStaleData = null; // need to make sure this value gets returned in all paths so we can handle 304 case

                        if (networkResponseData != null)
                        {
                            responseData = networkResponseData;
                        }
                        else
                        {
                            if (cachedResponseData != null)
                            {
                                cachedStaleData = await this.TransformCachedResponse(cachedResponseData, taskDescriptor, progress, cancel, false);
                                if (cachedStaleData != null)
                                {
                                    responseData = cachedStaleData;
                                }
                            }

                            // Use the local data if there's nothing from the network and cache is null or stale
                            //
                            if (responseData == null && localProviderResponse != null)
                            {
                                responseData = localProviderResponse;
                            }
                        }

                        // Rewrite the entry served from a bundle cache with the data handed back.
                        if (!fetchFromNetwork && responseData != null && taskDescriptor.dataCache != null && taskDescriptor.dataCache.IsBundleCache() && responseData == cachedStaleData && cachedResponseData.Entry != null)
                        {
                            CacheEntry cacheEntry = cachedResponseData.Entry;

                            await taskDescriptor.dataCache.WriteCacheEntryAsync(cacheEntry.KeyString, cacheEntry.OriginalUri, responseData.DataByteArray, cacheEntry.ETag, cacheEntry.ServerLastModifiedTime, cacheEntry.ServerExpiryTime, cacheEntry.IsPrefetch, cacheEntry.IsImage);
                        }

                        // Every non-null response takes one response count, and every task gives back
                        // its task count in the finally below. CommitResponseDataChanges later releases
                        // the response count once ResponseDataDone fires.
                        // Subscribe to the response to ensure resource counts are updated correctly.
                        if (responseData != null)
                        {
                            BundleCache.AddOrIncrementBundleResponseCount(taskDescriptor.BundleId);
                            responseData.BundleId = taskDescriptor.BundleId;
                            // The handler is attached only to non-null responses, which are the only
                            // ones that take a response count.
                            responseData.ResponseDataDone += CommitResponseDataChanges;
                        }

                        return responseData;
                    }
                }
                finally
                {
                    BundleCache.DecrementBundleTasksCount(taskDescriptor.BundleId);
                }
            });

            return task;
        }

        private async Task<ResponseData> GetAndReportLocalResponse(QueryServiceTaskDescriptor taskDescriptor, IProgress<QueryServiceProgress> progress, CancellationToken cancel)
        {
            var localResponse = await this.GetLocalResponse(taskDescriptor, progress, cancel);
            var localProviderResponse = localResponse.Item2;
            if (localProviderResponse != null)
            {
                ReportQueryServiceProgress(progress, QueryServiceStatusCode.CachedEntryFound, "Local entry found", localProviderResponse);
            }

            return localProviderResponse;
        }

        /// <summary>
        /// Turns an entry already read from the cache into ResponseData and reports it as found. A
        /// transform failure deletes the entry so later fetches go to the network.
        /// </summary>
        private async Task<ResponseData> TransformCachedResponse(CacheResponse cacheResponse, QueryServiceTaskDescriptor taskDescriptor, IProgress<QueryServiceProgress> progress, CancellationToken cancel, bool wasNetworkOffline)
        {
            ResponseData responseData = null;

            // In local-URI mode the file path is returned even when no bytes were loaded.
            // Otherwise an empty or missing byte array is treated as no data.
            if (cacheResponse != null && (taskDescriptor.DataProviderRequest.ReturnLocalUri || (cacheResponse.ByteArray != null && cacheResponse.ByteArray.Length > 0)))
            {
                responseData = await this.ConvertCacheResponse(taskDescriptor, cacheResponse, progress, wasNetworkOffline);

                // The data transform may have changed, and the cached data is now stale. Delete it so subsequent fetches get new data.
                if (taskDescriptor.DataProviderRequest.DataTransformer != null && responseData == null)
                {
                    taskDescriptor.dataCache.DeleteCacheEntry(taskDescriptor.DataProviderRequest.RetrieveHash());
                    cacheResponse = null;
                }
            }

            if (responseData != null)
            {
                classLogger.WriteInfoDelegate(() => { return string.Format(CultureInfo.InvariantCulture, "Cache entry found for {0}", taskDescriptor.DataProviderRequest.Url); });

                ReportQueryServiceProgress(progress, QueryServiceStatusCode.CachedEntryFound, "Cache Entry Found", responseData);
            }

            return responseData;
        }

        /// <summary>
        /// Reads and converts the cache entry in one step. It returns the raw entry, which is null
        /// once deleted, alongside the converted data.
        /// </summary>
        private async Task<Tuple<CacheResponse, ResponseData>> GetAndReportCachedResponse(QueryServiceTaskDescriptor taskDescriptor, IProgress<QueryServiceProgress> progress, CancellationToken cancel, bool wasNetworkOffline)
        {
            CacheResponse cacheResponse = null;
            ResponseData responseData = null;

            if (taskDescriptor.dataCache != null)
            {
                cacheResponse = await this.GetCachedResponse(taskDescriptor.dataCache, taskDescriptor.DataProviderRequest, progress, cancel);

                if (cacheResponse != null && (taskDescriptor.DataProviderRequest.ReturnLocalUri || (cacheResponse.ByteArray != null && cacheResponse.ByteArray.Length > 0)))
                {
                    responseData = await this.ConvertCacheResponse(taskDescriptor, cacheResponse, progress, wasNetworkOffline);

                    // The data transform may have changed, and the cached data is now stale. Delete it so subsequent fetches get new data.
                    if (taskDescriptor.DataProviderRequest.DataTransformer != null && responseData == null)
                    {
                        taskDescriptor.dataCache.DeleteCacheEntry(taskDescriptor.DataProviderRequest.RetrieveHash());
                        cacheResponse = null;
                    }
                }

                if (responseData != null)
                {
                    classLogger.WriteInfoDelegate(() => { return string.Format(CultureInfo.InvariantCulture, "Cache entry found for {0}", taskDescriptor.DataProviderRequest.Url); });

                    ReportQueryServiceProgress(progress, QueryServiceStatusCode.CachedEntryFound, "Cache Entry Found", responseData);
                }
            }

            return new Tuple<CacheResponse, ResponseData>(cacheResponse, responseData);
        }

        private async Task<CacheResponse> GetCachedResponse(ICache dataCache, DataProviderRequest dataProviderRequest, IProgress<QueryServiceProgress> progress, CancellationToken cancel)
        {
            ReportQueryServiceProgress(progress, QueryServiceStatusCode.CheckingCache, "Checking cache");

            // This cast assumes every cache handed in implements ILocalDataCache. Any other cache
            // raises InvalidCastException.
            CacheResponse cacheResponse = await ((ILocalDataCache)dataCache).ReadCacheEntryAsync(dataProviderRequest.RetrieveHash(), dataProviderRequest.ReturnLocalUri, cancel);

            return cacheResponse;
        }

        /// <summary>
        /// Returns null when the entry has no bytes and local-URI mode is off, or when the
        /// transform fails. In both cases callers fall back to other sources.
        /// </summary>
        private async Task<ResponseData> ConvertCacheResponse(QueryServiceTaskDescriptor taskDescriptor, CacheResponse cacheResponse, IProgress<QueryServiceProgress> progress, bool wasNetworkOffline)
        {
            // If we got an entry, send back the byte[] to its user now, and also populate ResponseData.DataString if possible
            // 
            ResponseData responseData = null;

            if (cacheResponse != null)
            {
                // Set the returned LocalUri in the responseData
                // NOTE: No need for data transformation, because this path will only be taken for bundles created by an App that operated
                // in LocalUriReturned Mode
                if (taskDescriptor.DataProviderRequest.ReturnLocalUri)
                {
                    responseData = new ResponseData();
                    // The result is the entry's folder URI and file name joined by a slash, for
                    // example a folder URI ending in "/cache" and a file "a1" give ".../cache/a1".
                    responseData.DataString = cacheResponse.Entry.CacheFolder.FolderUri + "/" + cacheResponse.Entry.FileName;
                }
                else
                {
                    if (cacheResponse.ByteArray != null && cacheResponse.ByteArray.Length > 0)
                    {
                        // Graceful degradation when transform encounters errors (particularly in bundle clients).
                        // If offline and the transformer requires online services, pretend there is no data.
                        // TransformData() should return null and this method then looks for stale data.
                        responseData = this.GetTransformedData(taskDescriptor, cacheResponse.ByteArray, progress, true, InputSource.Cache);
                        if (responseData == null)
                        {
                            return null;
                        }

                        // In instances where we are transforming a request to a DataString, we should opt out of byte caching/copying.
                        // this is to avoid cases where a user modifies the configuration to append static data to the result in TrasformData.
                        // In this case if we just return the raw bytes we would end up losing the data we appended.
                        // If there is not a transform, we don't care about this and would just prefer to return the byte array only.
                        if (taskDescriptor.DataProviderRequest.DataTransformer == null)
                        {
                            responseData.DataByteArray = cacheResponse.ByteArray;
                        }

                        responseData.IsCachedResponse = true;
                        responseData.IsStaleResponse = cacheResponse.IsStale;
                        responseData.LastUpdateTime = cacheResponse.Entry.UpdateTime;
                        responseData.WasNetworkOffline = wasNetworkOffline;
                        responseData.ResponseId = cacheResponse.Entry.FileName;

                        if (taskDescriptor.IsImage)
                        {
                            // Images get a separate MemoryStream over the same cached bytes, while
                            // DataString still holds the text decoding made by GetTransformedData.
                            responseData.Stream = WriteBytesToStream(cacheResponse.ByteArray);
                            responseData.ContentType = QueryServiceOperation.GetImageContentType(taskDescriptor.DataProviderRequest.Url);
                        }
                    }
                }
            }

            return responseData;
        }

        /// <summary>
        /// Decodes bytes to text. It first picks the first listed encoding whose BOM starts the
        /// data, then falls back to UTF-8. In extended mode it then honours a non-UTF-8 encoding
        /// named in an XML declaration within the first 100 characters.
        /// </summary>
        private string GetDataString(byte[] byteArray, bool doExtendedMatch)
        {
            string dataString = null;
            bool encodingFound = false;

            int extendedScanSize = 100; // Number of characters to scan for encoding string, only used in extended mode

            // Look for encoding string 
            foreach (Encoding encoding in this.encodings)
            {
                // UTF-8 is tested before UTF-16 LE, so a buffer opening with the UTF-8 BOM never
                // reaches the UTF-16 check.
                dataString = QueryServiceOperation.GetStringFromEncoding(encoding, byteArray);
                if (dataString != null)
                {
                    encodingFound = true;
                    break;
                }
            }

            if (!encodingFound)
            {
                // Try UTF8 without encoding
                dataString = Encoding.UTF8.GetString(byteArray, 0, byteArray.Length);

                // This is the extended search for XML
                if (doExtendedMatch)
                {
                    // If it is an XML blob, read the encoding from the xml declaration.
                    // The normal DataAggregator flow with this service requires a DataString.
                    string encodingString = null;

                    // The unescaped "?" makes "<" optional and the "." matches any character. So
                    // this matches from the first "?xml" through the next ">".
                    string xmlDeclarationPattern = @"<?xml.*?>";

                    Regex xmlDeclarationRegEx = new Regex(xmlDeclarationPattern, RegexOptions.IgnoreCase);
                    // Only a prefix is scanned. A declaration beginning past character 100 of the
                    // UTF-8 decoding is ignored, and shorter data is scanned whole.
                    int count = Math.Min(extendedScanSize, dataString.Length);
                    string scannedString = dataString.Substring(0, count);
                    for (var match = xmlDeclarationRegEx.Match(scannedString); match.Success && !encodingFound; match = match.NextMatch())
                    {
                        for (int i = 0; i < match.Groups.Count; i++)
                        {
                            var xmlElement = match.Groups[i].Value;
                            var encodingRegExPattern = @"encoding=[""|']([^""]*)[""']";

                            Regex encodingRegEx = new Regex(encodingRegExPattern, RegexOptions.IgnoreCase);

                            var encodingMatch = encodingRegEx.Match(xmlElement);
                            if (encodingMatch.Success && encodingMatch.Groups.Count > 1)
                            {
                                // skip everything, but this is the second match in match.Groups
                                encodingString = encodingMatch.Groups[1].Value;

                                // Encoding.GetEncoding throws ArgumentException for a name it does
                                // not know. Nothing here catches it, so it reaches the transform's
                                // catch as a transform failure.
                                Encoding encoding = Encoding.GetEncoding(encodingString);
                                // A declared UTF-8 is skipped because the UTF-8 decoding above
                                // already holds the result.
                                if (encoding != null && string.Compare(encoding.WebName, "utf-8", StringComparison.OrdinalIgnoreCase) != 0)
                                {
                                    // The declared encoding is kept only if its preamble is at the
                                    // start of the bytes. For encodings with an empty preamble
                                    // this always succeeds.
                                    var extendedDataString = QueryServiceOperation.GetStringFromEncoding(encoding, byteArray);
                                    if (extendedDataString != null)
                                    {
                                        dataString = extendedDataString;
                                        encodingFound = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return dataString;
        }

        /// <summary>
        /// Returns null unless the data starts with the encoding's preamble. The preamble bytes are
        /// left out of the decoded string. An encoding with an empty preamble matches any data,
        /// including an empty array.
        /// </summary>
        private static string GetStringFromEncoding(Encoding encoding, byte[] byteArray)
        {
            string convertedData = null;

            int startIndex = 0;
            int byteArrayLength = byteArray.Length;
            byte[] preamble = encoding.GetPreamble();
            int preambleLength = preamble.Length;

            // A buffer shorter than the preamble cannot carry it, and this check keeps the loop
            // below in range.
            if (byteArrayLength >= preambleLength)
            {
                // See if the encoding matches the data's encoding preamble 
                bool thisMatch = true;
                for (int i = 0; i < preambleLength; i++)
                {
                    if (byteArray[i] != preamble[i])
                    {
                        thisMatch = false;
                        break;
                    }
                }

                // get the string if we found the matching encoding
                if (thisMatch)
                {
                    // For example, 5 bytes with a 3-byte UTF-8 BOM decode bytes 3 to 4, a count of
                    // 2.
                    convertedData = encoding.GetString(byteArray, startIndex + preambleLength, byteArrayLength - preambleLength);

                    classLogger.WriteInfoDelegate(() => { return string.Format(CultureInfo.InvariantCulture, "Encoding type found to be >>>>> {0}", encoding.WebName); });
                }
            }

            return convertedData;
        }

        /// <summary>
        /// Must run exactly once per GetNetworkResponse call. It balances the increment of the
        /// active count there, and prefetches are left out on both sides.
        /// </summary>
        private static void RemovePendingNetworkTask(QueryServiceTaskDescriptor taskDescriptor)
        {
            // decrement the active network requests count
            //
            if (!taskDescriptor.IsPrefetchOperation)
            {
                Interlocked.Decrement(ref QueryServiceController.Instance.activeFetchRequestsCount);
            }

            QueryServiceController.Instance.HandleNetworkFetchCompleteEvent(taskDescriptor);
        }

        private async Task<ResponseData> GetNetworkResponse(QueryServiceTaskDescriptor taskDescriptor, IProgress<QueryServiceProgress> progress, CancellationToken cancel, CacheResponse cachedResponseData, string previousETag, DateTimeOffset? lastModifiedDateTimeOffset)
        {
            ReportQueryServiceProgress(progress, QueryServiceStatusCode.AttemptingNetworkFetch, "Attempting network fetch");

            // handle provider response from network
            DataProviderResponse networkProviderResponse = null;
            ResponseData networkResponseData = null;

            // increment the active network requests count
            //
            if (!taskDescriptor.IsPrefetchOperation)
            {
                Interlocked.Increment(ref QueryServiceController.Instance.activeFetchRequestsCount);
            }

            try
            {
                // get the complete response, including etag, etc., and status code
                //
                networkProviderResponse = await this.GetNetworkProviderResponse(taskDescriptor, progress, previousETag, lastModifiedDateTimeOffset, cancel, cachedResponseData != null);
            }
            catch (PlatformException pe)
            {
                classLogger.WriteQueryServiceFetchObjectAsyncStop(taskDescriptor.DataProviderRequest.Url);

                if (!taskDescriptor.IsPrefetchOperation)
                {
                    // Rethrowing the caught object resets its stack trace. Prefetch failures are
                    // swallowed and leave networkProviderResponse null.
                    throw pe;
                }
            }
            catch (WebException we)
            {
                classLogger.WriteQueryServiceFetchObjectAsyncStop(taskDescriptor.DataProviderRequest.Url);

                // Transport errors throw only when there is no cached entry. Otherwise the method
                // returns null and the caller falls back to the cached data.
                QueryServiceFailure(taskDescriptor, PlatformExceptionCode.NetworkFailureWithNoCachedData, we, cachedResponseData != null);
            }
            catch (HttpRequestException hre)
            {
                classLogger.WriteQueryServiceFetchObjectAsyncStop(taskDescriptor.DataProviderRequest.Url);

                QueryServiceFailure(taskDescriptor, PlatformExceptionCode.NetworkFailureWithNoCachedData, hre, cachedResponseData != null);
            }
            catch (TaskCanceledException tce)
            {
                classLogger.WriteQueryServiceFetchObjectAsyncStop(taskDescriptor.DataProviderRequest.Url);
                QueryServiceFailure(taskDescriptor, PlatformExceptionCode.NetworkTimeout, tce, cachedResponseData != null);
            }
            finally
            {
                // This is to remove the network task when handling a new NotFound case, or a failed
                // answer dropped in favour of the cache entry, because we do not process the networkProviderResponse
                if (networkProviderResponse == null)
                {
                    QueryServiceOperation.RemovePendingNetworkTask(taskDescriptor);
                }
            }

            // initiate all of the response processing, including populating response.DataString or response.DataByteArray, subject to the DataProviderResponseType
            //
            if (networkProviderResponse != null)
            {
                string etagFromResponse = DataServiceUtilities.GetETagFromResponseHeaders(networkProviderResponse.ResponseHeaders);
                DateTimeOffset? lastModifiedDateTimeOffsetFromResponse = DataServiceUtilities.GetLastModifiedHeader(networkProviderResponse.ContentHeaders);

                // Fetch the 'Expires' header value from the network
                DateTimeOffset? expiryTimeFromResponse = (taskDescriptor.HonorServerExpiryTime) ? DataServiceUtilities.GetExpiryTimeFromResponseHeaders(networkProviderResponse.ResponseHeaders) : null;

                CacheEntry cacheEntry = null;

                try
                {
                    // handle the case where there was new data received
                    //
                    if (networkProviderResponse.StatusCode != HttpStatusCode.NotModified && networkProviderResponse.ByteArray != null && networkProviderResponse.ByteArray.Length > 0)
                    {
                        if (taskDescriptor.DataProviderRequest.ReturnLocalUri)
                        {
                            networkResponseData = new ResponseData();
                            networkResponseData.ResponseFailed = false;
                        }
                        else if (!taskDescriptor.IsImage)
                        {
                            networkResponseData = this.GetTransformedData(taskDescriptor, networkProviderResponse.ByteArray, progress, cachedResponseData != null, InputSource.Network);
                            if (networkResponseData == null)
                            {
                                FlightRecorder.LogContentError(LogLevel.High, taskDescriptor.DataProviderRequest.DestUri.AbsoluteUri, "data_transform_failed.", (int)networkProviderResponse.StatusCode, string.Empty, TimeSpan.Zero);
                            }
                        }
                        else
                        {
                            MemoryStream stream = WriteBytesToStream(networkProviderResponse.ByteArray);
                            networkResponseData = new ResponseData { WasNetworkOffline = false, Stream = stream };

                            networkResponseData.ContentType = QueryServiceOperation.GetImageContentType(taskDescriptor.DataProviderRequest.Url);
                        }

                        // Save the data, only when networkResponseData is not already set to ResponseFailed
                        //
                        if (taskDescriptor.dataCache != null && networkResponseData != null && !networkResponseData.ResponseFailed)
                        {
                            // Queued responses go to an in-memory queue instead of the cache.
                            // cacheEntry stays null, so LastUpdateTime is set to the current UTC time.
                            if (!taskDescriptor.QueueResponseInMemory)
                            {
                                cacheEntry = await taskDescriptor.dataCache.WriteCacheEntryAsync(taskDescriptor.DataProviderRequest.RetrieveHash(), taskDescriptor.DataProviderRequest.Url, networkProviderResponse.ByteArray, etagFromResponse, lastModifiedDateTimeOffsetFromResponse, expiryTimeFromResponse, taskDescriptor.IsPrefetchOperation, taskDescriptor.IsImage, cancel);
                            }
                            else
                            {
                                networkResponseData.ResponseId = QueryServiceResponseQueue.Instance.AddToResponseQueue(taskDescriptor.dataCache, taskDescriptor.DataProviderRequest.RetrieveHash(), taskDescriptor.DataProviderRequest.Url, networkProviderResponse.ByteArray, etagFromResponse, lastModifiedDateTimeOffsetFromResponse, expiryTimeFromResponse, taskDescriptor.IsPrefetchOperation, taskDescriptor.IsImage);
                            }
                        }

                        if (networkResponseData != null)
                        {
                            networkResponseData.IsCachedResponse = false;
                            networkResponseData.IsStaleResponse = false;
                            networkResponseData.LastUpdateTime = (cacheEntry == null) ? DateTimeOffset.Now.ToUniversalTime() : cacheEntry.UpdateTime;
                        }
                    }
                    else if (networkProviderResponse.StatusCode == HttpStatusCode.NotModified && cachedResponseData != null)
                    {
                        // handle the case where data was 304'ed
                        ResponseData cachedStaleData = await this.TransformCachedResponse(cachedResponseData, taskDescriptor, progress, cancel, false);
                        if (cachedStaleData != null)
                        {
                            networkResponseData = cachedStaleData;

                            // update the metadata to be current -- this will cause the cache entry to be current and the date updated, so don't get data
                            // from network again until its' expired again
                            //
                            networkResponseData.ServerResponseNotModified = true;
                            // Refreshes the stored validators and expiry so the entry counts as fresh
                            // again, and takes the new update time from the refreshed entry.
                            cacheEntry = taskDescriptor.dataCache.MakeCacheEntryCurrent(taskDescriptor.DataProviderRequest.RetrieveHash(), etagFromResponse, lastModifiedDateTimeOffsetFromResponse, expiryTimeFromResponse);
                            networkResponseData.LastUpdateTime = cacheEntry.UpdateTime;
                            networkResponseData.IsCachedResponse = false; // updated
                            networkResponseData.IsStaleResponse = false;
                        }
                    }

                    if (cacheEntry != null)
                    {
                        if (taskDescriptor.DataProviderRequest.ReturnLocalUri)
                        {
                            // In local-URI mode the caller gets the cache file path in place of the
                            // bytes.
                            networkResponseData.DataString = cacheEntry.CacheFolder.FolderUri + "/" + cacheEntry.FileName;
                            networkResponseData.DataByteArray = null;
                        }
                        else
                        {
                            networkResponseData.ResponseId = cacheEntry.FileName;
                        }
                    }
                }
                finally
                {
                    // decrement the active network requests count
                    //
                    QueryServiceOperation.RemovePendingNetworkTask(taskDescriptor);
                }
            }

            return networkResponseData;
        }

        private async Task<DataProviderResponse> GetNetworkProviderResponse(QueryServiceTaskDescriptor taskDescriptor, IProgress<QueryServiceProgress> progress, string previousETag, DateTimeOffset? lastModifiedDateTimeOffset, CancellationToken cancel, bool cachedDataAvailable)
        {
            DataProviderResponse dataProviderResponse = null;

            // Get the actual data from the data provider.
            //
            int suspensionTimeRemaining = 0;
            // Time already spent suspended only counts from the second attempt on.
            if (taskDescriptor.DataProviderRequest.SuspendedClock.ElapsedMilliseconds > 0 && taskDescriptor.DataProviderRequest.CurrentAttempt > 1)
            {
                // RetryDelay is in seconds and SuspensionTime in milliseconds. For example,
                // RetryDelay 5 and 2000 ms spent give 3000 ms still to wait.
                suspensionTimeRemaining = ConfigurationManager.Manifest.Networking.RetryDelay * 1000 - taskDescriptor.DataProviderRequest.SuspensionTime;
            }

            dataProviderResponse = await taskDescriptor.DataProvider.GetProviderResponseAsync(taskDescriptor.DataProviderRequest, progress, previousETag, lastModifiedDateTimeOffset, suspensionTimeRemaining, cancel);

            if (dataProviderResponse != null)
            {
                // Check the status code. When nothing is cached, the response is still sent back in event of a bad HTTP status code.
                // When a cache entry exists, null is returned instead, so the caller answers from the cache entry and the
                // error body is neither handed back nor written over that entry.
                //
                if (!dataProviderResponse.IsSuccessStatusCode && dataProviderResponse.StatusCode != HttpStatusCode.NotModified)
                {
                    // A 403 with this header raises a UI event before the failure, so the event
                    // fires even when the failure then throws.
                    if (dataProviderResponse.StatusCode == HttpStatusCode.Forbidden && dataProviderResponse.ContainsResponseHeaderKey("X-AppEx-AS"))
                    {
                        Process.RaisePlatformUIEvent("http_status_403_error", new PlatformUIEvent { Message = taskDescriptor.DataProviderRequest.Url });
                        QueryServiceFailure(taskDescriptor, PlatformExceptionCode.NetworkFailure403HttpStatusCode, null, cachedDataAvailable);
                    }
                    else
                    {
                        QueryServiceFailure(taskDescriptor, PlatformExceptionCode.NetworkFailureBadHttpStatusCode, null, cachedDataAvailable);
                    }

                    if (cachedDataAvailable)
                    {
                        return null;
                    }
                }
                else if (dataProviderResponse.ContainsResponseHeader("X-AppEx", "badid"))
                {
                    // Raise BadId event.
                    var requestUri = new Uri(taskDescriptor.DataProviderRequest.Url);
                    var requestHost = requestUri.Host;
                    // The BadId event is raised only for hosts in the configured BadIdHeaderHosts
                    // list.
                    if (IsBadIdHost(requestHost))
                    {
                        Process.RaisePlatformUIEvent("http_response_badid", new PlatformUIEvent { Message = taskDescriptor.DataProviderRequest.Url });
                    }

                }
                else if (dataProviderResponse.ContainsResponseHeader("X-AppEx", "nocache"))
                {
                    QueryServiceFailure(taskDescriptor, PlatformExceptionCode.NetworkFailureBadHttpStatusCode, null, cachedDataAvailable);

                    // As for a bad status, a body sent with nocache is not used when a cache entry
                    // exists. A 304 carries no body and still refreshes the entry as before.
                    if (cachedDataAvailable && dataProviderResponse.StatusCode != HttpStatusCode.NotModified)
                    {
                        return null;
                    }
                }
            }

            return dataProviderResponse;
        }

        /// <summary>
        /// First-run fallback. It uses a file packaged with the app when LocalDataFile is set, and
        /// otherwise a local cache bundle named by CacheId.
        /// </summary>
        private async Task<Tuple<CacheResponse, ResponseData>> GetLocalResponse(QueryServiceTaskDescriptor taskDescriptor, IProgress<QueryServiceProgress> progress, CancellationToken cancel)
        {
            // Fallback to local data for first run experience
            ResponseData localData = null;

            CacheResponse cacheResponse = null;

            if (!string.IsNullOrEmpty(taskDescriptor.LocalDataFile))
            {
                if (taskDescriptor.DataProviderRequest.ReturnLocalUri)
                {
                    // Send back package relative path if it's requested
                    localData = new ResponseData();
                    localData.DataString = "ms-appx:///" + taskDescriptor.LocalDataFile.Replace("\\", "/");
                }
                else
                {
                    LocalDataProvider localDataProvider = new LocalDataProvider(taskDescriptor.LocalDataFile);

                    DataProviderResponse dataProviderResponse = await localDataProvider.GetProviderResponseAsync(taskDescriptor.DataProviderRequest, cancel);
                    if (!DataProviderResponse.IsNullOrEmpty(dataProviderResponse))
                    {
                        if (!taskDescriptor.IsImage)
                        {
                            // Passing false as cachedDataAvailable lets a transform failure throw
                            // when FailWithException is set and the task is not a prefetch.
                            localData = this.GetTransformedData(taskDescriptor, dataProviderResponse.ByteArray, progress, false, InputSource.Local);
                        }
                        else
                        {
                            localData = new ResponseData();
                        }

                        // Without a transformer, the raw bytes are handed back as well.
                        if (taskDescriptor.DataProviderRequest.DataTransformer == null)
                        {
                            // If the transform failed without throwing, localData is null here.
                            localData.DataByteArray = dataProviderResponse.ByteArray;
                        }

                        if (taskDescriptor.IsImage)
                        {
                            localData.Stream = WriteBytesToStream(dataProviderResponse.ByteArray);
                            localData.ContentType = QueryServiceOperation.GetImageContentType(taskDescriptor.DataProviderRequest.Url);
                        }

                        localData.LastUpdateTime = GetLocalDataFileDisplayTime();
                    }
                }
            }
            else if (!string.IsNullOrEmpty(taskDescriptor.CacheId))
            {
                LocalDataCache dataCache = await CacheManager.Instance.GetLocalCacheByIdAsync(taskDescriptor.CacheId);

                // make sure this is a local cache bundle
                //
                if (dataCache != null && dataCache.GetCacheMetadataFolder() != null)
                {
                    cacheResponse = await dataCache.ReadCacheEntryAsync(taskDescriptor.DataProviderRequest.RetrieveHash(), taskDescriptor.DataProviderRequest.ReturnLocalUri, cancel);
                    if (cacheResponse != null)
                    {
                        localData = await this.ConvertCacheResponse(taskDescriptor, cacheResponse, progress, true);
                    }
                }
            }

            if (localData != null)
            {
                // NOTE: Experiences consumer query service pipeline to present pivot bar search. 
                // They want the local data to be displayed as cached data and treat it as fresh cached data.
                localData.IsCachedResponse = false;
                localData.IsStaleResponse = false;

                localData.IsLocalResponse = true;
            }

            return new Tuple<CacheResponse, ResponseData>(cacheResponse, localData);
        }

        /// <summary>
        /// Local data shows the configured CannedDataDate, read as UTC when no offset is given. If
        /// that value is missing or cannot be parsed, the current UTC time is used.
        /// </summary>
        private static DateTimeOffset GetLocalDataFileDisplayTime()
        {
            var timeString = ConfigurationManager.Custom.GetString("CannedDataDate");

            var timeParserSucceeded = true;
            DateTimeOffset localFileTimestamp = default(DateTimeOffset);

            // If doesn't have the correct form, use current timeStamp
            if (string.IsNullOrEmpty(timeString) ||
                !DateTimeOffset.TryParse(timeString, null, DateTimeStyles.AssumeUniversal, out localFileTimestamp))
            {
                timeParserSucceeded = false;
            }

            return (timeParserSucceeded) ? localFileTimestamp : DateTimeOffset.Now.ToUniversalTime();
        }


        private ResponseData GetTransformedData(QueryServiceTaskDescriptor taskDescriptor,
            byte[] byteArray,
            IProgress<QueryServiceProgress> progress,
            bool cachedDataAvailable,
            InputSource source)
        {
            var networkResponseData = new ResponseData();
            // Empty or null bytes skip the transformer and go straight to decoding.
            if (taskDescriptor.DataProviderRequest.DataTransformer != null && byteArray != null && byteArray.Length > 0)
            {
                QueryServiceOperation.ReportQueryServiceProgress(progress, QueryServiceStatusCode.TransformingData, "transforming data");

                classLogger.Write(DiagnosticLogLevel.Info, "Beginning data transformation.");
                try
                {
                    // Transformers that work on the raw bytes get them directly; all others get a DataString.
                    var dataObjectTransformer = taskDescriptor.DataProviderRequest.DataTransformer as IDataObjectTransformer;
                    if (dataObjectTransformer != null)
                    {
                        TransformerData td = new TransformerData() { ByteArray = byteArray, Source = source };
                        // Raw-byte transformers get the bytes without any decoding, and DataString
                        // is left as they set it.
                        networkResponseData = dataObjectTransformer.Transform(td);
                    }
                    else
                    {
                        string dataString = this.GetDataString(byteArray, taskDescriptor.UseExtendedEncoding);

                        using (PerfCounter perf = new PerfCounter())
                        {
                            networkResponseData = taskDescriptor.DataProviderRequest.DataTransformer.TransformData(dataString);
                            classLogger.Write(DiagnosticLogLevel.Performance, "DataTranformation Time for {0} is {1} ms.", taskDescriptor.DataProviderRequest.Url, perf.GetElapsedMilliseconds);
                        }

                        // The decoded text overwrites whatever DataString the transformer set. If
                        // the transformer returns null, this line throws and the catch below
                        // handles it as a transform failure.
                        networkResponseData.DataString = dataString;
                    }
                }
                catch (Exception e)
                {
                    // The failure may throw, depending on cachedDataAvailable. When it returns, a
                    // null result tells callers the transform failed.
                    QueryServiceFailure(taskDescriptor, PlatformExceptionCode.AppDataTranformFailed, e, cachedDataAvailable);
                    networkResponseData = null;
                }
                finally
                {
                    classLogger.Write(DiagnosticLogLevel.Info, "Finished data transformation.");

                }
            }
            else
            {
                // The decoder needs a non-null array. A null array throws here, outside any catch.
                networkResponseData.DataString = this.GetDataString(byteArray, taskDescriptor.UseExtendedEncoding);
            }

            return networkResponseData;
        }


        /// <summary>
        /// Report query service status back to caller.
        /// </summary>
        /// <param name="progressHandler">An IProgress implementation to which to report the status.</param>
        /// <param name="progressStatus">Status to report.</param>
        /// <param name="progressMessage">Status detail.</param>
        internal static void ReportQueryServiceProgress(IProgress<QueryServiceProgress> progressHandler, QueryServiceStatusCode progressStatus, string progressMessage, ResponseData response = null)
        {
            if (progressHandler != null)
            {
                progressHandler.Report(new QueryServiceProgress { StatusCode = progressStatus, Message = progressMessage, CachedResponse = response });
            }
        }

        private static MemoryStream WriteBytesToStream(byte[] data)
        {
            return new MemoryStream(data);

        }
        private async Task<Tuple<MemoryStream, string>> CreateStreamFromFile(string cacheKey, ICache dataCache)
        {
            CacheResponse cacheResponse = await ((ILocalDataCache)dataCache).ReadCacheEntryAsync(cacheKey);

            MemoryStream stream = null;
            if (cacheResponse != null)
            {
                stream = WriteBytesToStream(cacheResponse.ByteArray);
            }

            return new Tuple<MemoryStream, string>(stream, String.Empty);
        }


        /// <summary>
        /// Always logs the failure. It throws only when no cached data backs the request, the
        /// caller asked for exceptions and the task is not a prefetch.
        /// </summary>
        private static void QueryServiceFailure(QueryServiceTaskDescriptor taskDescriptor, PlatformExceptionCode exceptionCode, Exception innerException, bool isCachedDataAvailable)
        {
            classLogger.WriteErrorDelegate(() =>
            {
                return string.Format(CultureInfo.InvariantCulture, "QueryServiceFailure: code = {0}, url = {1} stackTrace = {2}", exceptionCode, taskDescriptor.DataProviderRequest.Url, innerException == null ? "null" : innerException.StackTrace);
            });

            // If there is no cached data and the caller asked for fail with exception, throw exception.
            // One reason we want to do this is because some applications throw an exception about the 
            // data, so if we do not get data it looks better if we force the exception so we have
            // the right experience.
            //
            if (!isCachedDataAvailable && taskDescriptor.FailWithException && !taskDescriptor.IsPrefetchOperation)
            {
                throw new PlatformException(exceptionCode, innerException);
            }
        }

        /// <summary>
        /// A configured host matches either exactly or as a parent domain. For example,
        /// "example.com" or ".example.com" both match "a.example.com" and "example.com", but not
        /// "badexample.com".
        /// </summary>
        private static bool IsBadIdHost(string responseHost)
        {
            ListConfigurationItem hostList = ConfigurationManager.Custom.GetList("BadIdHeaderHosts");
            foreach (StringConfigurationItem hostItem in hostList)
            {
                if (hostItem.Value.Length > 0)
                {
                    string hostPattern = hostItem.Value.StartsWith(".", StringComparison.Ordinal) ? hostItem.Value : '.' + hostItem.Value;
                    string hostName = hostPattern.Substring(1);
                    if (hostName.Equals(responseHost, StringComparison.OrdinalIgnoreCase) ||
                        (responseHost.EndsWith(hostPattern, StringComparison.OrdinalIgnoreCase)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only favicon URLs get a content type. Everything else gets an empty string.
        /// </summary>
        private static string GetImageContentType(string url)
        {
            string contentType = string.Empty;

            if (url.EndsWith("favicon.ico", StringComparison.OrdinalIgnoreCase))
            {
                contentType = "image/x-icon";
            }

            return contentType;
        }

        /// <summary>
        /// Called when a response is finished. It releases the bundle response count taken in
        /// DownloadDataAsync, and for a non-empty token it counts the prefetch as failed or
        /// completed.
        /// </summary>
        internal static void CommitResponseDataChanges(object sender, ResponseDataDoneEventArgs responseEventArgs)
        {
            if (!string.IsNullOrWhiteSpace(responseEventArgs.BundleId))
            {
                BundleCache.DecrementBundleResponseCount(responseEventArgs.BundleId);
            }

            if (!string.IsNullOrWhiteSpace(responseEventArgs.Token))
            {
                if (responseEventArgs.ResponseFailed)
                {
                    QueryServiceController.Instance.IncrementPrefetchFailedCount(responseEventArgs.Token);
                }
                else
                {
                    QueryServiceController.Instance.IncrementPrefetchCompletedCount(responseEventArgs.Token);
                }
            }
        }
    }
}
