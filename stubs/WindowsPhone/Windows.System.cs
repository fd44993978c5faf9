// Stand-in for WinRT's thread pool and timers (Windows.System.Threading), the core window's
// dispatcher (Windows.UI.Core: the phone's one UI thread), CoreApplication.Exit and the few
// Windows.Networking calls (host names, DNS look-up of endpoint pairs), over .NET's own.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.System.Threading
{
    public delegate void WorkItemHandler(IAsyncAction operation);
    public delegate void TimerElapsedHandler(ThreadPoolTimer timer);

    public static class ThreadPool
    {
        public static IAsyncAction RunAsync(WorkItemHandler handler)
        {
            IAsyncAction action = null;
            TaskCompletionSource<IAsyncAction> self = new TaskCompletionSource<IAsyncAction>();
            action = AsyncInfo.Run(token => Task.Run(async () => handler(await self.Task)));
            self.SetResult(action);
            return action;
        }
    }

    public sealed class ThreadPoolTimer
    {
        readonly Timer timer;

        ThreadPoolTimer(TimerElapsedHandler handler, TimeSpan delay, TimeSpan period)
        {
            timer = new Timer(state => handler(this), null, Timeout.Infinite, Timeout.Infinite);
            timer.Change(delay, period == TimeSpan.Zero ? Timeout.InfiniteTimeSpan : period);
        }

        public static ThreadPoolTimer CreateTimer(TimerElapsedHandler handler, TimeSpan delay) => new ThreadPoolTimer(handler, delay, TimeSpan.Zero);

        public static ThreadPoolTimer CreatePeriodicTimer(TimerElapsedHandler handler, TimeSpan period) => new ThreadPoolTimer(handler, period, period);

        public void Cancel() => timer.Dispose();
    }
}

namespace Windows.UI.Core
{
    public delegate void DispatchedHandler();

    public enum CoreDispatcherPriority
    {
        Low = -1,
        Normal = 0,
        High = 1,
    }

    /// <summary>The phone's one UI thread (Deployment.Current.Dispatcher), seen from WinRT.</summary>
    public sealed class CoreDispatcher
    {
        public IAsyncAction RunAsync(CoreDispatcherPriority priority, DispatchedHandler agileCallback)
        {
            TaskCompletionSource<object> done = new TaskCompletionSource<object>();
            global::System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    agileCallback();
                    done.SetResult(null);
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            return AsyncInfo.Run(token => (Task)done.Task);
        }
    }

    public sealed class CoreWindow
    {
        static readonly CoreWindow window = new CoreWindow();

        public CoreDispatcher Dispatcher { get; } = new CoreDispatcher();

        public static CoreWindow GetForCurrentThread() => window;
    }
}

namespace Windows.ApplicationModel.Core
{
    public static class CoreApplication
    {
        /// <summary>Ends the app's process, as the phone does.</summary>
        public static void Exit() => Environment.Exit(0);
    }
}

namespace Windows.Networking
{
    public sealed class HostName
    {
        public HostName(string hostName)
        {
            DisplayName = hostName;
        }

        public string DisplayName { get; }

        public override string ToString() => DisplayName;
    }

    public sealed class EndpointPair
    {
    }
}

namespace Windows.Networking.Sockets
{
    public sealed class DatagramSocket : IDisposable
    {
        /// <summary>Resolves the host name; one endpoint pair per address.</summary>
        public static IAsyncOperation<IReadOnlyList<EndpointPair>> GetEndpointPairsAsync(HostName remoteHostName, string remoteServiceName) =>
            AsyncInfo.Run(async token => (IReadOnlyList<EndpointPair>)(await Dns.GetHostAddressesAsync(remoteHostName.DisplayName, token))
                .Select(address => new EndpointPair()).ToList());

        public void Dispose()
        {
        }
    }
}

namespace Windows.Networking.Connectivity
{
    public static class NetworkInformation
    {
        public static IReadOnlyList<HostName> GetHostNames() => new[] { new HostName(Dns.GetHostName()) };
    }
}
