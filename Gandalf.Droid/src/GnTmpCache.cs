using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using System;

namespace Gandalf.Droid
{
    /// <summary>
    /// A cache that keeps nothing: Cache discards its argument and both GetAndClear overloads
    /// always return null or default, so view models are always created again.
    /// </summary>
    public class GNTmpCache : IMvxMultipleViewModelCache
    {
        public void Cache(IMvxViewModel toCache, string viewModelTag = "singleInstanceCache")
        {
        }

        public IMvxViewModel GetAndClear(Type viewModelType, string viewModelTag = "singleInstanceCache")
        {
            return null;
        }

        // the interface doesn't allow covariant result types so no point in making this covariant
        // even though it might be more convenient
        public T GetAndClear<T> (string viewModelTag = "singleInstanceCache") where T : IMvxViewModel
        {
            return default(T);
        }
    }
}
