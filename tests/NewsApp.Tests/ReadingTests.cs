/*
 * Drives the news app through the phone host and checks the printed screens for topics, sources,
 * editions, RSS feeds, the reader, slideshows, video and ads. Each array passed to Run becomes a
 * host process of its own, all sharing one store folder, and Run splits their joined output at the
 * host's "> " echo lines, so a later process's launch output lands in the screen of the previous
 * process's last command. The constructor repackages the test configuration before each test.
 */
using System.Linq;
using System.Net;
using Xunit;
using static PhoneTests.NewsAppTests;
using static PhoneTests.TestPhone;

namespace PhoneTests
{
    /// <summary>
    /// Reading news in the app as the phone runs it: the host launches it with
    /// the test configuration and data (tests/data/common) and passes on the user's commands.
    /// </summary>
    public class ReadingTests
    {
        /// <summary>The test configuration, as NewsAppTests lays it.</summary>
        public ReadingTests() => Package();

        [Fact]
        public void ATopicAndASourceOpenAsNewsLists()
        {
            // The Coast launch has no commands of its own, so its output joins screens[1] after
            // the topic's "open 0".
            string[] screens = Run(
                new[] { "launch", Views + "News.xaml?name=Harbour&id=harbour&type=BDITopic&entitytype=topic&mkt=en-us", "--", "open 0" },
                new[] { "launch", Views + "News.xaml?name=Coast&id=site%3Acoast.example&type=BDISource&entitytype=source&mkt=en-us" });

            Assert.Contains("Headline=Storm damage counted", screens[0]);
            // Opening the topic's first item hands its link to the web browser rather than a page.
            Assert.Contains("web browser: http://news.example/storm", screens[1]);
            // Searching only from the Coast launch onward keeps the topic's headlines out of this
            // check.
            Assert.Contains("Headline=Tides this week", screens[1].Substring(screens[1].IndexOf("News.xaml?name=Coast")));
        }

        [Fact]
        public void AnEditionAndAnRssSourceOpenWithAPanelPerFeed()
        {
            // Both feed URLs go in one rssfeed value, comma-joined and URL-encoded so the comma
            // and the URLs' own characters survive inside the query; rssnames carries Coast and
            // Metro the same way.
            string feeds = WebUtility.UrlEncode(Url("/common/rss/feed.xml") + "," + Url("/common/rss/atom.xml"));
            // Screens: 0 launch, 1 select 1, 2 more plus the RSS launch, 3 the RSS page's select
            // 1.
            string[] screens = Run(
                new[] { "launch", "--", "select 1", "more" },
                new[] { "launch", Views + "MultiNews.xaml?name=Coast&id=coast&type=RSSSource&entitytype=source&rssnames=Coast%2CMetro&mkt=en-us&rssfeed=" + feeds, "--", "select 1" });

            // "more" on the second panel opens that panel's own MultiNews page, keeping the panel
            // selected.
            Assert.Contains("page: " + Views + "MultiNews.xaml?name=Sports&id=sports&type=Bedrock", screens[2]);
            Assert.Contains("MultiNewsPage: SelectedPanelIndex=1", screens[2]);
            Assert.Contains("Title=Coast", screens[3]);
            Assert.Contains("Headline=Tides & times", screens[3]);
            Assert.Contains("Headline=Trains run late", screens[3]);
        }

        [Fact]
        public void TheReaderShowsTheArticlesBlocksAndKeepsTheLargerFont()
        {
            // Screens 0 to 6 follow launch and the seven commands; the second launch's error page
            // is appended to screens[6].
            string[] screens = Run(
                new[] { "launch", "--", "open 0", "tap larger", "tap larger", "back", "select 1", "open 0" },
                new[] { "launch", Views + "ArticleReader.xaml?contentId=NONE" });

            Assert.Contains("Headline: Content=Talks resume & hopes rise", screens[1]);
            Assert.Contains("InlineVideo: Url=", screens[1]);
            Assert.Contains("InlineSlideshow: Url=", screens[1]);
            // Two taps raise the font ratio to 1.3.
            Assert.Contains("view: FontRatio=1.3", screens[3]);
            // Another article opened after going back still shows 1.3 and a disabled larger
            // button, so the ratio is kept.
            Assert.Contains("Headline: Content=Final goes to extra time", screens[6]);
            Assert.Contains("view: FontRatio=1.3", screens[6]);
            Assert.Contains("larger (disabled)", screens[6]);
            Assert.Contains("ArticlePanel: IsVirtualized=False, ContentId=NONE, State=Error", screens[6]);
        }

        [Fact]
        public void ASlideshowOpensFromAnArticleAndOnItsOwnAndWalksItsSlides()
        {
            // Screens: 0 launch, 1 article, 2 its slideshow, 3 and 4 back, 5 slideshow from the
            // list, 6 slide two, 7 back to the list.
            string[] screens = Run(new[] { "launch", "--", "open 0", "open 6", "back", "back", "open 1", "select 1", "back" });

            // Block 6 of the article opens the slideshow in article context at the slide after the
            // first, on a black frame.
            Assert.Contains("page: " + Views + "Slideshow.xaml?contentId=A1&context=article&startIdx=1", screens[2]);
            Assert.Contains("view: SlideshowView.SelectedIndex=1, frame Background=#FF000000", screens[2]);
            // Opened from the list the slideshow starts at the first slide, captioned with its
            // position.
            Assert.Contains("CaptionTitle=1 of 2 Dawn", screens[5]);
            Assert.Contains("view: SlideshowView.SelectedIndex=0", screens[5]);
            Assert.Contains("view: SlideshowView.SelectedIndex=1", screens[6]);
            // Leaving the slideshow no longer sets the frame's background.
            Assert.DoesNotContain("frame Background", screens[7]);
        }

        [Fact]
        public void AVideoOpensTheMediaPlayerWithItsFile()
        {
            string[] screens = Run(new[] { "launch", "--", "open 2" });

            // Removing carriage returns lets the check pass on either line ending; the screen
            // starts with the newline left after the "> open 2" echo.
            Assert.StartsWith("\nmedia player: " + Url("/videos/storm-103.mp4") + "\n", screens[1].Replace("\r", ""));
        }

        [Fact]
        public void AdsStandInTheListsAndTheArticle()
        {
            string[] screens = Run(new[] { "launch", "--", "open 0" });

            // The \s+ spans the break between an entity's line and its data line; the ad stands
            // fourth in the list.
            Assert.Matches("\\[3\\] EntityViewModel: Type=Ad\\s+Data: Ad: ApplicationId=test-ads-app, AdUnitId=cluster-world", screens[0]);
            Assert.Matches("InlineAd: BlockType=InlineAd\\s+Ad: Ad: ApplicationId=test-ads-app, AdUnitId=unit-1", screens[1]);
        }
    }
}
