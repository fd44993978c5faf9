// Stand-in for Silverlight's System.Windows core: the application object, the one UI thread that
// Dispatcher.BeginInvoke posts to (in order, with a synchronization context so that await comes
// back to it), and the base of every UI element.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace System.Windows
{
    public class Application
    {
        public static Application Current { get; private set; }

        public Application()
        {
            Current = this;
        }

        public UIElement RootVisual { get; set; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public System.Windows.Interop.SilverlightHost Host { get; } = new System.Windows.Interop.SilverlightHost();

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>A file of the app's package (its output folder), or null when there is none.</summary>
        public static System.Windows.Resources.StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            string path = IO.Path.Combine(AppContext.BaseDirectory, Uri.UnescapeDataString(uriResource.OriginalString).TrimStart('/'));
            return IO.File.Exists(path) ? new System.Windows.Resources.StreamResourceInfo(IO.File.OpenRead(path), null) : null;
        }

        /// <summary>An entry of the zip archive in zipPackageStreamResourceInfo, or null when it holds none of that name.</summary>
        public static System.Windows.Resources.StreamResourceInfo GetResourceStream(System.Windows.Resources.StreamResourceInfo zipPackageStreamResourceInfo, Uri uriResource)
        {
            zipPackageStreamResourceInfo.Stream.Position = 0;
            using (IO.Compression.ZipArchive zip = new IO.Compression.ZipArchive(zipPackageStreamResourceInfo.Stream, IO.Compression.ZipArchiveMode.Read, true))
            {
                IO.Compression.ZipArchiveEntry entry = zip.GetEntry(uriResource.OriginalString.TrimStart('/'));
                if (entry == null)
                    return null;
                IO.MemoryStream content = new IO.MemoryStream();
                using (IO.Stream stream = entry.Open())
                    stream.CopyTo(content);
                content.Position = 0;
                return new System.Windows.Resources.StreamResourceInfo(content, null);
            }
        }

        internal static void RaiseUnhandledException(Exception exception)
        {
            ApplicationUnhandledExceptionEventArgs args = new ApplicationUnhandledExceptionEventArgs(exception, false);
            Current?.UnhandledException?.Invoke(Current, args);
            if (!args.Handled)
                Console.Error.WriteLine("Unhandled exception on the UI thread: " + exception);
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class Deployment
    {
        public static Deployment Current { get; } = new Deployment();

        public System.Windows.Threading.Dispatcher Dispatcher { get; } = new System.Windows.Threading.Dispatcher();
    }

    public class DependencyObject
    {
        public System.Windows.Threading.Dispatcher Dispatcher => Deployment.Current.Dispatcher;
    }

    public class UIElement : DependencyObject
    {
    }

    public class FrameworkElement : UIElement
    {
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public object DataContext { get; set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public FlowDirection FlowDirection { get; set; }
        public System.Windows.Markup.XmlLanguage Language { get; set; }

        /// <summary>The element that holds this one in the element tree (null at its root).</summary>
        public DependencyObject Parent { get; internal set; }

        public event RoutedEventHandler Loaded;
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }

    public enum FlowDirection
    {
        LeftToRight,
        RightToLeft
    }

    /// <summary>Resources by key; a key that is not there gives null.</summary>
    public class ResourceDictionary
    {
        readonly Collections.Generic.Dictionary<object, object> items = new Collections.Generic.Dictionary<object, object>();

        public object this[object key]
        {
            get { object value; return items.TryGetValue(key, out value) ? value : null; }
            set { items[key] = value; }
        }

        public bool Contains(object key) => items.ContainsKey(key);

        public void Add(object key, object value) => items.Add(key, value);
    }

    public class DataTemplate
    {
    }

    public struct FontWeight
    {
        internal FontWeight(int weight)
        {
            Weight = weight;
        }

        internal int Weight { get; }
    }

    public static class FontWeights
    {
        public static FontWeight Thin => new FontWeight(100);
        public static FontWeight ExtraLight => new FontWeight(200);
        public static FontWeight Light => new FontWeight(300);
        public static FontWeight Normal => new FontWeight(400);
        public static FontWeight Medium => new FontWeight(500);
        public static FontWeight SemiBold => new FontWeight(600);
        public static FontWeight Bold => new FontWeight(700);
        public static FontWeight ExtraBold => new FontWeight(800);
        public static FontWeight Black => new FontWeight(900);
        public static FontWeight ExtraBlack => new FontWeight(950);
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(IO.Stream stream, string contentType)
        {
            Stream = stream;
            ContentType = contentType;
        }

        public IO.Stream Stream { get; }
        public string ContentType { get; }
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;

        public Dispatcher()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "UI thread" };
            thread.Start();
        }

        public bool CheckAccess() => Thread.CurrentThread == thread;

        public void BeginInvoke(Action action) => queue.Add(action);

        public void BeginInvoke(Delegate d, params object[] args) => queue.Add(() =>
        {
            try { d.DynamicInvoke(args); }
            catch (System.Reflection.TargetInvocationException ex) { Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); }
        });

        void Run()
        {
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(this));
            foreach (Action action in queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception ex) { Application.RaiseUnhandledException(ex); }
            }
        }

        class DispatcherSynchronizationContext : SynchronizationContext
        {
            readonly Dispatcher dispatcher;

            public DispatcherSynchronizationContext(Dispatcher dispatcher)
            {
                this.dispatcher = dispatcher;
            }

            public override void Post(SendOrPostCallback d, object state) => dispatcher.BeginInvoke(() => d(state));
        }
    }

    /// <summary>Raises Tick on the UI thread every Interval while it runs.</summary>
    public class DispatcherTimer
    {
        Timer timer;

        public TimeSpan Interval { get; set; }

        public bool IsEnabled => timer != null;

        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            Dispatcher dispatcher = Deployment.Current.Dispatcher;
            timer = new Timer(_ => dispatcher.BeginInvoke(() => { if (IsEnabled) Tick?.Invoke(this, EventArgs.Empty); }), null, Interval, Interval);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}
