/*
 * Exercises QueryService and ImageService fetches against the test host. Each test builds a
 * service by its data-source name and fetches or downloads with parameter dictionaries. It then
 * checks the flags on the returned ResponseData: IsCachedResponse, IsStaleResponse,
 * ServerResponseNotModified and IsLocalResponse. Two tests wait 2.5 seconds so a cached entry
 * expires. Both tests that turn the host's network off turn it back on in a finally block, so
 * later tests still have the network. The tests use distinct topics or a random cache key, so no
 * test reads an entry another test left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Platform;
using Platform.DataServices;
using Xunit;
using static PhoneTests.TestPhone;

namespace PhoneTests
{
    /// <summary>QueryService fetches through the cache: template, cache hit, revalidation, expiry, offline, failures.</summary>
    public class QueryServiceTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so this check of PlatformStart.InProcess
        /// runs before each one.
        /// </summary>
        public QueryServiceTests()
        {
            Assert.Equal("en-us packaged", PlatformStart.InProcess);
        }

        /// <summary>
        /// Builds the single "topic" parameter; the first test shows it filling the URL, so "world"
        /// becomes /platform/feeds/world.json.
        /// </summary>
        static Dictionary<string, string> Topic(string topic) => new Dictionary<string, string> { ["topic"] = topic };

        /// <summary>
        /// Argument arrays for Host that switch the test host's network off and back on.
        /// </summary>
        static readonly string[] NetworkOff = { "network", "off" }, NetworkOn = { "network", "on" };

        [Fact]
        public async Task FetchFillsTheUrlTemplateThenAnswersFromTheCache()
        {
            QueryService headlines = new QueryService("Headlines");

            ResponseData first = await headlines.FetchDataAsync(Topic("world"), null);
            // The same parameters fetched a second time are answered from the entry the first
            // fetch stored, with the same body.
            ResponseData second = await headlines.FetchDataAsync(Topic("world"), null);

            Assert.Equal(Url("/platform/feeds/world.json"), headlines.GetUrl(Topic("world")));
            Assert.Contains("Bridge opens", first.DataString);
            Assert.False(first.IsCachedResponse);
            Assert.True(second.IsCachedResponse);
            Assert.Equal(first.DataString, second.DataString);
        }

        [Fact]
        public async Task ServerMaxAgeExpiresTheEntryWhichIsThenRevalidatedWithTheServer()
        {
            QueryService headlines = new QueryService("Headlines");

            await headlines.FetchDataAsync(Topic("weather"), null);
            // Checked straight after the fetch, the entry is still fresh.
            bool expiredAtOnce = await headlines.IsEntryExpiredAsync(Topic("weather"), null);
            // The 2.5 s wait has to outlast the weather feed's server max-age, so the entry reads
            // as expired afterwards.
            await Task.Delay(2500);
            bool expiredLater = await headlines.IsEntryExpiredAsync(Topic("weather"), null);
            // An expired entry is revalidated, and the server's not-modified answer returns the
            // cached body.
            ResponseData revalidated = await headlines.FetchDataAsync(Topic("weather"), null);

            Assert.False(expiredAtOnce);
            Assert.True(expiredLater);
            Assert.True(revalidated.ServerResponseNotModified);
            Assert.Contains("Rain tomorrow", revalidated.DataString);
        }

        [Fact]
        public async Task OfflineAnExpiredEntryIsAnsweredStaleAndAMissingOneFails()
        {
            QueryService headlines = new QueryService("Headlines");
            await headlines.FetchDataAsync(Topic("traffic"), null);
            // The wait expires the "traffic" entry before the network goes off, so the offline
            // fetch has only a stale entry to answer from.
            await Task.Delay(2500);
            Host(NetworkOff);
            try
            {
                ResponseData stale = await headlines.FetchDataAsync(Topic("traffic"), null);
                // "world-offline" is never fetched, so offline there is no entry and the fetch
                // throws NetworkFailureWithNoCachedData.
                PlatformException missing = await Assert.ThrowsAsync<PlatformException>(async () => await headlines.FetchDataAsync(Topic("world-offline"), null));

                Assert.True(stale.IsStaleResponse);
                Assert.Contains("Jam on the bridge", stale.DataString);
                Assert.Equal(PlatformExceptionCode.NetworkFailureWithNoCachedData, missing.ExceptionCode);
            }
            finally
            {
                Host(NetworkOn);
            }
        }

        [Fact]
        public async Task OfflineWithNothingCachedAnImageAndAnUncachedSourceAreAnsweredFromTheLocalDataFile()
        {
            // A random file name in the temp folder keeps runs from colliding.
            string localDataFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            File.WriteAllText(localDataFile, "{\"headline\":\"Packaged story\"}");
            QueryServiceOptions options = new QueryServiceOptions { LocalDataFile = localDataFile };
            Host(NetworkOff);
            try
            {
                // A random image name guarantees nothing is cached for it, so offline the only
                // source is the LocalDataFile, returned byte for byte.
                ResponseData image = await new ImageService("PlatformImageCache").DownloadImageAsync(Url("/platform/images/" + Guid.NewGuid().ToString("N") + ".png"), options);
                // The notification source is also uncached and offline, so it answers from the
                // same packaged file's text.
                ResponseData notifications = await new QueryService("NotificationRESTService").DownloadDataAsync(new Dictionary<string, string> { ["command"] = "list" }, null, null, options);

                Assert.True(image.IsLocalResponse);
                Assert.Equal(File.ReadAllBytes(localDataFile), image.DataByteArray);
                Assert.True(notifications.IsLocalResponse);
                Assert.Contains("Packaged story", notifications.DataString);
            }
            finally
            {
                Host(NetworkOn);
                // The network is restored first, then the temporary file is removed.
                File.Delete(localDataFile);
            }
        }

        [Fact]
        public async Task ANocacheAnswerWithABodyLeavesTheCachedEntryAndIsAnsweredFromIt()
        {
            // Both topics share one cache entry; busy.json comes with "X-AppEx: nocache" and an error body.
            // The content server can't answer an error status with a body (its 404 has none), so nocache stands for it.
            QueryService headlines = new QueryService("Headlines");
            // A fresh random CustomCacheKey makes both topics read and write one entry that no
            // other test touches.
            QueryServiceOptions sharedEntry = new QueryServiceOptions { CustomCacheKey = Guid.NewGuid().ToString("N") };

            ResponseData good = await headlines.DownloadDataAsync(Topic("world"), null, null, sharedEntry);
            ResponseData nocache = await headlines.DownloadDataAsync(Topic("busy"), null, null, sharedEntry);
            ResponseData afterwards = await headlines.DownloadDataAsync(Topic("world"), null, null, sharedEntry);

            Assert.False(good.IsCachedResponse);
            // The nocache answer is not stored; the entry cached from "world" answers instead.
            Assert.True(nocache.IsCachedResponse);
            Assert.Contains("Bridge opens", nocache.DataString);
            Assert.True(afterwards.IsCachedResponse);
            Assert.Contains("Bridge opens", afterwards.DataString);
        }

        [Fact]
        public async Task MissingFeedAndUnknownDataSourceFailWithTheirCodes()
        {
            PlatformException missing = await Assert.ThrowsAsync<PlatformException>(async () => await new QueryService("Headlines").FetchDataAsync(Topic("missing"), null));
            // An unknown data-source name fails in the constructor itself, so the synchronous
            // Assert.Throws is used here.
            PlatformException unknown = Assert.Throws<PlatformException>(() => new QueryService("NoSuchDataSource"));

            Assert.Equal(PlatformExceptionCode.NetworkFailureBadHttpStatusCode, missing.ExceptionCode);
            Assert.Equal(PlatformExceptionCode.QueryServiceInfoNull, unknown.ExceptionCode);
        }
    }
}
