using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http.Headers;

namespace Platform.DataServices
{
    /// <summary>
    /// Utility class for data services related functionality
    /// </summary>
    internal static class DataServiceUtilities
    {
        /// <summary>
        /// Extracts the etag from the response headers which might be in different formats. Checks if expected
        /// values are present.
        /// </summary>
        /// <param name="headers">The http response headers content which may have an etag tag.</param>
        /// <returns>The etag found in the response or null if none can be found.</returns>
        public static string GetETagFromResponseHeaders(HttpResponseHeaders headers)
        {
            string etag = null;

            // retrieve etag if it exists.
            if (headers != null)
            {
                // Tag keeps its surrounding quotes. The raw fallback below returns the first value
                // as sent, and MakeEtagSafe brings either form to one quoted form.
                if (headers.ETag != null)
                {
                    etag = headers.ETag.Tag;
                }
                else
                {
                    etag = GetHeaderValue("etag", headers, StringComparison.OrdinalIgnoreCase);
                }
            }

            return etag;
        }

        /// <summary>
        /// Returns an explicit expiry time if it is specified, or if it can be calculated based on the provided information.
        /// The method looks at the max-age effective against the time when the header was received, reduced by the
        /// Age header when it is smaller than max-age.
        /// </summary>
        /// <param name="headers">The http response headers content which may have an explicit expiry tag and age information.</param>
        /// <returns>The time when the data contained in the header expires, or null if none can be found or calculated.</returns>
        public static DateTimeOffset? GetExpiryTimeFromResponseHeaders(HttpResponseHeaders headers)
        {
            // Without Cache-Control or max-age the result is null. Other expiry headers are not
            // consulted.
            if (headers != null && headers.CacheControl != null)
            {
                // let's use the most specific value for max-age and calculate relative to time the header was received
                if (headers.CacheControl.MaxAge.HasValue && headers.CacheControl.MaxAge.HasValue)
                {
                    TimeSpan ageLimit = headers.CacheControl.MaxAge.Value;
                    TimeSpan age = TimeSpan.FromSeconds(0);

                    // With max-age 3600 and Age 600, the expiry is now plus 3000 seconds. With Age
                    // 4000 the Age is ignored and the expiry is now plus 3600.
                    if (headers.Age.HasValue && headers.Age != null && headers.Age.Value < ageLimit)
                    {
                        // we substract the age since otherwise the content may expire later than expected
                        age = headers.Age.Value;
                    }

                    // Measured from the local clock at the time of the call, not from any header
                    // date.
                    return DateTimeOffset.UtcNow + (ageLimit - age);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first value of the first header whose name matches, or null when there is no
        /// match or the header has no values.
        /// </summary>
        private static string GetHeaderValue(string headerKey, HttpHeaders headers, StringComparison stringComparison)
        {
            string val = null;
            foreach (KeyValuePair<string, IEnumerable<string>> h in headers)
            {
                if (String.Compare(h.Key, headerKey, stringComparison) == 0)
                {
                    foreach (string v in h.Value)
                    {
                        val = v;
                        break;
                    }

                    break;
                }
            }

            return val;
        }

        /// <summary>
        /// Utility to format the etag in the format used by the Http libraries, so that they can do comparison on the server side.
        /// </summary>
        public static string MakeEtagSafe(string eTag)
        {
            if (eTag == null)
            {
                return eTag;
            }
            // Quotes are trimmed from both ends and then added back, so abc and "abc" both become
            // "abc".
            return String.Format(CultureInfo.InvariantCulture, "\"{0}\"", eTag.Trim(new char[] { '"' }));
        }

        public static DateTimeOffset? GetLastModifiedHeader(HttpContentHeaders headers)
        {
            DateTimeOffset? retVal = null;

            if (headers != null)
            {
                // The typed value is used first. The raw fallback is parsed with the current
                // culture, and text that fails to parse yields null.
                if (headers.LastModified.HasValue)
                {
                    retVal = headers.LastModified;
                }
                else
                {
                    string lastModified = GetHeaderValue("last-modified", headers, StringComparison.OrdinalIgnoreCase);
                    if (!string.IsNullOrEmpty(lastModified))
                    {
                        DateTimeOffset temp;
                        if (DateTimeOffset.TryParse(lastModified, out temp))
                        {
                            retVal = temp;
                        }
                    }
                }
            }

            return retVal;
        }
    }
}
