// Stand-in for Guava (Google.Common.Util.Concurrent): ListenableFuture, a future that runs listeners when it is done.
using Android.Runtime;
using Java.Util.Concurrent;

namespace Google.Common.Util.Concurrent
{
    public interface IListenableFuture : IJavaObject
    {
        void AddListener(Java.Lang.IRunnable listener, IExecutor executor);
        Java.Lang.Object Get();
        bool IsDone { get; }
        bool IsCancelled { get; }
        bool Cancel(bool mayInterruptIfRunning);
    }
}
