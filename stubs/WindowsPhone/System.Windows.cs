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

    public class UIElement
    {
    }

    public class FrameworkElement : UIElement
    {
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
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
}
