// Stand-in for MvvmCross: main-thread dispatchers (the core default runs work inline; a platform posts it to its main loop).
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace MvvmCross.Base
{
    public interface IMvxMainThreadDispatcher
    {
        /// <summary>Runs the action on the main thread; with maskExceptions an exception is logged and swallowed.</summary>
        bool RequestMainThreadAction(Action action, bool maskExceptions = true);

        bool IsOnMainThread { get; }
    }

    public interface IMvxMainThreadAsyncDispatcher
    {
        Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true);

        Task ExecuteOnMainThreadAsync(Func<Task> action, bool maskExceptions = true);
    }

    public abstract class MvxMainThreadDispatcher : MvxSingleton<IMvxMainThreadDispatcher>, IMvxMainThreadDispatcher
    {
        public abstract bool RequestMainThreadAction(Action action, bool maskExceptions = true);

        public abstract bool IsOnMainThread { get; }

        protected static void ExceptionMaskedAction(Action action, bool maskExceptions)
        {
            if (!maskExceptions)
            {
                action();
                return;
            }
            try
            {
                action();
            }
            catch (Exception exception)
            {
                Logging.MvxLogHost.Default?.Log(Microsoft.Extensions.Logging.LogLevel.Error, exception,
                    "Exception masked on the main thread: {Message}", exception.Message);
            }
        }
    }

    public abstract class MvxMainThreadAsyncDispatcher : MvxMainThreadDispatcher, IMvxMainThreadAsyncDispatcher
    {
        /// <summary>Completes when the action has run on the main thread.</summary>
        public Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true)
        {
            if (IsOnMainThread)
            {
                ExceptionMaskedAction(action, maskExceptions);
                return Task.CompletedTask;
            }
            var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            RequestMainThreadAction(() =>
            {
                try
                {
                    ExceptionMaskedAction(action, maskExceptions);
                    completion.TrySetResult(true);
                }
                catch (Exception exception)
                {
                    completion.TrySetException(exception);
                }
            }, false);
            return completion.Task;
        }

        /// <summary>Completes when the asynchronous action, started on the main thread, has finished.</summary>
        public async Task ExecuteOnMainThreadAsync(Func<Task> action, bool maskExceptions = true)
        {
            Task started = null;
            await ExecuteOnMainThreadAsync(() => { started = action(); }, maskExceptions).ConfigureAwait(false);
            if (started == null)
                return;
            try
            {
                await started.ConfigureAwait(false);
            }
            catch (Exception exception) when (maskExceptions)
            {
                Logging.MvxLogHost.Default?.Log(Microsoft.Extensions.Logging.LogLevel.Error, exception,
                    "Exception masked on the main thread: {Message}", exception.Message);
            }
        }
    }

    /// <summary>The core default: runs the work inline on the calling thread.</summary>
    public class MvxInlineMainThreadDispatcher : MvxMainThreadAsyncDispatcher
    {
        public override bool RequestMainThreadAction(Action action, bool maskExceptions = true)
        {
            ExceptionMaskedAction(action, maskExceptions);
            return true;
        }

        public override bool IsOnMainThread => true;
    }

    public static class MvxMainThreadDispatcherExtensions
    {
        public static void RequestMainThreadAction(this IMvxMainThreadDispatcher dispatcher, Action action) =>
            dispatcher.RequestMainThreadAction(action, true);
    }
}
