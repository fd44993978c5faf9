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
            // The phone's theme (dark, with its accent colour) is in every app's resources.
            Resources["PhoneAccentColor"] = Media.Color.FromArgb(0xFF, 0x1B, 0xA1, 0xE2);
            // Only these two of the phone's theme resources are set here; other theme keys, such
            // as the theme brushes, give null from Resources, while on the phone they are present.
            Resources["PhoneForegroundColor"] = Media.Colors.White;
        }

        public UIElement RootVisual { get; set; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        /// <summary>The services the app's XAML hands its lifetime to (PhoneApplicationService).</summary>
        public Collections.IList ApplicationLifetimeObjects { get; } = new Collections.Generic.List<object>();

        public System.Windows.Interop.SilverlightHost Host { get; } = new System.Windows.Interop.SilverlightHost();

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>A file of the app's package (its output folder), or null when there is none.</summary>
        public static System.Windows.Resources.StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            string path = IO.Path.Combine(Microsoft.Phone.PhoneStore.PackageFolder, Uri.UnescapeDataString(uriResource.OriginalString).TrimStart('/'));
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

        /// <summary>Builds the element tree of the XAML at resourceLocator onto component (XamlLoader).</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            System.Windows.Markup.XamlLoader.Load(component, resourceLocator);
        }

        internal static void RaiseUnhandledException(Exception exception)
        {
            ApplicationUnhandledExceptionEventArgs args = new ApplicationUnhandledExceptionEventArgs(exception, false);
            Current?.UnhandledException?.Invoke(Current, args);
            // An exception left unhandled is only written to standard error, and the UI thread
            // goes on with its queue; on the phone such an exception ends the app.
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
        readonly Collections.Generic.Dictionary<DependencyProperty, object> values = new Collections.Generic.Dictionary<DependencyProperty, object>();

        public System.Windows.Threading.Dispatcher Dispatcher => Deployment.Current.Dispatcher;

        public object GetValue(DependencyProperty dp) => values.TryGetValue(dp, out object value) ? value : dp.Metadata?.DefaultValue;

        public void SetValue(DependencyProperty dp, object value) => values[dp] = value;
    }

    /// <summary>A property whose value an element keeps for it (no change callbacks, no animation).</summary>
    public sealed class DependencyProperty
    {
        DependencyProperty(PropertyMetadata metadata)
        {
            Metadata = metadata;
        }

        internal PropertyMetadata Metadata { get; }

        /// <summary>
        /// The name, property type and owner are not used, so each call gives a separate property
        /// and SetValue checks no value against the type, unlike Silverlight.
        /// </summary>
        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata) => new DependencyProperty(typeMetadata);
    }

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue)
        {
            DefaultValue = defaultValue;
        }

        internal object DefaultValue { get; }
    }

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    /// <summary>Layout is not rebuilt: measuring and arranging change nothing.</summary>
    public class UIElement : DependencyObject
    {
        public double Opacity { get; set; } = 1.0;
        public Visibility Visibility { get; set; }

        /// <summary>
        /// Nothing in this stub raises Hold, so a handler added here never runs.
        /// </summary>
        public event EventHandler<System.Windows.Input.GestureEventArgs> Hold;

        public void InvalidateMeasure()
        {
        }

        public void Measure(Size availableSize)
        {
        }

        public void Arrange(Rect finalRect)
        {
        }

        public void UpdateLayout()
        {
        }
    }

    public class FrameworkElement : UIElement
    {
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Stretch;
        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Stretch;
        public FlowDirection FlowDirection { get; set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public System.Windows.Markup.XmlLanguage Language { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// No layout runs, so ActualWidth and ActualHeight always stay 0, unlike Silverlight, where
        /// they hold the arranged size.
        /// </summary>
        public double ActualWidth { get; }
        public double ActualHeight { get; }

        /// <summary>The element that holds this one in the element tree (null at its root).</summary>
        public DependencyObject Parent { get; internal set; }

        public event RoutedEventHandler Loaded;

        object dataContext;
        internal readonly Collections.Generic.List<FrameworkElement> Children = new Collections.Generic.List<FrameworkElement>();
        internal readonly Collections.Generic.List<Markup.XamlBinding> Bindings = new Collections.Generic.List<Markup.XamlBinding>();
        internal Collections.Generic.Dictionary<string, object> NameScope;

        /// <summary>The element's own data context, or else the one it inherits from its parent; setting it evaluates the bindings below that inherit it.</summary>
        public object DataContext
        {
            get { return dataContext ?? (Parent as FrameworkElement)?.DataContext; }
            set
            {
                dataContext = value;
                UpdateBindings();
            }
        }

        internal void UpdateBindings()
        {
            foreach (Markup.XamlBinding binding in Bindings)
                binding.Update(DataContext);
            // A child with a data context of its own keeps its bindings.
            foreach (FrameworkElement child in Children)
                if (child.dataContext == null)
                    child.UpdateBindings();
        }

        /// <summary>An element named with x:Name in the XAML this element was loaded from.</summary>
        public object FindName(string name)
        {
            for (FrameworkElement element = this; element != null; element = element.Parent as FrameworkElement)
                if (element.NameScope != null && element.NameScope.TryGetValue(name, out object found))
                    return found;
            return null;
        }

        /// <summary>Raised by the frame when the element enters the shown page, from the page down.</summary>
        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
            foreach (FrameworkElement child in Children.ToArray())
                child.RaiseLoaded();
        }
    }

    public class Style
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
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

    public struct Size
    {
        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Rect
    {
        public Rect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Thickness
    {
        public Thickness(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength)
        {
        }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public enum GridUnitType
    {
        Auto,
        Pixel,
        Star
    }

    public struct GridLength
    {
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel)
        {
        }

        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }

        public static GridLength Auto => new GridLength(1.0, GridUnitType.Auto);
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
    }

    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Stretch
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Stretch
    }

    public enum FlowDirection
    {
        LeftToRight,
        RightToLeft
    }

    public enum TextTrimming
    {
        None,
        WordEllipsis
    }

    public enum TextWrapping
    {
        Wrap,
        NoWrap
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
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

        /// <summary>
        /// BeginInvoke returns nothing here, while Silverlight's returns a DispatcherOperation;
        /// actions run one at a time on the single UI thread, in the order they were posted.
        /// </summary>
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

            /// <summary>
            /// Only Post is overridden, so Send falls back to the base class and runs the callback
            /// at once on the calling thread, not on the UI thread as the phone's context does.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => dispatcher.BeginInvoke(() => d(state));
        }
    }

    /// <summary>Raises Tick on the UI thread every Interval while it runs.</summary>
    public class DispatcherTimer
    {
        Timer timer;

        public TimeSpan Interval { get; set; }

        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            Dispatcher dispatcher = Deployment.Current.Dispatcher;
            // With a zero Interval, System.Threading.Timer fires once and stops, so Tick is raised
            // a single time, while Silverlight's timer keeps ticking.
            timer = new Timer(_ => dispatcher.BeginInvoke(() => { if (timer != null) Tick?.Invoke(this, EventArgs.Empty); }), null, Interval, Interval);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}
