using System;
using System.IO;
using System.Linq;
using ValmeTec.Client.Types.ClusterGroupJson;
using ValmeTec.Client.Types.CommonJson;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Providers;
using ValmeTec.Phone.Common.Utils;
using Xunit;

namespace PhoneTests
{
    /// <summary>The cluster-group feed as BedrockUtils reads it, and the entity lists made of it.</summary>
    public class ClusterGroupTests
    {
        [Fact]
        public void BedrockNewsListReadsTheEntitiesOfTheFeed()
        {
            // Named "Bedrock" registration, given the cluster and the market. GetItems reads the
            // cluster-group feed from the test server.
            var provider = CommonApp.Container.ResolveNamed<IItemsProvider<EntityModel>, string, string>("Bedrock", "world", "en-us");

            EntityModel[] entities = provider.GetItems().Result.ToArray();

            Assert.Equal(new[] { "Talks resume & hopes rise", "Harbour in pictures", "Storm footage", "Final goes to extra time" }, entities.Select(e => e.Headline));
            Assert.Equal(new[] { EntityType.Article, EntityType.Slideshow, EntityType.Video, EntityType.Article }, entities.Select(e => e.Type));
            Assert.Equal(new[] { "A1", "S1", "V1", "A2" }, entities.Select(e => e.ContentId));
            Assert.Equal(TestPhone.Url("/images/square.jpg"), entities[0].ImageLowRes);
            Assert.Equal(TestPhone.Url("/images/large.jpg"), entities[0].ImageHighRes);
            Assert.Equal(new DateTime(2026, 12, 13, 6, 30, 0, DateTimeKind.Utc), entities[0].UpdatedTimeUtc);
            Assert.Equal("Test Wire", entities[0].Source);
        }

        [Fact]
        public void TransformKeepsHeroAndEntityListsAndSkipsUnknownClusters()
        {
            // Cluster types the transform does not know are dropped, so only three views come out.
            ClusterGroupView group = BedrockUtils.ClusterGroupTransform(Feed("cms/en-us/today.js"));

            Assert.Equal(new[] { ClusterTypeView.Hero, ClusterTypeView.EntityList, ClusterTypeView.EntityList }, group.Clusters.Select(c => c.ClusterType));
            HeroView hero = group.Clusters[0].Hero;
            // The hero headline stays HTML, unlike entity headlines, which are decoded.
            Assert.Equal("<p>Bridge <b>opens</b> &amp; traffic flows</p>", hero.Content.Headline);
            Assert.Equal(AnchorPoint.Top, hero.HeroImage.AnchorPoint);
            Assert.Equal("BreakingNews", hero.Template);
            ImageView rectangle = BedrockUtils.GetImageSize(hero.HeroImage.Image, ImageTypeView.HeroComponentRectangle);
            Assert.Equal(10, rectangle.FocalPointX);
            Assert.Equal(20, rectangle.FocalPointY);
            // Only the rectangle size carries focal points. The default size leaves them null.
            Assert.Null(BedrockUtils.GetImageSize(hero.HeroImage.Image, ImageTypeView.Default).FocalPointX);
            // Entity headlines are HTML-decoded; the image name is matched ignoring case.
            EntityView entity = group.Clusters[1].EntityList.Entities[0];
            Assert.Equal("Talks resume & hopes rise", entity.Content.Headline);
            Assert.Equal(ImageTypeView.Screen, entity.Image.Images[1].Name);
            Assert.Equal("The table", entity.Image.Caption);
            // An entity without an image object still has an image descriptor, with no images.
            Assert.Empty(group.Clusters[1].EntityList.Entities[1].Image.Images);
        }

        [Fact]
        public void TransformFailsOnAnUnknownImageNameOrANonNumericDate()
        {
            // An image name outside ImageTypeView throws instead of being skipped, so one bad
            // entity fails the whole transform. The feed is read leniently, with unquoted keys and
            // single quotes.
            Assert.Throws<ArgumentException>(() => BedrockUtils.ClusterGroupTransform(
                "{ clusters: [ { type: 'EntityList', entityList: { entities: [ { content: { headline: 'h' }, image: { images: [ { name: 'Huge', url: 'http://x.example/a.jpg', width: 1, height: 1 } ] } } ] } } ] }"));
            // A date given as a string, not a number, throws FormatException.
            Assert.Throws<FormatException>(() => BedrockUtils.ClusterGroupTransform(
                "{ clusters: [ { type: 'EntityList', entityList: { entities: [ { content: { headline: 'h', publicationDate: { published: { utctime: '2026-12-13T06:30:00Z' } } } } ] } } ] }"));
        }

        /// <summary>
        /// Test feeds name the server as {server}. It is replaced with the running test server's
        /// base URL so that links resolve to it.
        /// </summary>
        internal static string Feed(string path) =>
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "common", path)).Replace("{server}", TestPhone.Url(""));
    }
}
