// Stand-in for AndroidX: androidx.core (ContextCompat's main executor).
using Android.Content;
using Java.Util.Concurrent;

namespace AndroidX.Core.Content
{
    public partial class ContextCompat
    {
        public static IExecutor GetMainExecutor(Context context) => context.MainExecutor;
    }
}
