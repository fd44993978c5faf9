namespace Platform.Networking
{
    using Microsoft.Telemetry;
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading;

    /// <summary>
    /// Http Filter Handler. 
    /// </summary>
    internal class FilterHandler : MessageProcessingHandler
    {
        /// <summary>
        /// Start times are keyed by absolute URI. Two requests in flight to the same URI share one
        /// entry, and the later start overwrites the earlier one.
        /// </summary>
        private Dictionary<string, DateTimeOffset> startTimes;
        private object startTimesLock;

        private HashSet<int> ignorableErrorCodesForInstrumentation;

        /// <summary>
        /// This holds the last request seen by this handler. It is the fallback URI when a response
        /// carries no request, so under concurrency it may name another request.
        /// </summary>
        private Uri reqUri;

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterHandler"/> class.
        /// </summary>
        /// <param name="innerHandler">The inner handler.</param>
        /// <param name="errorCodes">List of error codes that is not worthy to log.</param>
        public FilterHandler(HttpMessageHandler innerHandler, HashSet<int> errorCodes)
            : base(innerHandler)
        {
            this.startTimes = new Dictionary<string, DateTimeOffset>();
            this.startTimesLock = new object();
            this.ignorableErrorCodesForInstrumentation = errorCodes;
        }

        /// <summary>
        /// Processes the HTTP request message.
        /// </summary>
        /// <param name="request">The HTTP request message.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The HTTP request message.</returns>
        protected override HttpRequestMessage ProcessRequest(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            this.reqUri = request.RequestUri;
            lock (this.startTimesLock)
            {
                // The lock guards the shared dictionary, because the handler can process requests
                // at the same time.
                this.startTimes[this.reqUri.AbsoluteUri] = DateTimeOffset.UtcNow;
            }

            return request;
        }

        /// <summary>
        /// Processes the HTTP response message.
        /// </summary>
        /// <param name="response">The HTTP response message.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The HTTP response message.</returns>
        protected override HttpResponseMessage ProcessResponse(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            // The URI is taken from the response's own request when possible, and the shared field
            // is used only as a fallback.
            Uri requestUri = (response.RequestMessage != null && response.RequestMessage.RequestUri != null) ? response.RequestMessage.RequestUri : this.reqUri;
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                lock (this.startTimesLock)
                {
                    DateTimeOffset requestStartTime;
                    // Only 200 responses remove their entry. Other statuses, including 304, leave
                    // the start time in the dictionary.
                    if (this.startTimes.TryGetValue(requestUri.AbsoluteUri, out requestStartTime))
                    {
                        this.startTimes.Remove(requestUri.AbsoluteUri);
                    }
                }
            }
            else if (response.StatusCode != System.Net.HttpStatusCode.NotModified)
            {
                // There is requirement from Content team. They don't want the real time notification when 404/403 happen. 
                // If response code is in the ignorableErrorCodesForInstrumentation list, it is not needed to be instrumented.
                if (!this.ignorableErrorCodesForInstrumentation.Contains((int)response.StatusCode))
                {
                    // The reason phrase is passed both as the message and as the detail argument.
                    FlightRecorder.LogContentError(LogLevel.Light, requestUri.AbsoluteUri, response.ReasonPhrase, (int)response.StatusCode, response.ReasonPhrase);
                }
            }

            return response;
        }
    }
}
