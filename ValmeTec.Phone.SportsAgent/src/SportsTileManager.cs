/*
 * Fetches tile content XML from a URL, maps it to a CMSTileData, and hands that to
 * HeroTileUpdateDataProvider to draw a primary or secondary tile with a fixed theme image and
 * color. UpdateAppTile is the entry point: it downloads synchronously, parses the content and
 * reports whether the tile was created.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using System.Linq;
using BackgroundServices;
using BackgroundServices.TileManagement;
using BackgroundServices.Utils;
using System.Net.Http;
using Microsoft.Phone.Shell;

namespace ValmeTec.Phone.SportsAgent
{
    public class SportsTileManager
    {
        const string SportsThemeImage = "/Sports_Theme.png";
        static readonly System.Windows.Media.Color SportsThemeColor = System.Windows.Media.Color.FromArgb(255, 91, 57, 182); // default sports background color

        /// <summary>
        /// Reads the visual/binding elements. For the templates containing 310x150, 150x150 and
        /// 310x310 in turn, it takes the first match's image src into ImageUri1, 2 and 3, and the
        /// 310x310 binding also supplies the Headline text. Any missing element or attribute throws
        /// and is caught, and the method then returns null.
        /// </summary>
        internal static CMSTileData Deserialize(string content)
        {
            CMSTileData newCMSTileData = new CMSTileData();
            try
            {
                XDocument document = XDocument.Parse(content);

                XElement root = document.Root;

                if (root != null)
                {
                    var visual = root.Element("visual");
                    var binding = visual.Elements("binding").Where(element => element.Attribute("template").Value.Contains("310x150")).FirstOrDefault();
                    newCMSTileData.ImageUri1 = binding.Element("image").Attribute("src").Value;

                    binding = visual.Elements("binding").Where(element => element.Attribute("template").Value.Contains("150x150")).FirstOrDefault();
                    newCMSTileData.ImageUri2 = binding.Element("image").Attribute("src").Value;

                    binding = visual.Elements("binding").Where(element => element.Attribute("template").Value.Contains("310x310")).FirstOrDefault();
                    newCMSTileData.ImageUri3 = binding.Element("image").Attribute("src").Value;
                    newCMSTileData.Headline = binding.Element("text").Value;
                }
            }
            catch ( Exception ex) {
                newCMSTileData = null;
            }
            return newCMSTileData;
        }

        /// <summary>
        /// Blocks on the task's Result, so the calling thread waits for the download. Request
        /// failures are not caught here and pass to the caller.
        /// </summary>
        internal static CMSTileData DownloadTileContent(string liveTileURL)
        {
            var liveTileResponseTask = TileHTTPHelper.GetAsync(liveTileURL);
            var liveTileResponse = liveTileResponseTask.Result;
            var liveTileContentAsString = TileHTTPHelper.GetContentAsStringAsync(liveTileResponse);
            return Deserialize(liveTileContentAsString);
        }

        public static bool UpdateAppTile(TileType tileType, ShellTile shellTile, string liveTileUrl, string tileTitle, string tileUniqueIdentifierForSecondaryTileImage)
        {
            CMSTileData data = DownloadTileContent(liveTileUrl);

            // A null result means parsing failed, and the tile is left untouched.
            if (data != null)
            {
                HeroTileUpdateDataProvider dataProvider = new HeroTileUpdateDataProvider(tileTitle, SportsThemeImage, data, SportsThemeColor);
                dataProvider.CreateTile(tileType, shellTile, tileUniqueIdentifierForSecondaryTileImage);
                return true;
            }
            else {
                return false;
            }
        }

     }
}
