/*
 * Each test drives the phone host with command lists and checks the tile listing it prints. The
 * first two pin tiles, put cached TileUpdateData into the application settings under a tile id,
 * rebuild one tile with TileUpdateHelper.UpdateTile, and read the tiles back. The third checks how
 * a tile id is taken from a navigation URI.
 */
using System;
using System.IO.IsolatedStorage;
using BackgroundServices.TileManagement;
using Xunit;
using static PhoneTests.TestPhone;

namespace PhoneTests
{
    /// <summary>The rules the agents' tiles rest on: the tile cache and the tile ids.</summary>
    public class TileCacheTests
    {
        [Fact]
        public void OfflineRebuildShowsOnlyTheUnexpiredCachedImagesOnTheTileWhoseUriHoldsTheId()
        {
            // ShellTile keeps the primary tile "/" first and appends each pin after it, so T1 is
            // listed as tile 2 and T2 as tile 3.
            Host(Reset, new[] { "pin", "/Page.xaml?tileId=T1" }, new[] { "pin", "/Page.xaml?tileId=T2" });
            // One image's TTL is an hour ahead and the other's a minute past, so only live.jpg
            // should reach the tile.
            IsolatedStorageSettings.ApplicationSettings["T2"] = new TileUpdateData
            {
                TileId = "T2",
                TileTemplateType = TileTemplateType.FLIP,
                TileInfo = new FlipTileDataWrapper
                {
                    Title = "Cached",
                    BackgroundImageInfo = new TileUIElementInfo { ImageFileName = "live.jpg", TTL = DateTime.Now.AddHours(1) },
                    WideBackgroundImageInfo = new TileUIElementInfo { ImageFileName = "expired.jpg", TTL = DateTime.Now.AddMinutes(-1) }
                }
            };

            new TileUpdateHelper(TileCacheManager.Instance()).UpdateTile("T2");

            string shown = Host(new[] { "tiles" });
            string t2 = Tile(shown, 3);
            // Tile 2's header is followed at once by tile 3, so T1 shows no properties: rebuilding
            // T2 left T1 untouched.
            Assert.Contains("tile 2: /Page.xaml?tileId=T1 (FlipTileData)" + Environment.NewLine + "tile 3:", shown);
            Assert.Contains("  Title: Cached", t2);
            // A cached image is shown from isostore under Shared/ShellContent, in a folder named
            // after the tile id.
            Assert.Contains("  BackgroundImage: isostore:/Shared/ShellContent/T2/live.jpg", t2);
            Assert.DoesNotContain("expired.jpg", t2);
        }

        [Fact]
        public void OfflineRebuildLeavesATileWithoutCachedDataAsItIs()
        {
            // T3 has no cache entry at all, and T4 has one that names a template but carries no
            // TileInfo.
            Host(Reset, new[] { "pin", "/Page.xaml?tileId=T3", "Pinned" }, new[] { "pin", "/Page.xaml?tileId=T4", "Iconic" });
            IsolatedStorageSettings.ApplicationSettings["T4"] = new TileUpdateData { TileId = "T4", TileTemplateType = TileTemplateType.ICONIC };

            new TileUpdateHelper(TileCacheManager.Instance()).UpdateTile("T3");
            new TileUpdateHelper(TileCacheManager.Instance()).UpdateTile("T4");

            string shown = Host(new[] { "tiles" });
            // Both tiles keep the titles they were pinned with, so neither case blanks the tile.
            Assert.Contains("  Title: Pinned", Tile(shown, 2));
            Assert.Contains("  Title: Iconic", Tile(shown, 3));
        }

        [Fact]
        public void TileIdIsTheValueOfItsQueryKey()
        {
            // The id is read from the tileId key even when it is not the first key; a URI without
            // that key, or without a query, gives null.
            Assert.Equal("A", TileManager.ExtractTileId(new Uri("/Main.xaml?x=1&tileId=A", UriKind.Relative)));
            Assert.Null(TileManager.ExtractTileId(new Uri("/Main.xaml?x=1", UriKind.Relative)));
            Assert.Null(TileManager.ExtractTileId(new Uri("/", UriKind.Relative)));
        }
    }
}
