using System;
using System.IO;
using Xunit;

namespace PhoneTests
{
    /// <summary>Configuration load at the start: the market's packaged file, the fallback, the cached copy, updates.</summary>
    public class ConfigurationTests
    {
        static string NewStore() => Path.Combine(Path.GetTempPath(), "phone-tests", Guid.NewGuid().ToString("N"));

        [Fact]
        public void StartLoadsTheConfigurationOfTheCulturesMarket()
        {
            Assert.Equal("en-us packaged", PlatformStart.InProcess);
        }

        [Fact]
        public void MarketWithoutConfigurationFallsBackToRow()
        {
            string shown = PlatformStart.InProcessOfItsOwn(NewStore(), "fr-FR");

            Assert.Contains("market: fr-FR", shown, StringComparison.OrdinalIgnoreCase);
            Assert.Contains("configuration: row packaged", shown);
            Assert.Contains("loaded: row", shown);
        }
    }
}
