/*
 * Carries a data provider's HTTP result (raw body bytes, the response and content header
 * collections, and the status) and answers header queries against it. Each query matches names and
 * values ignoring case, and returns false when the header collection it searches is null.
 */
namespace Platform.Networking
{
    using Newtonsoft.Json;
    using Platform.Diagnostics;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http.Headers;

    /// <summary>
    /// Represents a response from a data provider.
    /// </summary>
    internal class DataProviderResponse
    {
        /// <summary>
        /// A class logger for generating individual logs containing information generated specifically by this class.
        /// </summary>
        private static LogCategory classLogger = new LogCategory(typeof(DataProviderResponse));

        /// <summary>
        /// Raw response body; IsNullOrEmpty treats a null array and a zero-length array the same.
        /// </summary>
        public byte[] ByteArray
        {
            get;
            set;
        }

        public HttpResponseHeaders ResponseHeaders
        {
            get;
            set;
        }

        public HttpContentHeaders ContentHeaders
        {
            get;
            set;
        }

        /// <summary>
        /// Only code in this assembly can set the status and success flag, while the body and
        /// headers have public setters.
        /// </summary>
        public System.Net.HttpStatusCode StatusCode
        {
            get;
            internal set;
        }

        public bool IsSuccessStatusCode
        {
            get;
            internal set;
        }

        /// <summary>
        /// True for a null response, a null body or a zero-length body, so callers can test all
        /// three cases with one call before reading ByteArray.
        /// </summary>
        public static bool IsNullOrEmpty(DataProviderResponse response)
        {
            return response == null || response.ByteArray == null || response.ByteArray.Length == 0;
        }

        /// <summary>
        /// Scans every content header whose name matches and returns true on the first value equal
        /// to headerValue; each value is compared whole, with no splitting on commas.
        /// </summary>
        public bool ContainsContentHeader(string headerName, string headerValue)
        {
            if (this.ContentHeaders != null)
            {
                foreach (KeyValuePair<string, IEnumerable<string>> keyValuePair in this.ContentHeaders)
                {
                    if (string.Compare(keyValuePair.Key, headerName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        foreach (string value in keyValuePair.Value)
                        {
                            if (string.Compare(value, headerValue, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Performs the same scan over response headers, except that X-AppEx values are compared
        /// item by item.
        /// </summary>
        public bool ContainsResponseHeader(string headerName, string headerValue)
        {
            if (this.ResponseHeaders != null)
            {
                foreach (KeyValuePair<string, IEnumerable<string>> keyValuePair in this.ResponseHeaders)
                {
                    if (string.Compare(keyValuePair.Key, headerName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        foreach (string value in keyValuePair.Value)
                        {
                            // Testing headerName gives the same result as testing the key, because
                            // the key has already matched headerName ignoring case.
                            if (string.Compare(headerName, "X-AppEx", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                // For X-AppEx, each value is split on commas and every trimmed
                                // item is compared. A value 'a, b' matches headerValue 'b' once '
                                // b' is trimmed, whereas for any other header 'a, b' matches only
                                // 'a, b' itself.
                                string[] splitItems = value.Split(',');
                                foreach (string item in splitItems)
                                {
                                    if (string.Compare(item.Trim(), headerValue, StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        return true;
                                    }
                                }
                            }
                            else if (string.Compare(value, headerValue, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                return true;
                            }                            
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Reports whether a response header name is present at all, whatever its values; content
        /// headers are not searched.
        /// </summary>
        public bool ContainsResponseHeaderKey(string headerName)
        {
            if (this.ResponseHeaders != null)
            {
                foreach (KeyValuePair<string, IEnumerable<string>> keyValuePair in this.ResponseHeaders)
                {
                    if (string.Compare(keyValuePair.Key, headerName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
