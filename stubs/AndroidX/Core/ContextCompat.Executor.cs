// Stand-in for AndroidX: androidx.core (ContextCompat's main executor: runs work on the main loop).
using Android.Content;
using Android.OS;
using Java.Util.Concurrent;

namespace AndroidX.Core.Content
{
    public partial class ContextCompat
    {
        /// <summary>
        /// Ignores the context, unlike AndroidX, which uses the context's own main executor.
        /// </summary>
        public static IExecutor GetMainExecutor(Context context) => new MainThreadExecutor();

        sealed class MainThreadExecutor : Java.Lang.Object, IExecutor
        {
            readonly Handler handler = new Handler(Looper.MainLooper);

            public void Execute(Java.Lang.IRunnable command)
            {
                if (!handler.Post(command.Run))
                {
                    throw new RejectedExecutionException();
                }
            }
        }
    }
}
