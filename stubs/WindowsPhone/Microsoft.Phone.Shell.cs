// Stand-in for the phone's Microsoft.Phone.Shell: the app's pinned tiles and what they show, kept in
// its isolated store (the primary tile, navigation URI "/", always exists and comes first); the
// application bar, whose buttons and menu items the host taps; the system tray; and the lifetime
// events of the app (PhoneApplicationService), which the host raises.
using System;
using System.Collections;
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

        /// <summary>Properties left null keep what the tile showed; a new template replaces it all. No
        /// data throws, as on the phone.</summary>
        public void Update(ShellTileData data)
        {
            lock (Sync)
            {
                if (data == null)
                    throw new ArgumentNullException(nameof(data));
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

    public interface IApplicationBar
    {
        IList Buttons { get; }
        IList MenuItems { get; }
        ApplicationBarMode Mode { get; set; }
        bool IsVisible { get; set; }
        System.Windows.Media.Color BackgroundColor { get; set; }

        event EventHandler<ApplicationBarStateChangedEventArgs> StateChanged;
    }

    public class ApplicationBar : IApplicationBar
    {
        public IList Buttons { get; } = new List<object>();
        public IList MenuItems { get; } = new List<object>();
        public ApplicationBarMode Mode { get; set; }
        public bool IsVisible { get; set; } = true;
        public System.Windows.Media.Color BackgroundColor { get; set; }

        public event EventHandler<ApplicationBarStateChangedEventArgs> StateChanged;
    }

    public class ApplicationBarStateChangedEventArgs : EventArgs
    {
        public ApplicationBarStateChangedEventArgs(bool isMenuVisible)
        {
            IsMenuVisible = isMenuVisible;
        }

        public bool IsMenuVisible { get; }
    }

    public interface IApplicationBarMenuItem
    {
        string Text { get; set; }
        bool IsEnabled { get; set; }

        event EventHandler Click;
    }

    public interface IApplicationBarIconButton : IApplicationBarMenuItem
    {
        Uri IconUri { get; set; }
    }

    public class ApplicationBarMenuItem : IApplicationBarMenuItem
    {
        public string Text { get; set; }
        public bool IsEnabled { get; set; } = true;

        public event EventHandler Click;

        /// <summary>The user taps the item (the host's tap); a disabled item does nothing.</summary>
        internal void Tap()
        {
            if (IsEnabled)
                Click?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem, IApplicationBarIconButton
    {
        public Uri IconUri { get; set; }
    }

    public static class SystemTray
    {
        public static bool IsVisible { get; set; } = true;

        /// <summary>The tray is not drawn, so the page's progress indicator is not kept.</summary>
        public static void SetProgressIndicator(System.Windows.DependencyObject element, ProgressIndicator progressIndicator)
        {
        }
    }

    public class ProgressIndicator : System.Windows.DependencyObject
    {
        public string Text { get; set; }
    }

    /// <summary>The app's lifetime events, raised by the phone (the host).</summary>
    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void Launch() => Launching?.Invoke(this, new LaunchingEventArgs());

        internal void Activate(bool preserved) => Activated?.Invoke(this, new ActivatedEventArgs { IsApplicationInstancePreserved = preserved });

        internal void Deactivate() => Deactivated?.Invoke(this, new DeactivatedEventArgs());

        internal void Close() => Closing?.Invoke(this, new ClosingEventArgs());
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
