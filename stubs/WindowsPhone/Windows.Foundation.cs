// Stand-in for the WinRT async surface: Windows.Foundation's IAsyncAction / IAsyncOperation /
// IAsyncOperationWithProgress, System.Runtime.InteropServices.WindowsRuntime.AsyncInfo.Run and the
// System.WindowsRuntimeSystemExtensions (AsTask, GetAwaiter). Each async operation
// wraps a .NET Task; progress and completion handlers are called as the real adapters call them.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Foundation
{
    /// <summary>
    /// Imitates the WinRT async interfaces with one adapter class that wraps a .NET Task.
    /// AsyncInfo.Run builds the adapter from a task provider. Status, error and results are read
    /// off that task. The completion handler fires from a synchronous continuation on the task, or
    /// at once if it is set after the task has ended. The AsTask and GetAwaiter extensions hand
    /// back the adapter's own task, so only objects built by AsyncInfo.Run here can be awaited or
    /// converted.
    /// </summary>
    public enum AsyncStatus
    {
        Started = 0,
        Completed = 1,
        Canceled = 2,
        Error = 3,
    }

    public delegate void AsyncActionCompletedHandler(IAsyncAction asyncInfo, AsyncStatus asyncStatus);
    public delegate void AsyncOperationCompletedHandler<TResult>(IAsyncOperation<TResult> asyncInfo, AsyncStatus asyncStatus);
    public delegate void AsyncOperationProgressHandler<TResult, TProgress>(IAsyncOperationWithProgress<TResult, TProgress> asyncInfo, TProgress progressInfo);
    public delegate void AsyncOperationWithProgressCompletedHandler<TResult, TProgress>(IAsyncOperationWithProgress<TResult, TProgress> asyncInfo, AsyncStatus asyncStatus);

    public interface IAsyncInfo
    {
        uint Id { get; }
        AsyncStatus Status { get; }
        Exception ErrorCode { get; }
        void Cancel();
        void Close();
    }

    public interface IAsyncAction : IAsyncInfo
    {
        AsyncActionCompletedHandler Completed { get; set; }
        void GetResults();
    }

    public interface IAsyncOperation<TResult> : IAsyncInfo
    {
        AsyncOperationCompletedHandler<TResult> Completed { get; set; }
        TResult GetResults();
    }

    public interface IAsyncOperationWithProgress<TResult, TProgress> : IAsyncInfo
    {
        AsyncOperationProgressHandler<TResult, TProgress> Progress { get; set; }
        AsyncOperationWithProgressCompletedHandler<TResult, TProgress> Completed { get; set; }
        TResult GetResults();
    }

    internal interface ITaskAsyncInfo
    {
        Task Task { get; }
    }

    /// <summary>One adapter for every kind of WinRT async operation, around a Task.</summary>
    internal sealed class TaskAsyncInfo<TResult, TProgress> : ITaskAsyncInfo, IAsyncAction, IAsyncOperation<TResult>,
        IAsyncOperationWithProgress<TResult, TProgress>, IProgress<TProgress>
    {
        static int lastId;
        readonly CancellationTokenSource cancellation = new CancellationTokenSource();
        Delegate completed, progress;

        internal TaskAsyncInfo(Func<CancellationToken, IProgress<TProgress>, Task<TResult>> start)
        {
            Id = (uint)Interlocked.Increment(ref lastId);
            try { Task = start(cancellation.Token, this) ?? throw new InvalidOperationException("The task provider returned no task."); }
            catch (Exception ex) { Task = global::System.Threading.Tasks.Task.FromException<TResult>(ex); }
            Task.ContinueWith(_ => OnCompleted(), TaskContinuationOptions.ExecuteSynchronously);
        }

        internal Task<TResult> Task { get; }

        Task ITaskAsyncInfo.Task => Task;

        public uint Id { get; }

        public AsyncStatus Status => Task.Status == TaskStatus.RanToCompletion ? AsyncStatus.Completed
            : Task.IsCanceled ? AsyncStatus.Canceled : Task.IsFaulted ? AsyncStatus.Error : AsyncStatus.Started;

        public Exception ErrorCode => Task.IsFaulted ? Task.Exception.InnerException : null;

        public void Cancel() => cancellation.Cancel();

        public void Close() { }

        TResult GetResults() => Task.GetAwaiter().GetResult();

        void IAsyncAction.GetResults() => GetResults();
        TResult IAsyncOperation<TResult>.GetResults() => GetResults();
        TResult IAsyncOperationWithProgress<TResult, TProgress>.GetResults() => GetResults();

        AsyncActionCompletedHandler IAsyncAction.Completed { get => completed as AsyncActionCompletedHandler; set => SetCompleted(value); }
        AsyncOperationCompletedHandler<TResult> IAsyncOperation<TResult>.Completed { get => completed as AsyncOperationCompletedHandler<TResult>; set => SetCompleted(value); }
        AsyncOperationWithProgressCompletedHandler<TResult, TProgress> IAsyncOperationWithProgress<TResult, TProgress>.Completed { get => completed as AsyncOperationWithProgressCompletedHandler<TResult, TProgress>; set => SetCompleted(value); }
        AsyncOperationProgressHandler<TResult, TProgress> IAsyncOperationWithProgress<TResult, TProgress>.Progress { get => progress as AsyncOperationProgressHandler<TResult, TProgress>; set => progress = value; }

        /// <summary>A handler set after the operation has ended is called at once, as in WinRT.</summary>
        void SetCompleted(Delegate handler)
        {
            lock (cancellation)
            {
                // In WinRT, Completed may be set only once, and a second assignment throws
                // InvalidOperationException; this stub overwrites the handler instead, and clears
                // it once it has fired.
                completed = handler;
                if (!Task.IsCompleted)
                    return;
            }
            OnCompleted();
        }

        void OnCompleted()
        {
            Delegate handler;
            lock (cancellation)
            {
                handler = completed;
                completed = null;
            }
            handler?.DynamicInvoke(this, Status);
        }

        public void Report(TProgress value) => progress?.DynamicInvoke(this, value);
    }
}

namespace Windows.Foundation.Metadata
{
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Struct)]
    public sealed class GuidAttribute : Attribute
    {
        public GuidAttribute(uint a, ushort b, ushort c, byte d, byte e, byte f, byte g, byte h, byte i, byte j, byte k)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class DefaultOverloadAttribute : Attribute
    {
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class ReadOnlyArrayAttribute : Attribute
    {
    }

    public static class AsyncInfo
    {
        public static IAsyncAction Run(Func<CancellationToken, Task> taskProvider) =>
            new TaskAsyncInfo<object, object>((token, progress) => AsObjectTask(taskProvider(token)));

        public static IAsyncOperation<TResult> Run<TResult>(Func<CancellationToken, Task<TResult>> taskProvider) =>
            new TaskAsyncInfo<TResult, object>((token, progress) => taskProvider(token));

        public static IAsyncOperationWithProgress<TResult, TProgress> Run<TResult, TProgress>(Func<CancellationToken, IProgress<TProgress>, Task<TResult>> taskProvider) =>
            new TaskAsyncInfo<TResult, TProgress>(taskProvider);

        static async Task<object> AsObjectTask(Task task)
        {
            await task.ConfigureAwait(false);
            return null;
        }
    }
}

namespace System
{
    public static class WindowsRuntimeSystemExtensions
    {
        public static Task AsTask(this IAsyncAction source) => AsTask(source, CancellationToken.None);
        public static Task AsTask(this IAsyncAction source, CancellationToken cancellationToken) => AsTask<object>(source, cancellationToken, null);
        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source) => AsTask(source, CancellationToken.None);
        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source, CancellationToken cancellationToken) => AsTask<TResult>(source, cancellationToken, null);
        public static Task<TResult> AsTask<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> source) => AsTask(source, CancellationToken.None);
        public static Task<TResult> AsTask<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> source, CancellationToken cancellationToken) => AsTask<TResult>(source, cancellationToken, null);

        public static Task<TResult> AsTask<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> source, CancellationToken cancellationToken, IProgress<TProgress> progress) =>
            AsTask<TResult>(source, cancellationToken, () => source.Progress = (info, value) => progress.Report(value));

        public static TaskAwaiter GetAwaiter(this IAsyncAction source) => source.AsTask().GetAwaiter();
        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this IAsyncOperation<TResult> source) => source.AsTask().GetAwaiter();
        public static TaskAwaiter<TResult> GetAwaiter<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> source) => source.AsTask().GetAwaiter();

        /// <summary>The operation's own task when it is one of ours; a cancellation token cancels the operation.</summary>
        static Task<TResult> AsTask<TResult>(IAsyncInfo source, CancellationToken cancellationToken, Action hookProgress)
        {
            hookProgress?.Invoke();
            if (cancellationToken.CanBeCanceled)
                cancellationToken.Register(source.Cancel);
            // The library converts any WinRT async object, but this cast throws
            // InvalidCastException for an IAsyncInfo that was not made by AsyncInfo.Run in this
            // stub.
            Task task = ((ITaskAsyncInfo)source).Task;
            return task is Task<TResult> typed ? typed : AsResultTask<TResult>(task);
        }

        static async Task<TResult> AsResultTask<TResult>(Task task)
        {
            await task.ConfigureAwait(false);
            return default(TResult);
        }
    }
}
