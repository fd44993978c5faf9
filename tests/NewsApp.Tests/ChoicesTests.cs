/*
 * Runs the news app through the host with the package configuration from NewsAppTests, extended in
 * the constructor. Each test gives Run command lists, for which it gets back the screens as text,
 * or gives HostProcesses command lists, for which it gets the printed output. It then matches page
 * URIs, view models, app bar buttons, settings, tiles, message boxes, toasts and notification
 * registrations in that text. Host and Launch also run the app in the test's own process, to check
 * state that cannot be printed.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;
using static PhoneTests.NewsAppTests;
using static PhoneTests.TestPhone;

namespace PhoneTests
{
    /// <summary>
    /// The app's own choices as the phone runs them (partner pages, sources, settings, clusters,
    /// favourites, tiles, the update prompt and toasts), each host command in a process of its own.
    /// </summary>
    public class ChoicesTests
    {
        /// <summary>
        /// The test configuration as NewsAppTests makes it, with the update check (the platform
        /// tests' version data: minimum 9.0), the store by its address, toasts and the notification service.
        /// </summary>
        public ChoicesTests()
        {
            // Package takes a callback that edits the configuration JSON before it is used.
            NewsAppTests.Package(configuration =>
            {
                JArray dataSources = (JArray)configuration["Manifest"]["DataSources"];
                // Points the version check data source at the platform's version.xml on the test
                // server.
                dataSources.First(dataSource => (string)dataSource["Id"] == "VersionCheckDataSource")["UrlTemplate"] = "{server}/platform/config/{AppID}/{Environment}/version.xml";
                // Adds the notification service's data source, with the version parameter
                // disabled.
                dataSources.Add(new JObject { ["Id"] = "NotificationRESTService", ["DisableVersionParam"] = true, ["UrlTemplate"] = "{server}/notifications/{command}{etc}&app={app}&ver={ver}&mkt={mkt}" });
                JObject custom = (JObject)configuration["Custom"];
                // A chained assignment sets both options to true.
                custom["InformUserUpdatedAppVersion"] = custom["AppStoreUpateViaUrl"] = true;
                custom["ToastNotifications"] = new JObject { ["ToastEnabled"] = true, ["SIAppName"] = "News", ["Version"] = "1" };
            });
        }

        [Fact]
        public void APartnersHubShowsItsThemeAndOpensASection()
        {
            // Opens the partner hub for testwire, then selects item 3 and opens item 1.
            string[] screens = Run(new[] { "launch", Views + "PartnerPano.xaml?sourceId=testwire&mkt=en-us", "--", "select 3", "open 1" });

            Assert.Contains("Key=BackgroundColor, Value=#102030", screens[0]);
            Assert.Contains("[3] SectionsListPanel", screens[0]);
            Assert.Contains("app bar: add, pin, refresh, settings", screens[0]);
            // Opening a section navigates to PartnerMultiNews with that section's id and the split
            // index in the query.
            Assert.StartsWith(Environment.NewLine + "page: " + Views + "PartnerMultiNews.xaml?id=testwire&sectionId=science&splitIndex=3&mkt=en-us", screens[2]);
            Assert.Contains("view: Pivot.SelectedIndex=1", screens[2]);
            Assert.Contains("Headline=Science story 1", screens[2]);
        }

        [Fact]
        public void SourcesPickedInTheSearchAreKeptAndASourceOpenedFromItLeavesItOffTheBackStack()
        {
            string search = Views + "SourcesSearch.xaml?mode=";
            // The first list searches in add mode, typing "metro" and picking result 0; the second
            // opens a source from search mode.
            string[] screens = Run(new[] { "launch", search + "add", "--", "type metro", "open 0", "back" }, new[] { "launch", search + "search", "--", "open 0" });

            // Typing filters the results down to Metro News.
            Assert.DoesNotContain("DisplayName=Harbour Radio", screens[1]);
            Assert.Contains("DisplayName=Metro News", screens[1]);
            Assert.Matches("SelectedSources:\\s+\\[0\\] SourceViewModel: DisplayName=Metro News", screens[3]);
            // The back stack line is followed straight by a newline, so it is empty: the search
            // page is not on it.
            Assert.StartsWith(Environment.NewLine + "page: " + Views + "PartnerPano.xaml?sourceId=testwire&mkt=en-us" + Environment.NewLine + "back stack: " + Environment.NewLine, screens[4]);
        }

        [Fact]
        public void APermissionToggledIsKeptAtTheNextLaunch()
        {
            // toggle counts from zero, so "toggle 3" is the fourth toggle, Update only on Wi-Fi.
            string[] screens = Run(new[] { "launch", "--", "tap settings", "toggle 3" }, new[] { "launch", "--", "tap settings" });

            Assert.Contains("HeaderText=Update only on Wi-Fi, SettingValue=False", screens[1]);
            Assert.Contains("HeaderText=Update only on Wi-Fi, SettingValue=True", screens[2]);
            // The second launch still shows True, so the choice was stored.
            Assert.Contains("HeaderText=Update only on Wi-Fi, SettingValue=True", screens[3]);
        }

        [Fact]
        public void UsageDataTurnedOffStaysOffAtTheNextLaunch()
        {
            // The settings page's privacy toggle (the fifth) keeps the choice as a bool under "Privacy".
            string shown = HostProcesses(new[] { "launch", "--", "tap settings", "toggle 4" }, new[] { "settings" });
            Assert.Contains("setting Privacy: False", shown);

            // The same choice laid in this process's store, and the app launched here, in the phone's
            // language as the host's own Main gives it.
            Host(Set("Privacy", "false"));
            // The default thread cultures also cover threads started after this line, not just the
            // current one.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            Launch();

            // The stored false turns off CEIP instrumentation in the app launched here.
            Assert.False(ValmeTec.Phone.Common.ApplicationService.InstrumentationService.IsCeipEnabled);
        }

        [Fact]
        public void ClustersReorderedShowSoOnTheStartPage()
        {
            // The first list opens item 0 twice on the cluster edit page and goes back; the second
            // launch shows the start page.
            string[] screens = Run(new[] { "launch", Views + "NewsClusterEdit.xaml?mkt=en-us", "--", "open 0", "open 0", "back" }, new[] { "launch" });

            // Multiline makes ^ match at each line, so each indented panel line yields its Title;
            // "    [0] EntityListPanel: ..., Title=Sports, ..." gives "Sports".
            string[] titles = Regex.Matches(screens[3], "^    \\[\\d\\] EntityListPanel: .*Title=([^,]*)", RegexOptions.Multiline).Select(match => match.Groups[1].Value).ToArray();
            Assert.Equal(new[] { "Sports", "World" }, titles);
        }

        [Fact]
        public void AFavouriteAddedOnASourcesPageIsListedAmongTheChosenSources()
        {
            // The id is URL-encoded, with %3a as the colon.
            string news = Views + "News.xaml?name=Metro+News&id=site%3ametro.example&type=BDISource&entitytype=source&mkt=en-us";
            string[] screens = Run(
                new[] { "launch", news, "--", "tap add" },
                new[] { "launch", Views + "SourcesSearch.xaml?mode=add" },
                new[] { "launch", news, "--", "tap remove" },
                new[] { "settings" });

            // After the source is added it is listed among the SelectedSources and the add button
            // is disabled.
            Assert.Contains("app bar: add (disabled), remove, pin to start", screens[1]);
            Assert.Matches("SelectedSources:\\s+\\[0\\] SourceViewModel: DisplayName=Metro News", screens[1]);
            // After the remove, the sourceList setting is printed with an empty value.
            Assert.Contains("setting sourceList: " + Environment.NewLine, screens[2]);
        }

        [Fact]
        public void APinnedSourcePageIsATileThatOpensIt()
        {
            // The feed URL is encoded so its own query characters do not split the page's query.
            string page = Views + "MultiNews.xaml?name=Harbour+Radio&id=site%3aharbour.example&type=RSSSource&entitytype=source&rssnames=Harbour&mkt=en-us&rssfeed=" + WebUtility.UrlEncode(Url("/common/rss/feed.xml"));
            string[] screens = Run(
                new[] { "launch", page, "--", "tap pin to start" },
                new[] { "tiles" },
                new[] { "launch", page, "--", "tap unpin from start" },
                new[] { "tiles" });

            // Tile 1 is the primary tile, so the pinned page is tile 2, with StandardTileData and
            // the page's URI.
            Assert.Contains("tile 2: " + page + " (StandardTileData)", screens[1]);
            Assert.Contains("Title: Harbour Radio", screens[1]);
            Assert.Contains("page: " + page, screens[1]);
            Assert.Contains("app bar: add (disabled), remove, pin to start", screens[2]);
            // After the unpin, no tile 2 is left.
            Assert.DoesNotContain("tile 2", screens[2]);
        }

        [Fact]
        public void TheUpdatePromptIsAnsweredEitherWay()
        {
            // The first run answers 1 (cancel) and the second answers 0 (update).
            string[] screens = Run(new[] { "launch", "--", "button 1" }, new[] { "launch", "--", "button 0" });

            Assert.Contains("message box: Update available: ", screens[1]);
            Assert.DoesNotContain("web browser", screens[1]);
            // Answering update opens the store's address in the web browser.
            Assert.StartsWith(Environment.NewLine + "message box: Update available: A new version of this app is available. Update now? [0 update] [1 cancel]" + Environment.NewLine + "web browser: http://store.example/news", screens[2]);
        }

        [Fact]
        public void AToastThatComesWhileTheAppRunsIsShownAndOpensItsPage()
        {
            string partner = Views + "PartnerPano.xaml?sourceId=testwire&mkt=en-us";
            // The toast command holds source, text and page URI separated by "|"; tapping the
            // toast opens that page.
            string[] screens = Run(new[] { "launch", "--", "tap settings", "toggle 1", "back", "toast Test Wire|Top story|" + partner, "tap toast" });

            Assert.Contains("toast: Test Wire: Top story (" + partner + ")", screens[4]);
            Assert.StartsWith(Environment.NewLine + "page: " + partner, screens[5]);
            // A push channel was registered with the notification service.
            Assert.Contains(Registrations.Values, channel => channel.StartsWith("urn:push-channel:"));
        }

        [Fact]
        public void NotificationsTurnedOffRightAfterAStartAreUnregistered()
        {
            // Notifications are toggled on and off across two launches, and the settings are
            // printed after each toggle.
            string shown = HostProcesses(new[] { "launch", "--", "tap settings", "toggle 1" }, new[] { "settings" }, new[] { "launch", "--", "tap settings", "toggle 1" }, new[] { "settings" });
            string token = Regex.Match(shown, "IsoNotificationServiceProviderToken: (\\w+)").Groups[1].Value;

            Assert.NotEmpty(token);
            // The token appears in only one settings print, so the second toggle removed it.
            Assert.Single(Regex.Matches(shown, "IsoNotificationServiceProviderToken"));
            // No registration key ends with the token any more, so the channel was unregistered.
            Assert.DoesNotContain(Registrations.Keys, key => key.EndsWith("/" + token));
        }
    }
}
