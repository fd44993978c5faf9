/*
 * Turns a tile URL into a medium secondary tile image saved in isolated storage. The constructor
 * parses the URL's query for the entity and the directory name, and builds the file name from
 * them. It then reads the tile values cached in application settings and removes them, so each
 * cached set is used once. GetLocalImagePath renders the tile through the medium generator and
 * writes it as a JPEG under /Shared/ShellContent/<decodedentity>/. It returns an isostore URI, or
 * null if nothing was cached or the write failed.
 */
using ValmeTec.Phone.TileServices.Generators;
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Media.Imaging;
using BackgroundServices.TileManagement;
using BackgroundServices;

namespace ValmeTec.Phone.TileServices
{
    public class SingleTileGenertor
    {
        private TileData tileData;

        /// <summary>
        /// This is shared by all instances, so a read-and-remove by one instance empties the cache
        /// for every other.
        /// </summary>
        private static IsolatedStorageSettings userSettings = IsolatedStorageSettings.ApplicationSettings;

        private WriteableBitmap wbBack;

        private string ImageFileName;

        private string Directory;

        private IsolatedStorageFile isolatedStorageFile = IsolatedStorageFile.GetUserStoreForApplication();

        private string entity;

        private Uri path;

        public string Type;

        public string Name;

        public string url;


        private string ImageRootDir = "/Shared/ShellContent";


        /// <summary>
        /// The order matters: GetUrlParams sets entity, Directory and ImageFileName, and only then
        /// can the cache be read. The instrument argument passed on is not read by GetTileData.
        /// </summary>
        public SingleTileGenertor(string url)
        {
            this.url = url;
            GetUrlParams();
            tileData = GetTileData(entity);
        }

        public void GetUrlParams()
        {
            // The URL must contain '?', or indexing [1] throws. Only the text between the first
            // and second '?' is parsed.
            string parameters = url.ToString().Split('?')[1];
            string[] paramerterArr = parameters.Split('&');

            string dest = null;
            string panel = null;
            string decodedentity = null;

            if (paramerterArr != null)
            {
                foreach (string param in paramerterArr)
                {
                    // Each parameter needs an '='. A bare "flag" has no temp[1] and throws. Values
                    // are used undecoded.
                    string[] temp = param.Split('=');
                    switch (temp[0])
                    {
                        case "name":
                            string name = temp[1];
                            break;
                        case "entity":
                            entity = temp[1];
                            break;
                        case "LocalName":
                            string localanme = temp[1];
                            break;
                        case "dest":
                            dest = temp[1];
                            break;
                        case "panel":
                            panel = temp[1];
                            break;
                        case "decodedentity":
                            decodedentity = temp[1];
                            break;
                        default:
                            break;
                    }
                }
            }

            string pageId = dest + panel;
            Directory = decodedentity;
            // entity must have been present, or GetHashCode throws. For a hash of 12345, this
            // gives "12345_Secondary_Mediumfront" followed by ImageExtension. GetImageFilePath
            // then appends ".jpg" after that.
            ImageFileName = entity.GetHashCode().ToString() + "_" + TileType.Secondary + "_" + TileSize.Medium + "front" + TileConfigConstants.ImageExtension;

        }

        public Uri GetLocalImagePath()
        {
            // All three fields equal "-" only when none of those keys were cached, since
            // RetrieveCache returns "-" for a missing key. No image is made in that case.
            if (tileData.Ticker.Equals("-") && tileData.IndexName.Equals("-") && tileData.Change.Equals("-"))
            {
                return null;
            }

            // A cached ticker goes in as the name, so the tile shows it in preference to the index
            // name.
            var generator = TileUIGeneratorFactory.GetTileUIGenerator(TileSize.Medium, TileType.Secondary, TileTemplateType.Default, name:tileData.Ticker.Equals("-") ? string.Empty : tileData.Ticker);
            // The single-tile path renders on the current thread, so this method must be called on
            // the UI thread.
            var uiElment = generator.CreateTileUIElementForSingleTile(tileData);

            if (uiElment == null)
            {
                return null;
            }

            // Also stored in the path field. It is null if the write threw.
            path = WriteOneTileUIElementAsJpegToDisk(uiElment);

            return path;
        }

        public string GetImageFilePath()
        {
            return string.Format("{0}/{1}/{2}.jpg", ImageRootDir, this.Directory, ImageFileName);
        }

        public string GetImageDir()
        {
            return string.Format("{0}/{1}", ImageRootDir, this.Directory);
        }

        /// <summary>
        /// Returns "-" instead of null for a missing key. The tile generators display that value
        /// and test for it.
        /// </summary>
        public static string RetrieveCache(string key)
        {
            string result = "";
            if (userSettings.TryGetValue<string>(key, out result))
            {
                return result;
            }
            return "-";
        }

        /// <summary>
        /// Each value is read and then removed, and Save persists the removals. A second call
        /// without a fresh cache therefore gets "-" for every field.
        /// </summary>
        public TileData GetTileData(string instrument)
        {
            TileData tileData = new TileData();
            tileData.IndexName = RetrieveCache("name");
            removeFromCache("name");
            tileData.Change = RetrieveCache("ch");
            removeFromCache("ch");
            tileData.ChangePerc = RetrieveCache("chp");
            removeFromCache("chp");
            tileData.Date = RetrieveCache("Date");
            removeFromCache("Date");
            tileData.Ticker = RetrieveCache("Ticker");
            removeFromCache("Ticker");
            userSettings.Save();
            return tileData;
        }

        public static void removeFromCache(string key)
        {

            if (userSettings.Contains(key))
            {
                userSettings.Remove(key);
            }

        }

        /// <summary>
        /// Renders the element into a WriteableBitmap, creates the target directory if needed, and
        /// overwrites any existing file (FileMode.Create). When PixelHeight is 0, the file is left
        /// empty but the URI is still returned. Any exception returns null.
        /// </summary>
        public Uri WriteOneTileUIElementAsJpegToDisk(UIElement uiElement)
        {
            try
            {
                wbBack = new WriteableBitmap(uiElement, null);

                string dest = this.GetImageDir();

                if (!isolatedStorageFile.DirectoryExists(dest))
                {
                    isolatedStorageFile.CreateDirectory(dest);
                }

                string path = this.GetImageFilePath();

                using (var stream = new IsolatedStorageFileStream(path, FileMode.Create, isolatedStorageFile))
                {
                    if (wbBack.PixelHeight > 0)
                    {
                        wbBack.Invalidate();
                        // Writes the full pixel size with orientation 0 and quality 100.
                        wbBack.SaveJpeg(stream, wbBack.PixelWidth, wbBack.PixelHeight, 0, 100);
                    }
                }

                wbBack = null;
                uiElement = null;

                // The isostore scheme points the URI at the file just written in this
                // application's isolated storage.
                Uri result = new Uri("isostore:" + path, UriKind.Absolute);

                return result;
            }
            catch (Exception ex)
            {
                return null;
            }


        }

    }
}
