/*
 * Checks how Platform picks and caches its configuration at start. Each start runs in a dotnet
 * process of its own through PlatformStart.InProcessOfItsOwn, which prints "configuration:",
 * "market:", "loaded:" and "pending update:" lines for the asserts. Package replaces
 * Configuration.zip before a start, and reusing one store folder lets a later start see what an
 * earlier one left.
 */
using System;
using System.IO;
using Xunit;
using static PhoneTests.TestPhone;

namespace PhoneTests
{
    /// <summary>Configuration load at the start: the market's packaged file, the fallback, the cached copy, updates.</summary>
    public class ConfigurationTests
    {
        [Fact]
        public void MarketWithoutConfigurationFallsBackToRow()
        {
            PlatformStart.Package(PlatformStart.TestData("configuration"));

            // A new store folder holds no cached copy from an earlier start.
            string shown = PlatformStart.InProcessOfItsOwn(NewFolder(), "fr-FR");

            // The printed market may differ in case from the culture name.
            Assert.Contains("market: fr-fr", shown, StringComparison.OrdinalIgnoreCase);
            Assert.Contains("configuration: row packaged", shown);
            Assert.Contains("loaded: row", shown);
        }

        [Fact]
        public void LaterStartUsesTheCachedCopyWhenThePackageLacksTheMarket()
        {
            // One store serves both starts; rowOnly gets just row.json.
            string store = NewFolder(), rowOnly = NewFolder();
            Directory.CreateDirectory(rowOnly);
            File.Copy(PlatformStart.TestData("configuration/row.json"), Path.Combine(rowOnly, "row.json"));
            PlatformStart.Package(PlatformStart.TestData("configuration"));
            // The first start, with every market packaged, leaves the en-us copy in the store.
            PlatformStart.InProcessOfItsOwn(store, "en-US");
            PlatformStart.Package(rowOnly);

            string shown = PlatformStart.InProcessOfItsOwn(store, "en-US");

            Assert.Contains("configuration: en-us packaged", shown);
            Assert.Contains("loaded: en-us", shown);
        }

        [Fact]
        public void UpdateFromTheServerIsPendingUntilTheNextStart()
        {
            // The update goes under the served data so the server can hand it out; its name text
            // is changed so the next start's output shows which copy loaded.
            string store = NewFolder(), update = PlatformStart.TestData("config/news/update/en-us.abc");
            File.WriteAllBytes(update, MakeConfiguration.MakeFile(
                File.ReadAllText(PlatformStart.TestData("configuration/en-us.json")).Replace("en-us packaged", "en-us update"), TestPhone.Url("")));
            PlatformStart.Package(PlatformStart.TestData("configuration"));
            try
            {
                // With waitForUpdate the child polls for a pending update for up to 30 seconds.
                string first = PlatformStart.InProcessOfItsOwn(store, "en-US", waitForUpdate: true);
                string next = PlatformStart.InProcessOfItsOwn(store, "en-US");

                Assert.Contains("configuration: en-us packaged", first);
                Assert.Contains("pending update: True", first);
                Assert.Contains("configuration: en-us update", next);
            }
            finally
            {
                // Deleting in finally keeps the update away from later tests even when an assert
                // fails.
                File.Delete(update);
            }
        }
    }
}
