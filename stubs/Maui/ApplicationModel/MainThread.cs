// Stand-in for Microsoft.Maui Essentials: Microsoft.Maui.ApplicationModel.MainThread, running work on Android's main loop.
using System;
using System.Threading.Tasks;
using Android.OS;

namespace Microsoft.Maui.ApplicationModel
{
    public static class MainThread
    {
        static Handler handler;

        static Handler Handler => handler ??= new Handler(Looper.MainLooper);

        public static bool IsMainThread => Looper.MainLooper.IsCurrentThread;

        /// <summary>Runs <paramref name="action"/> at once on the main loop's thread, else posts it there.</summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
                action();
            else
                Handler.Post(action);
        }

        public static Task InvokeOnMainThreadAsync(Action action)
            => InvokeOnMainThreadAsync(() => { action(); return true; });

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func)
        {
            if (IsMainThread)
            {
                // On the main thread, an exception from func comes back here as a faulted task;
                // Essentials instead lets it throw from the call itself.
                try { return Task.FromResult(func()); }
                catch (Exception ex) { return Task.FromException<T>(ex); }
            }

            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Handler.Post(() =>
            {
                try { tcs.TrySetResult(func()); }
                catch (Exception ex) { tcs.TrySetException(ex); }
            });
            return tcs.Task;
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask)
            => InvokeOnMainThreadAsync<object>(async () => { await funcTask(); return null; });

        public static async Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask)
            => await await InvokeOnMainThreadAsync<Task<T>>(func: funcTask);
    }
}
