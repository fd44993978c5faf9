/*
 * Runs the news agent in the phone host and checks the text the host prints: tile properties,
 * settings the agent writes, and whether an exception was logged. Most tests start from Reset and
 * set the agent's feed address before the run command. One test passes two run commands to
 * HostProcesses, the second prefixed with offline, and checks that the tile is rebuilt from images
 * cached by the first. Another holds the shared mutex during a run to check that cache deletion
 * waits for a later run.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using Xunit;
using static PhoneTests.TestPhone;

namespace PhoneTests
{
    /// <summary>The news agent run by the phone's scheduler (the host).</summary>
    public class NewsAgentTests
    {
        /// <summary>
        /// Agent names the agent assembly. RunAgent is the host command that runs it and goes after
        /// any setup commands.
        /// </summary>
        const string Agent = "ValmeTec.Phone.NewsAgent";

        static readonly string[] RunAgent = { "run-agent", Agent };

        [Fact]
        public void PutsTheFirstHeroHeadlineAndPicturesOnThePrimaryTile()
        {
            string shown = Host(Reset, Set("AGENT-LIVETILEURL", Url("/news/hero.js")), RunAgent);

            Assert.Contains("agent ValmeTec.Phone.NewsAgent.ScheduledAgent: completed", shown);
            Assert.Contains("  Title: Bing News", shown);
            Assert.Contains("  BackContent: Bridge opens & traffic flows", shown);
            Assert.Contains("  WideBackgroundImage: isostore:/Shared/ShellContent/PRIMARY_TILE/WideFront.jpg (691x336, ", shown);
            Assert.Contains("  BackgroundImage: isostore:/Shared/ShellContent/PRIMARY_TILE/MediumFront.jpg (336x336, ", shown);
            Assert.Contains("  SmallBackgroundImage: isostore:/Shared/ShellContent/PRIMARY_TILE/SmallFront.jpg (159x159, ", shown);
            Assert.Contains("setting START-AGENT: ", shown);
            Assert.Contains("setting END-AGENT: ", shown);
            Assert.DoesNotContain("EXCEPTION-AGENT", shown);
        }

        [Fact]
        public void DisabledAgentLeavesTheTileAlone()
        {
            // With the disable setting true, the run still records END-AGENT but the primary tile
            // keeps no data.
            string shown = Host(Reset, Set("AGENT-LIVETILEURL", Url("/news/hero.js")), Set("AGENT-DISABED", "true"), RunAgent);

            Assert.Contains("tile 1: / (no data)", shown);
            Assert.Contains("setting END-AGENT: ", shown);
        }

        [Fact]
        public void FeedWithoutHeroLeavesTheTileAlone()
        {
            string shown = Host(Reset, Set("AGENT-LIVETILEURL", Url("/news/nohero.js")), RunAgent);

            Assert.Contains("completed", shown);
            Assert.Contains("tile 1: / (no data)", shown);
            Assert.DoesNotContain("EXCEPTION-AGENT", shown);
        }

        [Fact]
        public void MissingFeedIsLoggedAndTheAgentStillEnds()
        {
            string shown = Host(Reset, Set("AGENT-LIVETILEURL", Url("/news/missing.js")), RunAgent);

            Assert.Contains("completed", shown);
            Assert.Contains("setting EXCEPTION-AGENT: ", shown);
            Assert.Contains("404", shown);
            Assert.Contains("setting END-AGENT: ", shown);
        }

        [Fact]
        public void WithoutNetworkTheTileIsRebuiltFromTheCachedImages()
        {
            // The first command list runs the agent online. The second puts offline before the
            // same run command.
            string shown = HostProcesses(Set("AGENT-LIVETILEURL", Url("/news/hero.js")), RunAgent, new[] { "offline" }.Concat(RunAgent).ToArray());

            // Offline the feed can't be read, so a run that tried it would log an exception.
            string offline = shown.Substring(shown.LastIndexOf("agent ValmeTec", StringComparison.Ordinal));
            Assert.Contains("completed", offline);
            Assert.Contains("  WideBackgroundImage: isostore:/Shared/ShellContent/PRIMARY_TILE/WideFront.jpg (691x336, ", offline);
            Assert.DoesNotContain("EXCEPTION-AGENT", offline);
        }

        [Fact]
        public void AgentRunDeletesTheCacheFilesTheAppListedUnlessTheAppIsCleaningThem()
        {
            // Listed is named in the deletion list file and Kept is not. List is the list file
            // itself, which must also be gone after the cleaning run.
            const string Listed = "Cache/cachePlatformImageCache/old", Kept = "Cache/cachePlatformImageCache/current", List = "Cache/FilesToDelete0.del";
            Host(Reset);
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                store.CreateDirectory("Cache/cachePlatformImageCache");
                store.CreateFile(Listed).Dispose();
                store.CreateFile(Kept).Dispose();
                using (StreamWriter list = new StreamWriter(store.CreateFile(List)))
                    list.WriteLine(Listed);
            }

            string whileAppCleans;
            // The mutex is created already owned, so SecureSharedData is held for the whole first
            // run. It is released before disposal because a Mutex can only be released by its
            // owning thread.
            using (Mutex appCleaning = new Mutex(true, "SecureSharedData"))
            {
                whileAppCleans = Host(Set("AGENT-LIVETILEURL", Url("/news/hero.js")), RunAgent);
                appCleaning.ReleaseMutex();
            }
            // This is read between the runs: the listed file must survive the run made while the
            // mutex was held.
            bool listedAfterFirstRun = InStore(Listed);
            // The second run, with the mutex free, deletes the listed file and the list, and
            // leaves Kept.
            string afterwards = Host(RunAgent);

            Assert.Contains("completed", whileAppCleans);
            Assert.True(listedAfterFirstRun);
            Assert.Contains("completed", afterwards);
            Assert.False(InStore(Listed));
            Assert.False(InStore(List));
            Assert.True(InStore(Kept));
        }

        /// <summary>
        /// Opens the app's isolated store on each call, so every check sees the files as the last
        /// host run left them.
        /// </summary>
        static bool InStore(string path)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                return store.FileExists(path);
        }
    }
}
