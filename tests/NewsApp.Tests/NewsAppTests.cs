using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;
using static PhoneTests.TestPhone;

namespace PhoneTests
{
    /// <summary>
    /// The news app as the phone runs it: the host launches it in a process of its own, with the
    /// test configuration (tests/data/common), and passes on the user's commands.
    /// </summary>
    public class NewsAppTests
    {
        internal const string Views = "/ValmeTec.Phone.Pages;component/Views/";

        public NewsAppTests() => Package();

        /// <summary>
        /// The test configuration, with the feeds kept in Platform's caches as the app's own
        /// configuration keeps them, and with what a test adds to it.
        /// </summary>
        internal static void Package(Action<JObject> change = null)
        {
            string source = Path.Combine(AppContext.BaseDirectory, "data", "common", "configuration"), cached = Path.Combine(AppContext.BaseDirectory, "news-configuration");
            JToken caches = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "news-app-configuration.json")))["Manifest"]["Caches"];
            Directory.CreateDirectory(cached);
            foreach (string file in Directory.GetFiles(source))
            {
                JObject configuration = JObject.Parse(File.ReadAllText(file));
                configuration["Manifest"]["Caches"] = caches;
                foreach (JObject dataSource in configuration["Manifest"]["DataSources"].Where(dataSource => dataSource["CacheId"] == null))
                    dataSource["CacheId"] = "PlatformDataCache";
                change?.Invoke(configuration);
                File.WriteAllText(Path.Combine(cached, Path.GetFileName(file)), configuration.ToString());
            }
            MakeConfiguration.MakeZip(cached, Path.Combine(AppContext.BaseDirectory, "Configuration", "Configuration.zip"), Url(""));
        }

        /// <summary>What the host printed after each command, the launch first.</summary>
        internal static string[] Screens(string shown) => Regex.Split(shown, "^> .*$", RegexOptions.Multiline);

        /// <summary>Runs host commands each in a process of its own; returns the screens the host printed.</summary>
        internal static string[] Run(params string[][] commands) => Screens(HostProcesses(commands));

        [Fact]
        public void LaunchShowsTheTopNewsClustersWithTheirHeadlines()
        {
            string shown = HostProcesses(new[] { "launch" });

            Assert.StartsWith("page: " + Views + "MultiNews.xaml", shown);
            Assert.Contains("MultiNewsPage: SelectedPanelIndex=0, State=Ready", shown);
            Assert.Contains("Title=World", shown);
            Assert.Contains("Headline=Talks resume & hopes rise", shown);
        }

        [Fact]
        public void RefreshReloadsThePageAndSettingsOpensTheSettingsPage()
        {
            string[] screens = Run(new[] { "launch", "--", "tap refresh", "tap settings", "back" });

            Assert.Equal(Regex.Matches(screens[0], "EntityListPanel").Count, Regex.Matches(screens[1], "EntityListPanel").Count);
            Assert.Contains("Headline=Talks resume & hopes rise", screens[1]);
            Assert.Contains("page: " + Views + "SettingsPage.xaml", screens[2]);
            Assert.Contains("back stack: " + Views + "MultiNews.xaml", screens[2]);
            Assert.Contains("[1] AboutSettingsPanel: AppName=News, Version=Version 1.0.0.0", screens[2]);
            Assert.StartsWith(Environment.NewLine + "page: " + Views + "MultiNews.xaml", screens[3]);
        }

        [Fact]
        public void TheAppResumesItsPageAndAfterClosingStartsAnewFromPlatformsCache()
        {
            string[] screens = Run(
                new[] { "launch", "--", "deactivate", "activate", "close" },
                new[] { "network", "off" },
                new[] { "launch" });

            Assert.Contains("Headline=Talks resume & hopes rise", screens[2]);
            Assert.Contains("app closed", screens[3]);
            Assert.Contains("Headline=Talks resume & hopes rise", screens[3].Substring(screens[3].IndexOf("app closed")));
            Assert.Contains("ProgressService: AppHeaderText=News (offline)", screens[3]);
        }
    }
}
