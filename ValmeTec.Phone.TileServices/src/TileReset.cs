/*
 * Resets pinned tiles to static artwork and plain titles. resetTiles walks each active tile, takes
 * background images from SetTileData based on keywords in the tile's navigation URI, and sets the
 * title. The first tile gets the "LocAppTitle" setting; every other tile gets the "name" query
 * parameter via GetNameFromUrl. That name is URL-decoded and cut to 17 characters by
 * AddEllipsisAfter, and non-index names are also title-cased by ToCamelCase.
 */
using Microsoft.Phone.Shell;
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;

namespace ValmeTec.Phone.TileServices
{
    public class TileReset
    {
        private static IsolatedStorageSettings userSettings = IsolatedStorageSettings.ApplicationSettings;

        public static FlipTileData SetTileData(string url)
        {
            FlipTileData tile = new FlipTileData();
            string tileType = url.ToLower();
            // The URI is lower-cased, so matching ignores case, and the checks run in order, so
            // "etfdetails" wins over the later keywords.
            if (tileType.Contains("etfdetails"))
            {
                tile.BackgroundImage = new Uri("/Assets/Logos/ETF_FlipCycle_Medium.png", UriKind.Relative);
                tile.SmallBackgroundImage = new Uri("/Assets/Logos/ETF_FlipCycle_Small.png", UriKind.Relative);
            }
            else if (tileType.Contains("mfdetails"))
            {
                tile.BackgroundImage = new Uri("/Assets/Logos/Fund_FlipCycle_Medium.png", UriKind.Relative);
                tile.SmallBackgroundImage = new Uri("/Assets/Logos/Fund_FlipCycle_Small.png", UriKind.Relative);
            }
            else if (tileType.Contains("indexdetails") || tileType.Contains("stockdetails"))
            {
                tile.BackgroundImage = new Uri("/Assets/Logos/Index_Stock_FlipCycle_Medium.png", UriKind.Relative);
                tile.SmallBackgroundImage = new Uri("/Assets/Logos/Index_Stock_FlipCycle_Small.png", UriKind.Relative);
            }
            else
            {
                // Only this default branch sets the back and wide images; the other branches set
                // just the front and small images.
                tile.BackBackgroundImage = tile.BackgroundImage = new Uri("/Assets/Logos/Finance_FlipCycle_Medium.png", UriKind.Relative);
                tile.WideBackBackgroundImage = tile.WideBackgroundImage = new Uri("/Assets/Logos/Finance_FlipCycle_Large.png", UriKind.Relative);
                tile.SmallBackgroundImage = new Uri("/Assets/Logos/Finance_FlipCycle_Small.png", UriKind.Relative);
            }
            return tile;
        }
        public static void resetTiles()
        {
            int tileno = 0;
            // The first entry of ShellTile.ActiveTiles is the application's primary tile, which
            // tileno 0 relies on.
            foreach (ShellTile tile in ShellTile.ActiveTiles)
            {
                FlipTileData tileData = SetTileData(tile.NavigationUri.ToString());
                if (tile != null)
                {
                    if (tileno == 0)
                    {
                        // The settings indexer throws KeyNotFoundException if "LocAppTitle" is
                        // missing.
                        tileData.BackTitle = tileData.Title = userSettings["LocAppTitle"] as string;
                    }
                    else
                    {
                        tileData.Title = GetNameFromUrl(tile.NavigationUri.ToString());
                    }
                    tile.Update(tileData);
                    tileno++;
                }
            }
        }

        /// <summary>
        /// Pulls the "name" parameter out of a navigation URI, or "-" if none. The URI must contain
        /// '?', or the indexing throws. For example "x?name=abc+def" decodes to "abc def" and
        /// ToCamelCase gives "Abc Def".
        /// </summary>
        public static string GetNameFromUrl(string url)
        {
            string QueryStr = url.Split('?')[1];
            string[] url1 = QueryStr.Split('&');
            string Text = "-";
            foreach (var eltString in url1)
            {
                string[] items = eltString.Split('=');
                switch (items[0])
                {
                    case "name":
                        Text = items[1];
                        break;
                }
                // Stops at the first "name" parameter whose value is not "-".
                if (Text != "-")
                    break;
            }
            if (url.ToLower().Contains("indexdetails"))
            {
                // Index names are truncated before decoding and are not re-cased.
                return HttpUtility.UrlDecode(TileReset.AddEllipsisAfter(Text, 17));
            }
            return ToCamelCase(HttpUtility.UrlDecode(Text));
        }

        /// <summary>
        /// Fragment a piece of text to fit on a standard tile's back content in a maximum of 2 lines.
        /// </summary>
        /// <param name="standardTileText">The text to operate on.</param>
        /// <param name="Value">The maximum number of characters that fit on a standard tile's back content in a maximum of 2 lines.</param>
        /// <returns>At most Value characters</returns>
        public static string AddEllipsisAfter(string standardTileText, int Value = 17)
        {
            // Example: a 20-character text with Value 17 keeps 14 characters plus "...", exactly
            // 17. Null or empty gives "".
            if (string.IsNullOrEmpty(standardTileText)) return "";

            int increaseLength = Value;

            if (standardTileText.Length > increaseLength)
            {
                return standardTileText.Substring(0, increaseLength - 3) + "...";
            }
            else return standardTileText;
        }

        /// <summary>
        /// Capitalizes the first letter and lower-cases the rest of each space-separated word
        /// longer than one character, then truncates to 17. "HELLO a WORLD" becomes "Hello a
        /// World". Texts of one character or fewer are returned unchanged.
        /// </summary>
        public static string ToCamelCase(string Text)
        {
            string value = "";
            if (Text.Length > 1)
            {
                string[] split = Text.Split(' ');
                string stringCamel;

                foreach (string splitStr in split)
                {
                    stringCamel = "";
                    if (splitStr.Length > 1)
                    {
                        stringCamel = splitStr[0].ToString().ToUpper() + splitStr.Substring(1).ToLower();
                        value += stringCamel + " ";

                    }
                    else
                    {
                        value += splitStr + " ";
                    }
                }
                return TileReset.AddEllipsisAfter(value.TrimEnd(), 17);
            }
            else
                return Text;
        }
    }
}
