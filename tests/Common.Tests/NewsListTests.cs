/*
 * Checks that news pages fill their lists from the topic search and from RSS and Atom feeds served
 * by the test content server, using the shared app container. Feed pages come from RssPanels,
 * which takes comma-separated feed addresses and panel names in the same order, realizes every
 * panel and requires each one to reach Ready before items are read.
 */
using System;
using System.Linq;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.ViewModels;
using ValmeTec.Phone.Controls;
using Xunit;

namespace PhoneTests
{
    /// <summary>News lists: a topic from the news search service, and RSS or Atom feeds.</summary>
    public class NewsListTests
    {
        [Fact]
        public void NewsPageListsTheHeadlinesOfATopic()
        {
            // The topic page is resolved with a title, a search query, the BDITopic type and the
            // market, and its single panel holds the results.
            var page = (PanelPage)CommonApp.Container.ResolveNamed<IPageViewModel, string, string, NewsType, string>("News", "Storm", "storm damage", NewsType.BDITopic, "en-us");
            var panel = (EntityListPanel)page.Panel;

            Assert.Equal(PanelState.Ready, CommonApp.Settled(panel));
            // The main results only: an article (search markers removed) and a cluster's first article.
            Assert.Equal(new[] { "Storm damage counted", "Roads reopen" }, panel.Items.Select(item => item.Headline));
            Assert.Equal(NewsItemType.Photo, panel.Items[0].Type);
            Assert.Equal(NewsItemType.Story, panel.Items[1].Type);
        }

        /// <summary>
        /// feeds and names are parallel comma-separated lists, where the first name titles the
        /// first feed's panel. For example, "Top,Metro" gives Top to the RSS file and Metro to the
        /// Atom file.
        /// </summary>
        static EntityListPanel[] RssPanels(string feeds, string names)
        {
            var page = (MultiNewsPage)CommonApp.Container.ResolveNamed<IPageViewModel, string, NewsType, string, string>("MultiNews", "Coast Daily", NewsType.RSSSource, feeds, names);
            Assert.Equal(PageState.Ready, CommonApp.Settled(page));
            EntityListPanel[] panels = page.Panels.Cast<EntityListPanel>().ToArray();
            foreach (EntityListPanel panel in panels)
            {
                // Every panel is realized and settled before it is returned, so callers can read
                // items straight away.
                panel.Realize();
                Assert.Equal(PanelState.Ready, CommonApp.Settled(panel));
            }
            return panels;
        }

        [Fact]
        public void RssSourcePageHasAPanelPerFeed()
        {
            EntityListPanel[] panels = RssPanels(TestPhone.Url("/common/rss/feed.xml") + "," + TestPhone.Url("/common/rss/atom.xml"), "Top,Metro");

            Assert.Equal(new[] { "Top", "Metro" }, panels.Select(panel => panel.Title));
            // An item without a link is left out; a thumbnail over 350 pixels gives way to a small enclosure.
            Assert.Equal(new[] { "Tides & times", "Big picture" }, panels[0].Items.Select(item => item.Headline));
            Assert.Equal(new[] { "http://coast.example/tides.jpg", "http://coast.example/big-small.jpg" }, panels[0].Items.Select(item => item.Image));
            Assert.Equal("Coast Daily & Co", panels[0].Items[0].Source);
            Assert.Equal(new DateTime(2026, 12, 13, 6, 30, 0), panels[0].Items[0].UpdatedTimeUtc);
            // Atom: the entry's link href and its date in UTC.
            Assert.Equal("Trains run late", panels[1].Items.Single().Headline);
            Assert.Equal("Metro Atom", panels[1].Items.Single().Source);
            Assert.Equal(new DateTime(2026, 12, 13, 8, 0, 0), panels[1].Items.Single().UpdatedTimeUtc);
        }

        [Fact]
        public void RssFeedIsCutAtFiftyItems()
        {
            EntityListPanel panel = RssPanels(TestPhone.Url("/common/rss/long.xml"), "Long").Single();

            // Exactly fifty items are kept. The last kept item being Item 50 shows that the list
            // is cut after the fiftieth feed item.
            Assert.Equal(50, panel.Items.Count);
            Assert.Equal("Item 50", panel.Items.Last().Headline);
        }
    }
}
