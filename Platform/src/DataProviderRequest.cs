/*
 * Describes one outgoing data request and keeps concurrent requests for the same data from running
 * at once. Each request builds a cache key and hashes it once. WaitForDuplicate and
 * ReleaseDuplicates share a static map from that hash to a single-slot semaphore, so a second
 * request with the same hash blocks until the first one releases. The two calls must come in that
 * order, which AutoPendingRequestHelper arranges by waiting in its constructor and releasing in
 * Dispose.
 */
namespace Platform
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using Platform.DataServices;

    internal class DataProviderRequest
    {
        private static Dictionary<string, PendingRequest> pendingRequests = new Dictionary<string, PendingRequest>();
        private static object pendingRequestsLock = new object();

        private string type;
        private string hashKey;

        /// <summary>
        /// Defaults to a GET with no retries and auto-refresh on, and gives every dictionary and
        /// set an empty non-null value so callers can add to them directly.
        /// </summary>
        public DataProviderRequest()
        {
            Type = "GET";
            RetryCount = 0;
            EnableAutoRefresh = true;
            CurrentAttempt = 0;
            SuspendedClock = new Stopwatch();
            AdditionalRequestHeaders = new Dictionary<string, string>();
            AdditionalUrlParameters = new Dictionary<string, string>();
            Cookies = new Dictionary<string, string>();
            SuspendMessaging = Platform.DataServices.QueryServiceMessaging.None;
            UseCookies = false;
            IgnorableErrorCodesForInstrumentation = new HashSet<int>();
        }

        public string Url { get; internal set; }

        public string Type
        {
            get
            {
                return this.type;
            }

            // Stored upper-cased, so "get" and "GET" give the same Type.
            internal set
            {
                this.type = value.ToUpperInvariant();
            }
        }

        public string PostRequestPayload { get; internal set; }

        public IDataTransform DataTransformer { get; internal set; }

        public IDictionary<string, string> AdditionalUrlParameters { get; internal set; }

        public DateTimeOffset? IfModifiedSince { get; internal set; }

        public IDictionary<string, string> AdditionalRequestHeaders { get; internal set; }

        public IDictionary<string, string> Cookies { get; internal set; }

        /// <summary>
        /// Computed on the first call and cached in hashKey, so later changes to CustomCacheKey,
        /// Url or PostRequestPayload do not change the result; set them before the request is
        /// hashed.
        /// </summary>
        public string RetrieveHash()
        {
            if (this.hashKey == null)
            {
                this.hashKey = DataUtilities.ComputeHash(this.GetCacheKeyValue());
            }

            return this.hashKey;
        }

        public string CustomCacheKey { get; set; }

        private string GetCacheKeyValue()
        {
            string cacheKeyValue = null;
            if (!string.IsNullOrEmpty(CustomCacheKey))
            {
                cacheKeyValue = CustomCacheKey;
            }
            else
            {
                cacheKeyValue = (this.Url == null ? string.Empty : this.Url.ToLowerInvariant()) + (this.PostRequestPayload ?? "");
            }

            return cacheKeyValue;
        }

        public double TimeoutInSeconds { get; internal set; }

        public int RetryCount { get; internal set; }

        public bool EnableAutoRefresh { get; internal set; }

        public int CurrentAttempt { get; internal set; }

        public bool IsSuspended { get; internal set; }

        public Stopwatch SuspendedClock { get; internal set; }

        public QueryServiceMessaging SuspendMessaging { get; internal set; }

        /// <summary>
        /// Reports the suspended clock in whole milliseconds; past int.MaxValue ms, roughly 24.8
        /// days, the checked cast overflows and 0 is returned rather than a wrapped negative
        /// number.
        /// </summary>
        public int SuspensionTime
        {
            get
            {
                int suspensionTime = 0;
                try
                {
                    //suspension time in ms will be integer type
                    suspensionTime = checked((int)SuspendedClock.ElapsedMilliseconds);
                }
                catch (OverflowException)
                {
                    //do nothing, the default value is intialized above before the try block
                }

                return suspensionTime;
            }
        }

        public bool CheckIfModifiedSince { get; internal set; }

        public Uri DestUri { get; set; }

        public bool ReturnLocalUri { get; set; }

        public bool UseCookies { get; set; }

        public IEnumerable<int> IgnorableErrorCodesForInstrumentation { get; set; }

        /// <summary>
        /// Registers interest under the lock before waiting, so the entry stays in the map while
        /// this caller is blocked; the first caller takes the semaphore's only slot and returns at
        /// once, and later ones block outside the lock until a release.
        /// </summary>
        internal void WaitForDuplicate()
        {
            string hashKey = RetrieveHash();
            PendingRequest pendingRequest = null;
            lock (pendingRequestsLock)
            {
                if (pendingRequests.ContainsKey(hashKey))
                {
                    pendingRequest = pendingRequests[hashKey];
                }
                else
                {
                    pendingRequest = new PendingRequest();
                    pendingRequests[hashKey] = pendingRequest;
                }

                pendingRequest.ReferenceCount++;
            }

            pendingRequest.Synchronize.WaitOne();
        }

        /// <summary>
        /// Frees the slot for the next waiting duplicate and drops one reference; when the last
        /// reference goes, the entry is removed and its semaphore disposed. If the hash has no
        /// entry, it returns without doing anything.
        /// </summary>
        internal void ReleaseDuplicates()
        {
            string hashKey = RetrieveHash();
            PendingRequest pendingRequest = null;
            lock (pendingRequestsLock)
            {
                if (pendingRequests.ContainsKey(hashKey))
                {
                    pendingRequest = pendingRequests[hashKey];
                }
                else
                {
                    return;
                }

                pendingRequest.Synchronize.Release();

                pendingRequest.ReferenceCount--;
                if (pendingRequest.ReferenceCount <= 0)
                {
                    pendingRequests.Remove(hashKey);
                    pendingRequest.Dispose();
                }
            }
        }

        private class PendingRequest : IDisposable
        {
            public Semaphore Synchronize = new Semaphore(1, 1);
            public int ReferenceCount;

            ~PendingRequest()
            {
                this.Dispose(false);
            }

            public void Dispose()
            {
                this.Dispose(true);
            }

            private void Dispose(bool disposing)
            {
                if (disposing)
                {
                    Synchronize.Dispose();
                    GC.SuppressFinalize(this);
                }
            }
        }
    }

    /// <summary>
    /// Meant for a using block: construction may block until no other request with the same hash
    /// holds the slot, and Dispose releases it; the finalizer path does not release.
    /// </summary>
    internal class AutoPendingRequestHelper : IDisposable
    {
        private DataProviderRequest _request;

        public AutoPendingRequestHelper(DataProviderRequest request)
        {
            _request = request;
            _request.WaitForDuplicate();
        }

        ~AutoPendingRequestHelper()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                _request.ReleaseDuplicates();
                GC.SuppressFinalize(this);
            }
        }
    }
}
