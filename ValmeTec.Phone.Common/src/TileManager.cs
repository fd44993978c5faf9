namespace ValmeTec.Phone.Common
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using Microsoft.Phone.Shell;

    /// <summary>
    /// A class that encapsulates the pinning logic for pinning a
    /// page to the startup.
    /// </summary>
    public class TileManager : ITileManager
    {
        /// <summary>
        /// This character cannot be seen be normal users.
        /// Used when creating a default text.
        /// </summary>
        private const char ZeroWidthSpace = '\u200B';

        /// <summary>
        /// Title of the tile.
        /// </summary>
        private string title;

        /// <summary>
        /// Type of the tile
        /// </summary>
        private TileType tileType;

        /// <summary>
        /// Gets or sets the title.
        /// Will make sure the title is never null.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                this.title = this.MakeTitleSafe(value);
            }
        }

        /// <summary>
        /// Gets the query string.
        /// </summary>
        /// <value>The query string.</value>
        public Uri QueryString { get; private set; }

        /// <summary>
        /// Gets the URL of the icon.
        /// </summary>
        /// <value>The icon URL.</value>
        public Uri IconUrl { get; private set; }

        /// <summary>
        /// Gets the URL of the small icon.
        /// </summary>
        /// <value>The small icon URL.</value>
        public Uri SmallIconUrl { get; private set; }

        /// <summary>
        /// Gets the URL of the medium icon.
        /// </summary>
        /// <value>The medium icon URL.</value>
        public Uri MediumIconUrl { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TileManager" /> class.
        /// </summary>
        /// <param name="title">The title of the tile.</param>
        /// <param name="queryString">The query string to navigate to.</param>
        /// <param name="iconUrl">The icon URL.</param>
        public TileManager(string title, Uri queryString, Uri iconUrl)
        {
            // This goes through the Title setter rather than the field, so the "@" guard also
            // applies to titles given at construction.
            Title = title;
            QueryString = queryString;
            IconUrl = iconUrl;
            tileType = TileType.Standard;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TileManager" /> class.
        /// </summary>
        /// <param name="title">The title of the tile.</param>
        /// <param name="queryString">The query string to navigate to.</param>
        /// <param name="smallIconUrl">The small icon URL.</param>
        /// <param name="mediumIconUrl">The medium icon URL.</param>
        public TileManager(string title, Uri queryString, Uri smallIconUrl, Uri mediumIconUrl)
        {
            Title = title;
            QueryString = queryString;
            SmallIconUrl = smallIconUrl;
            MediumIconUrl = mediumIconUrl;
            // The constructor used decides the tile kind: this one builds an iconic tile from two
            // icons, the other builds a standard tile from one background image.
            tileType = TileType.Iconic;
        }

        /// <summary>
        /// Makes the title safe.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <returns><see cref="string" />.</returns>
        /// <remarks>Fix for Launcher.</remarks>
        private string MakeTitleSafe(string title)
        {
            // titles that begin with an at sign are considered resource strings, and cause the Launcher.exe to crash
            // see http://www.developer.nokia.com/Community/Wiki/Windows_Phone_7_text_strings_and_APIs#Resource_Symbol_crash_hazard
            if (title != null && title.StartsWith("@"))
            {
                // Prepending keeps the visible text as it was. Removing or replacing the "@" would
                // change what the user reads.
                title = ZeroWidthSpace + title;
            }

            return title;
        }

        /// <summary>
        /// Pin the page.
        /// </summary>
        /// <returns><c>true</c> if the page wasn't already pinned.</returns>
        public virtual bool PinPage()
        {
            // check to see if our tile is already pinned to Start
            ShellTile tileToPin = ShellTile.ActiveTiles.FirstOrDefault(x => string.Compare(x.NavigationUri.ToString(), QueryString.ToString(), StringComparison.OrdinalIgnoreCase) == 0);

            // if not
            if (tileToPin == null)
            {
                // create the tile data based on the TileType
                ShellTileData toPin = null;
                // Only one tile per page is allowed: a tile counts as this page's tile when its
                // NavigationUri text equals QueryString under ordinal, case-insensitive
                // comparison. QueryString must not be null while any tile is pinned, or ToString
                // throws inside the lookup.
                if (tileType == TileType.Standard)
                {
                    toPin = new StandardTileData
                    {
                        BackgroundImage = IconUrl, // the image to use for the tile
                        Title = Title
                    };
                }
                else if (tileType == TileType.Iconic)
                {
                    // The background comes from the app resource "PrimaryColor". The cast throws
                    // if that entry is missing or is not a Color.
                    toPin = new IconicTileData
                    {
                        SmallIconImage = SmallIconUrl,
                        IconImage = MediumIconUrl,
                        Title = Title,
                        BackgroundColor = (Color)Application.Current.Resources["PrimaryColor"]
                    };
                }

                // Both TileType values set toPin, so in practice false is returned only when the
                // page was already pinned.
                if (toPin != null)
                {
                    // create the tile itself
                    ShellTile.Create(QueryString, toPin, false);

                    // if we got here, the page was successfully pinned
                    return true;
                }
            }

            // if we got here, the page was already pinned
            return false;
        }

        /// <summary>
        /// Unpin the page.
        /// </summary>
        /// <returns><c>true</c> if the page was pinned.</returns>
        public virtual bool UnpinPage()
        {
            // check to see if our tile is already pinned to Start
            ShellTile tileToUnpin = ShellTile.ActiveTiles.FirstOrDefault(x => string.Compare(x.NavigationUri.ToString(), QueryString.ToString(), StringComparison.OrdinalIgnoreCase) == 0);

            // if so
            if (tileToUnpin != null)
            {
                // unpin
                tileToUnpin.Delete();
                // Deletes the first matching tile only. Another tile whose URI differs just by
                // letter case would stay pinned.
                return true;
            }

            // if we got here, the page was not already pinned
            return false;
        }

        /// <summary>
        /// Determines whether is the page pinned.
        /// </summary>
        /// <returns><c>true</c> if the page is pinned; otherwise, <c>false</c>.</returns>
        public virtual bool IsPagePinned()
        {
            // check to see if our tile is already pinned to Start
            ShellTile tileToCheck = ShellTile.ActiveTiles.FirstOrDefault(x => string.Compare(x.NavigationUri.ToString(), QueryString.ToString(), StringComparison.OrdinalIgnoreCase) == 0);

            // True when any active tile matches QueryString by the same case-insensitive test that
            // PinPage and UnpinPage use, so all three agree on what counts as pinned.
            return !(tileToCheck == null);
        }

        /// <summary>
        /// The type of the tile.
        /// </summary>
        private enum TileType
        {
            /// <summary>
            /// Standard tile type.
            /// </summary>
            Standard,

            /// <summary>
            /// Iconic tile type.
            /// </summary>
            Iconic
        }
    }
}
