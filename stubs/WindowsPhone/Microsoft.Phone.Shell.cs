// Stand-in for the phone's Microsoft.Phone.Shell tiles: the app's pinned tiles and what they show,
// kept in its isolated store. The primary tile (navigation URI "/") always exists and comes first.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace Microsoft.Phone.Shell
{
    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class FlipTileData : ShellTileData
    {
        public string BackTitle { get; set; }
        public string BackContent { get; set; }
        public string WideBackContent { get; set; }
        public Uri SmallBackgroundImage { get; set; }
        public Uri BackgroundImage { get; set; }
        public Uri BackBackgroundImage { get; set; }
        public Uri WideBackgroundImage { get; set; }
        public Uri WideBackBackgroundImage { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
        public Uri BackgroundImage { get; set; }
    }

    public class IconicTileData : ShellTileData
    {
        public Uri SmallIconImage { get; set; }
        public Uri IconImage { get; set; }
        public System.Windows.Media.Color BackgroundColor { get; set; }
    }

    public class CycleTileData : ShellTileData
    {
        public int? Count { get; set; }
        public Uri SmallBackgroundImage { get; set; }
        public IEnumerable<Uri> CycleImages { get; set; }
    }

    public sealed class ShellTile
    {
        const string FileName = "__ShellTiles";
        static readonly object Sync = new object();
        static List<ShellTile> tiles;

        [JsonConstructor]
        private ShellTile()
        {
        }

        [JsonProperty]
        public Uri NavigationUri { get; private set; }

        /// <summary>What the tile shows now (the phone's side; apps only write it through Update).</summary>
        [JsonProperty]
        internal ShellTileData Data { get; private set; }

        public static IEnumerable<ShellTile> ActiveTiles
        {
            get { lock (Sync) return Tiles.ToArray(); }
        }

        static List<ShellTile> Tiles
        {
            get
            {
                if (tiles == null)
                    tiles = PhoneStore.Read<List<ShellTile>>(FileName) ?? new List<ShellTile> { new ShellTile { NavigationUri = new Uri("/", UriKind.Relative) } };
                return tiles;
            }
        }

        /// <summary>Pins a secondary tile; a URI that is pinned already throws, as on the phone.</summary>
        public static void Create(Uri navigationUri, ShellTileData initialData)
        {
            lock (Sync)
            {
                if (Tiles.Any(tile => tile.NavigationUri.ToString() == navigationUri.ToString()))
                    throw new InvalidOperationException("Tiles can only be created once for each unique NavigationUri");
                ShellTile created = new ShellTile { NavigationUri = navigationUri };
                Tiles.Add(created);
                created.Update(initialData);
            }
        }

        public static void Create(Uri navigationUri, ShellTileData initialData, bool supportsWideTile)
        {
            Create(navigationUri, initialData);
        }

        /// <summary>Unpins a secondary tile; the primary tile cannot be unpinned, as on the phone.</summary>
        public void Delete()
        {
            lock (Sync)
            {
                if (NavigationUri.ToString() == "/")
                    throw new InvalidOperationException("The application tile cannot be deleted");
                Tiles.RemoveAll(tile => tile.NavigationUri.ToString() == NavigationUri.ToString());
                PhoneStore.Write(FileName, Tiles);
            }
        }

        /// <summary>Properties left null keep what the tile showed; a new template replaces it all.</summary>
        public void Update(ShellTileData data)
        {
            lock (Sync)
            {
                if (data == null)
                    return;
                if (Data == null || Data.GetType() != data.GetType())
                    Data = (ShellTileData)Activator.CreateInstance(data.GetType());
                foreach (PropertyInfo property in data.GetType().GetProperties())
                {
                    object value = property.GetValue(data);
                    if (value != null)
                        property.SetValue(Data, value is IEnumerable<Uri> uris ? uris.ToArray() : value);
                }
                PhoneStore.Write(FileName, Tiles);
            }
        }

        /// <summary>Forgets the tiles read so far, so they are read again from the store.</summary>
        internal static void Reload()
        {
            lock (Sync) tiles = null;
        }
    }

    public enum ApplicationBarMode
    {
        Default,
        Minimized
    }

    public sealed class LaunchingEventArgs : EventArgs
    {
    }

    public sealed class ActivatedEventArgs : EventArgs
    {
        public bool IsApplicationInstancePreserved { get; internal set; }
    }

    public sealed class DeactivatedEventArgs : EventArgs
    {
    }

    public sealed class ClosingEventArgs : EventArgs
    {
    }
}
