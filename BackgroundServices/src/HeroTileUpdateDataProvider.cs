using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BackgroundServices.TileManagement;
using BackgroundServices.Utils;
using Microsoft.Phone.Shell;
using Newtonsoft.Json.Linq;

namespace BackgroundServices
{
    /// <summary>
    /// Makes a flip tile from one story: its wide picture on the wide front, its square picture on
    /// the medium and small fronts, the large picture (or the back image over the theme colour) on
    /// the backs, and its headline as back content. The story is given as CMS tile data, or read
    /// from the first Hero cluster of a cluster-group feed. The faces are written and cached through
    /// TileManagerHelper, so the tile can be rebuilt from the cache when there is no network.
    /// </summary>
    public class HeroTileUpdateDataProvider : ITileUpdateDataProvider
    {
        const int SmallTileSize = 159;

        string title;
        string backImage;
        string dataUrl;
        CMSTileData data;
        Color themeColor;
        // With no max-age on the feed, the images never expire.
        DateTime timeToLive = DateTime.MaxValue;

        /// <summary>
        /// Reads the story from the cluster-group feed at dataUrl. No caller asks for a cycle
        /// tile: the tile is always a flip tile.
        /// </summary>
        public HeroTileUpdateDataProvider(string title, string backImage, string dataUrl, bool cycleTile, Color themeColor)
        {
            this.title = title;
            this.backImage = backImage;
            this.dataUrl = dataUrl;
            this.themeColor = themeColor;
        }

        public HeroTileUpdateDataProvider(string title, string backImage, CMSTileData data, Color themeColor)
        {
            this.title = title;
            this.backImage = backImage;
            this.data = data;
            this.themeColor = themeColor;
        }

        /// <summary>
        /// Online, reads the story and updates the primary tile; offline, rebuilds it from the
        /// cached, unexpired images.
        /// </summary>
        public void CreatePrimaryTile()
        {
            new TileManager(this, TileCacheManager.Instance()).UpdateAppTile();
        }

        /// <summary>
        /// The primary tile's images go under PRIMARY_TILE; a secondary tile's under its id, which
        /// its navigation URI contains, so that TileUpdateHelper finds it.
        /// </summary>
        public void CreateTile(TileType tileType, ShellTile shellTile, string tileUniqueIdentifierForSecondaryTileImage)
        {
            string tileId = tileType == TileType.Primary ? TileConfigConstants.PrimaryTileId : tileUniqueIdentifierForSecondaryTileImage;
            new TileManagerHelper(TileCacheManager.Instance()).UpdateTile(GetTileUpdateData(tileId, tileType));
        }

        public TileUpdateData GetTileUpdateDataForPrimaryTile()
        {
            return GetTileUpdateData(TileConfigConstants.PrimaryTileId, TileType.Primary);
        }

        public IEnumerable<TileUpdateData> GetTileUpdateDataForSecondaryTiles()
        {
            return null;
        }

        /// <summary>Null, and so no update, when the feed holds no Hero cluster.</summary>
        private TileUpdateData GetTileUpdateData(string tileId, TileType tileType)
        {
            if (data == null)
                data = ReadHeroCluster();
            if (data == null)
                return null;

            byte[] widePicture = Download(data.ImageUri1);
            byte[] squarePicture = Download(data.ImageUri2);
            byte[] largePicture = Download(data.ImageUri3);
            int wideWidth = TileConfigConstants.WideTileWidth, wideHeight = TileConfigConstants.WideTileHeight;
            int mediumWidth = TileConfigConstants.MediumTileWidth, mediumHeight = TileConfigConstants.MediumTileHeight;

            return new TileUpdateData
            {
                TileId = tileId,
                TileType = tileType,
                TileTemplateType = TileTemplateType.FLIP,
                TileInfo = new FlipTileDataWrapper
                {
                    Title = title,
                    BackContent = data.Headline,
                    WideBackContent = data.Headline,
                    WideBackgroundImageInfo = CreateFace("WideFront", wideWidth, wideHeight, widePicture),
                    BackgroundImageInfo = CreateFace("MediumFront", mediumWidth, mediumHeight, squarePicture),
                    SmallBackgroundImageInfo = CreateFace("SmallFront", SmallTileSize, SmallTileSize, squarePicture),
                    BackBackgroundImageInfo = CreateFace("MediumBack", mediumWidth, mediumHeight, largePicture),
                    WideBackBackgroundImageInfo = CreateFace("WideBack", wideWidth, wideHeight, null)
                }
            };
        }

        /// <summary>
        /// The first Hero cluster of the feed: its headline without markup, its default (high
        /// resolution) picture for the wide face and its rectangle picture for the square faces.
        /// </summary>
        private CMSTileData ReadHeroCluster()
        {
            HttpResponseMessage response = TileHTTPHelper.GetAsync(dataUrl).Result;
            response.EnsureSuccessStatusCode();
            TimeSpan? maxAge = TileHTTPHelper.GetTTL(response);
            if (maxAge.HasValue)
                timeToLive = DateTime.Now.Add(maxAge.Value);

            JObject feed = JObject.Parse(TileHTTPHelper.GetContentAsStringAsync(response));
            JToken hero = (feed["clusters"] ?? new JArray()).FirstOrDefault(cluster => (string)cluster["type"] == "Hero" && cluster["hero"]?["content"]?["headline"] != null)?["hero"];
            if (hero == null)
                return null;

            JToken images = hero["heroImage"]?["image"]?["images"] ?? new JArray();
            Func<string, string> imageUrl = name => (string)images.FirstOrDefault(image => (string)image["name"] == name)?["url"];
            string headline = Regex.Replace((string)hero["content"]["headline"], "<[^>]*>", " ");
            return new CMSTileData
            {
                Headline = WebUtility.HtmlDecode(Regex.Replace(headline, @"\s+", " ").Trim()),
                ImageUri1 = imageUrl("Default"),
                ImageUri2 = imageUrl("HeroComponentRectangle")
            };
        }

        /// <summary>Null when there is no picture or it can't be had, so the face keeps the theme colour.</summary>
        private static byte[] Download(string url)
        {
            if (string.IsNullOrEmpty(url))
                return null;
            HttpResponseMessage response = TileHTTPHelper.GetAsync(url).Result;
            return response.StatusCode == HttpStatusCode.OK ? TileHTTPHelper.GetContentAsByteAsync(response) : null;
        }

        /// <summary>
        /// Builds one face on the UI thread: the picture filling it, or the back image over the
        /// theme colour.
        /// </summary>
        private TileUIElementInfo CreateFace(string face, int width, int height, byte[] picture)
        {
            Grid grid = null;
            ManualResetEvent built = new ManualResetEvent(false);
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    grid = new Grid { Width = width, Height = height, Background = new SolidColorBrush(themeColor) };
                    if (picture == null)
                    {
                        grid.Children.Add(new Image { Source = new BitmapImage(new Uri(backImage, UriKind.Relative)) });
                    }
                    else
                    {
                        BitmapImage image = new BitmapImage();
                        image.SetSource(new MemoryStream(picture));
                        grid.Background = new ImageBrush { ImageSource = image, Stretch = Stretch.UniformToFill };
                    }
                }
                catch (Exception)
                {
                    // A picture that can't be decoded leaves the theme colour.
                }
                finally
                {
                    built.Set();
                }
            });
            built.WaitOne();

            return new TileUIElementInfo
            {
                UIElement = grid,
                TTL = timeToLive,
                ImageFileName = face + TileConfigConstants.ImageExtension
            };
        }
    }
}
