/*
 * Drives the weather background agent and its tile classes against the test host. Helpers build
 * host step arrays: Put installs the served configuration file, Position sets or clears the GPS
 * fix, and RunAgent runs the scheduled agent. Host and HostProcesses run such steps and return the
 * text they show; tests split that text on the agent's prefix to check each run separately. Other
 * tests call WeatherTileDataManager, WeatherTileDataProvider and SingleTileGenerator directly
 * after Configure. Configure loads the served configuration with chosen keys overridden and drops
 * the cached home tile reply, so each lookup fetches again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net.Http;
using System.Runtime.Serialization;
using SkiaSharp;
using ValmeTec.Phone.WeatherBackgroundAgent;
using ValmeTec.Phone.WeatherSharedServices;
using Xunit;
using static PhoneTests.TestPhone;

namespace PhoneTests
{
    /// <summary>The weather agent run on the configuration the weather app writes.</summary>
    public class WeatherAgentTests
    {
        /// <summary>
        /// The Paris secondary tile's navigation URI; locationId is the URL-encoded "Paris,
        /// Ile-de-France, France".
        /// </summary>
        const string ParisTile = "/MainPage.xaml?tileId=Paris&locationId=Paris%2C%20Ile-de-France%2C%20France";
        /// <summary>
        /// A latitude,longitude fix in Bellevue, passed to Position.
        /// </summary>
        const string Bellevue = "47.6101,-122.2015";
        static readonly string[] RunAgent = { "run-agent", "ValmeTec.Phone.WeatherBackgroundAgent" };
        /// <summary>
        /// A host step that stores the served config.xml under WeatherConfigurationCache.FileName.
        /// </summary>
        static string[] Put() => new[] { "put", WeatherConfigurationCache.FileName, Url("/weather/config.xml") };
        static string[] Position(string position) => new[] { "position", position };

        [Fact]
        public void HomeAndPlaceTilesGetTheirPicturesWithAndWithoutGps()
        {
            // Pins the Paris tile, then runs the agent once with a Bellevue fix and once with no
            // fix, so both runs must draw the same two tiles.
            string shown = HostProcesses(Put(), new[] { "pin", ParisTile, "Paris" }, Position(Bellevue), RunAgent, Position("none"), RunAgent);

            // Splitting on the agent's prefix gives the text before the first run plus one piece
            // per run: two runs give three pieces, and runs[1..] skips the leading piece.
            string[] runs = shown.Split("agent ValmeTec.Phone.WeatherBackgroundAgent.ScheduledAgent: ");
            Assert.Equal(3, runs.Length);
            foreach (string run in runs[1..])
            {
                Assert.StartsWith("completed", run);
                Assert.Contains("tile 1: / (FlipTileData)", run);
                // The home tile's medium picture is 336x336 and its small one 159x159, each stored
                // under Shared/ShellContent.
                Assert.Contains("  BackgroundImage: isostore:/Shared/ShellContent/Home/HomeFlipMediumHome.jpg (336x336, ", run);
                Assert.Contains("  SmallBackgroundImage: isostore:/Shared/ShellContent/Home/HomeFlipSmallHome.jpg (159x159, ", run);
                Assert.Contains("  Title: Weather", run);
                Assert.Contains("tile 2: " + ParisTile + " (FlipTileData)", run);
                Assert.Contains("  BackgroundImage: isostore:/Shared/ShellContent/Paris/ParisFlipMediumSecondary.jpg (336x336, ", run);
                Assert.Contains("  SmallBackgroundImage: isostore:/Shared/ShellContent/Paris/ParisFlipSmallSecondary.jpg (159x159, ", run);
                // Each run stores a CurrentLocation setting, whether or not a fix is available.
                Assert.Contains("setting CurrentLocation: GeocodeLocation", run);
            }
        }

        [Fact]
        public void TheLockScreenGetsANewPictureEachRunOnlyWhileTheAppProvidesIt()
        {
            // One agent run happens before the lock-screen step and two after it, giving three
            // runs to compare.
            string shown = HostProcesses(Put(), RunAgent, new[] { "lock-screen" }, RunAgent, RunAgent);

            string[] runs = shown.Split("agent ValmeTec.Phone.WeatherBackgroundAgent.ScheduledAgent: ");
            Assert.DoesNotContain("LockScreen/", runs[1]);
            // Before the lock-screen step, the run leaves the default picture and writes no
            // LockScreen file.
            Assert.EndsWith("lock screen: ms-appx:///DefaultLockScreen.jpg" + Environment.NewLine, runs[1]);
            Assert.Contains("lock screen: ms-appdata:///Local/Shared/ShellContent/LockScreen/LockScreen1.jpg (480x800, ", runs[2]);
            // Each later run writes the next numbered 480x800 picture, first 1 and then 2.
            Assert.Contains("lock screen: ms-appdata:///Local/Shared/ShellContent/LockScreen/LockScreen2.jpg (480x800, ", runs[3]);
        }

        [Fact]
        public void WithoutTileServicePermissionNothingIsDrawn()
        {
            // TileServicePermission set to false in the loaded configuration.
            Configure(("TileServicePermission", false));
            string shown = Host(new[] { "lock-screen" }, RunAgent);

            Assert.Contains("completed", shown);
            Assert.Contains("tile 1: / (no data)", shown);
            // Both the line before the next "agent" report and the end of the output show the
            // default lock screen, so no lock picture is drawn.
            Assert.Contains("lock screen: ms-appx:///DefaultLockScreen.jpg" + Environment.NewLine + "agent", shown);
            Assert.EndsWith("lock screen: ms-appx:///DefaultLockScreen.jpg" + Environment.NewLine, shown);
        }

        [Fact]
        public void GpsWithinTheThresholdKeepsTheCachedPlaceAndBeyondItLooksUpTheNewOne()
        {
            // The unmodified configuration; the fixes below run in order, so each lookup starts
            // from the place left by the one before.
            Configure();
            Assert.Contains("<loc>Bellevue</loc>", HomeTileXml(Bellevue));
            // The maps reply for this point, 1.1 km away, says Redmond: within 2 km it is not asked.
            Assert.Contains("<loc>Bellevue</loc>", HomeTileXml("47.62,-122.2"));
            // This point lies beyond the 2 km threshold, so the place is looked up afresh and
            // becomes Redmond.
            Assert.Contains("<loc>Redmond</loc>", HomeTileXml("47.674,-122.1215"));
            // With no fix, the last looked-up place, Redmond, is kept rather than home.
            Assert.Contains("<loc>Redmond</loc>", HomeTileXml("none"));
        }

        [Fact]
        public void WithoutAFixOrWithoutTrackingTheHomePlaceIsUsed()
        {
            Configure();
            // In a freshly configured store, no fix gives the home place, Seattle.
            Assert.Contains("<loc>Seattle</loc>", HomeTileXml("none"));
            // A point the maps service does not know leaves home too.
            Assert.Contains("<loc>Seattle</loc>", HomeTileXml("10,10"));
            // With LocationTracking off, even a valid Bellevue fix is ignored in favour of home.
            Configure(("LocationTracking", false));
            Assert.Contains("<loc>Seattle</loc>", HomeTileXml(Bellevue));
        }

        [Fact]
        public void TheTileUrlIsTianQisForChinaInTheChineseRegionElseTheLiveTileTemplateFilledIn()
        {
            // The live tile URL template whose placeholders the code fills in.
            const string template = "{middletierhosttile}/weather/{unit}/{lang}/{mkt}/{region}/{appid}/{city},{latitude},{longitude}.xml";
            CultureInfo culture = CultureInfo.CurrentCulture;
            // fr-FR uses a decimal comma, so the tile lookups run under a culture whose number
            // format differs; the previous culture is restored in finally.
            CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
            try
            {
                // With Region set to CN, a Chinese city gets the China service reply, while Paris
                // still gets the normal one.
                Configure(("Region", "CN"));
                Assert.Contains("<loc>Beijing TianQi</loc>", WeatherTileDataManager.GetSecondaryTileResponse("Beijing, Beijing, China").Content);
                Assert.Contains("<loc>Paris</loc>", WeatherTileDataManager.GetSecondaryTileResponse("Paris, Ile-de-France, France").Content);
                // Configure starts again from the served configuration, so Region is no longer CN
                // and Beijing gets the filled template's reply.
                Configure(("ServerUriForLiveTile", template));
                Assert.Contains("<loc>Beijing</loc>", WeatherTileDataManager.GetSecondaryTileResponse("Beijing, Beijing, China").Content);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void TheTileXmlGivesTheTextsAndPictureAddressesByImageId()
        {
            Configure();
            // The secondary tile's data is looked up by the Paris URI; the fix is cleared before
            // the home tile's lookup.
            WeatherAppTileData paris = (WeatherAppTileData)new WeatherTileDataProvider().GetData(AppTileCategory.Secondary, new Uri(ParisTile, UriKind.Relative));
            Host(Position("none"));
            WeatherAppTileData home = (WeatherAppTileData)new WeatherTileDataProvider().GetData(AppTileCategory.Home, new Uri("/", UriKind.Relative));

            Assert.Equal(new[] { "Paris", "Sunny", "21", "°C", "24°", "14°" }, new[] { paris.LocationName, paris.WeatherCondition, paris.Temperature, paris.Unit, paris.TodayHi, paris.TodayLo });
            Assert.True(paris.isHiLoAvailable);
            // The XML carries two alerts for Paris.
            Assert.Equal(2, paris.alertCount);
            Assert.Equal(Url("/images/square.jpg"), paris.ImageUrlSmall);
            Assert.Equal(Url("/images/large.jpg"), paris.ImageUrlLarge);
            // Each image URL comes from its image id in the tile XML, so the medium tile takes the
            // wide picture.
            Assert.Equal(Url("/images/wide.jpg"), paris.ImageUrlMedium);
            Assert.Equal(Url("/images/lock.jpg"), paris.ImageUrlLock);
            // Only the first forecast's high and low count.
            Assert.Equal("°F", home.Unit);
            Assert.False(home.isHiLoAvailable);
            Assert.Null(home.TodayHi);
        }

        [Fact]
        public void ALandscapePictureIsCroppedToTheSmallTileNotSqueezed()
        {
            Configure();
            // Only the Paris tile data matters here; its picture bytes are replaced by the drawn
            // JPEG below.
            WeatherAppTileData paris = (WeatherAppTileData)new WeatherTileDataProvider().GetData(AppTileCategory.Secondary, new Uri(ParisTile, UriKind.Relative));
            // 400x200: the left quarter red, the middle half green, the right quarter blue.
            using (SKBitmap picture = new SKBitmap(400, 200))
            using (SKCanvas canvas = new SKCanvas(picture))
            {
                canvas.Clear(SKColors.Lime);
                using (SKPaint red = new SKPaint { Color = SKColors.Red }, blue = new SKPaint { Color = SKColors.Blue })
                {
                    canvas.DrawRect(0, 0, 100, 200, red);
                    canvas.DrawRect(300, 0, 100, 200, blue);
                }
                // Encoded at quality 100, so the colours at the crop edge stay distinct after
                // decoding.
                using (SKData jpeg = picture.Encode(SKEncodedImageFormat.Jpeg, 100))
                    paris.ImageBytes = jpeg.ToArray();
            }
            // The FlipSmall generator produces the 159x159 small tile.
            SingleTileGenerator generator = new SingleTileGenerator(AppTileType.FlipSmall);
            generator.SetTileData(paris, "Landscape", "Paris");

            // A non-null local path shows the tile image was written to isolated storage.
            Assert.NotNull(generator.GetLocalImagePath());
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (Stream file = store.OpenFile(generator.GetImageFilePath(), FileMode.Open))
            using (SKBitmap tile = SKBitmap.Decode(file))
            {
                Assert.Equal((159, 159), (tile.Width, tile.Height));
                // Cropped, the tile is the middle half, green to its left edge; squeezed, that edge
                // would be red. Column 3 is left of the texts, which start 5 pixels in.
                SKColor edge = tile.GetPixel(3, 80);
                // Green dominating at the left edge shows only the middle half of the picture was
                // kept.
                Assert.True(edge.Green > edge.Red && edge.Green > edge.Blue, "left edge " + edge);
            }
        }

        [Fact]
        public void LockScreenFileNamesCycleThroughFive()
        {
            WeatherTileDataProvider provider = new WeatherTileDataProvider();

            // An empty URI gives LockScreen0 and the default picture gives LockScreen1.
            Assert.Equal("LockScreen0", provider.GetLockscreenFileName(""));
            Assert.Equal("LockScreen1", provider.GetLockscreenFileName("ms-appx:///DefaultLockScreen.jpg"));
            // A numbered file gives the next number, so 3 becomes 4.
            Assert.Equal("LockScreen4", provider.GetLockscreenFileName("ms-appdata:///Local/Shared/ShellContent/LockScreen/LockScreen3.jpg"));
            // 4 wraps to 0, so the names cycle through 0 to 4.
            Assert.Equal("LockScreen0", provider.GetLockscreenFileName("ms-appdata:///Local/Shared/ShellContent/LockScreen/LockScreen4.jpg"));
        }

        /// <summary>
        /// A fresh store with the test configuration, as the weather app writes it, with changes;
        /// the agent's process-wide tile reply is dropped, as a new agent process starts without it.
        /// </summary>
        static void Configure(params (string Key, object Value)[] changes)
        {
            Host(Reset);
            // The object values include Dictionary<string, GeocodeLocation>, which
            // DataContractSerializer must be given as a known type to read.
            DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>), new[] { typeof(Dictionary<string, GeocodeLocation>) });
            using (HttpClient client = new HttpClient())
            {
                // Blocks on the HTTP download of the served config.xml, applies the overrides,
                // then stores the result through UpdateConfig.
                Dictionary<string, object> configuration = (Dictionary<string, object>)serializer.ReadObject(client.GetStreamAsync(Url("/weather/config.xml")).Result);
                foreach ((string key, object value) in changes)
                    configuration[key] = value;
                WeatherConfigurationCache.Instance.UpdateConfig(configuration);
            }
            WeatherTileDataManager.ClearPrimaryTileResponseCache();
        }

        /// <summary>The home tile's weather XML for an agent run at the position.</summary>
        static string HomeTileXml(string position)
        {
            Host(Position(position));
            // Dropping the cached reply makes each call depend on this position. The looked-up
            // place still carries over between calls, and the threshold test relies on that.
            WeatherTileDataManager.ClearPrimaryTileResponseCache();
            return WeatherTileDataManager.GetPrimaryTileResponse().Content;
        }
    }
}
