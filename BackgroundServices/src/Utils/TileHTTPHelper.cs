/*
 * Static wrappers over one shared, lazily created HttpClient: a GET that accepts gzip or deflate
 * responses, blocking readers for the body, and the Cache-Control max-age as a TTL.
 */
using System;

using System.Net;
using System.Threading.Tasks;
using System.Net.Http;

namespace BackgroundServices.Utils
{
    public class TileHTTPHelper
    {
        static HttpClient httpClient;

        public static async Task<HttpResponseMessage> GetAsync(string dataSourceUrl)
        {
            if (httpClient == null)
                httpClient = new HttpClient(new HttpClientHandler() { AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip });

            var response = await httpClient.GetAsync(dataSourceUrl);

            return response;
        }

        /// <summary>
        /// Blocks on .Result until the body is read, despite the Async name; failures surface
        /// wrapped in AggregateException.
        /// </summary>
        public static Byte[] GetContentAsByteAsync(HttpResponseMessage httpResponseMessage)
        {
            HttpContent httpContent = httpResponseMessage.Content;
            Task<byte[]> task = httpContent.ReadAsByteArrayAsync();
            return task.Result;
        }
        public static string GetContentAsStringAsync(HttpResponseMessage httpResponseMessage)
        {
            HttpContent httpContent = httpResponseMessage.Content;
            Task<string> task = httpContent.ReadAsStringAsync();
            return task.Result;
        }

        /// <summary>
        /// Returns null when the response has no Cache-Control header or that header has no
        /// max-age.
        /// </summary>
        public static TimeSpan? GetTTL(HttpResponseMessage tileHTTPResponseMessage)
        {
            System.Net.Http.Headers.CacheControlHeaderValue headers = tileHTTPResponseMessage.Headers.CacheControl;
            return headers?.MaxAge;
        }
    }
}
