namespace ValmeTec.Phone.Common.Providers
{
    using System;
    using System.Threading.Tasks;
    using Platform;
    using Platform.Logging;
    using ValmeTec.Phone.Common.Utils;
    using System.Runtime.ExceptionServices;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Network provider. Base for other providers, providing common functionality.
    /// This base class is not thread-safe at this point (unless described otherwise).
    /// </summary>
    public class NetworkProvider : IDataTransform
    {
        protected ILoggingService classLogger;

        protected NetworkInfo info;

        /// <summary>
        /// The logger is resolved for the runtime type, so log entries name the derived provider.
        /// </summary>
        public NetworkProvider(NetworkInfo info)
        {
            this.info = info;
            this.classLogger = ApplicationService.Container.Resolve<ILoggingService, Type>(this.GetType());
        }


        /// <summary>
        /// Gets feed response
        /// </summary>
        /// <returns>Response data, or null upon failure</returns>
        public async Task<ResponseData> GetNetworkResponse(NetworkOptions networkOptions = NetworkOptions.None)
        {
            try
            {
                // Set on the shared options on every call, so a bypass request does not carry over
                // to the next plain call.
                this.info.QueryServiceOptions.BypassCache = (networkOptions == NetworkOptions.BypassCache);

                // A DataTransformer on the NetworkInfo takes precedence; otherwise this provider's
                // TransformData parses the response.
                var responseData = await this.info.QueryService.DownloadDataAsync(
                    this.info.UrlParams,
                    this.info.PayloadParams,
                    this.info.DataTransformer ?? this,
                    this.info.QueryServiceOptions);

                return responseData;
            }
            catch (Exception e)
            {
                this.classLogger.LogInfo(e.ToString());
            }

            return null;
        }

        /// <summary>
        /// Receives JSON data from network provider, and transforms it into an object for further processing
        /// </summary>
        /// <param name="data">JSON string containing feed</param>
        /// <returns>Data object or null</returns>
        public ResponseData TransformData(string data)
        {
            // A null payload or a null parse result yields a ResponseData with ResponseFailed set
            // rather than null.
            ResponseData responseData = new ResponseData();
            if (data != null)
            {
                object dataObject = ParseResponseString(data);
                if (dataObject != null)
                {
                    responseData.DataObject = dataObject;
                    return responseData;
                }
            }
            responseData.ResponseFailed = true;
            return responseData;
        }

        /// <summary>
        /// Converts JSON string into some object
        /// </summary>
        /// <param name="data">JSON string containing feed</param>
        /// <returns>Some object or null</returns>
        protected virtual object ParseResponseString(string data)
        {
            // The default keeps the raw string, so only a null payload counts as a failure.
            return data;
        }

        /// <summary>
        /// Gets market
        /// </summary>
        /// <returns>Market string or null</returns>
        public virtual string GetMarket()
        {
            string retVal = null;
            // The lowercase "market" key wins when both spellings are present.
            if (this.info.UrlParams.ContainsKey("market"))
            {
                retVal = this.info.UrlParams["market"];
            }
            else if (this.info.UrlParams.ContainsKey("Market"))
            {
                retVal = this.info.UrlParams["Market"];
            }

            return retVal;
        }
    }
}
