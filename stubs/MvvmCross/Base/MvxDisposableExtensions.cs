// Stand-in for MvvmCross: disposing an object only when it is disposable.
using System;

namespace MvvmCross.Base
{
    public static class MvxDisposableExtensions
    {
        public static void DisposeIfDisposable(this object thing)
        {
            (thing as IDisposable)?.Dispose();
        }
    }
}
