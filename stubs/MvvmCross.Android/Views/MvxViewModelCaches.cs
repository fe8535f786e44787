// Stand-in for MvvmCross: the view model cache a setup may register for views recreated by Android.
using System;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Views
{
    public interface IMvxMultipleViewModelCache
    {
        void Cache(IMvxViewModel toCache, string viewModelTag = "singleInstanceCache");
        IMvxViewModel GetAndClear(Type viewModelType, string viewModelTag = "singleInstanceCache");
        T GetAndClear<T>(string viewModelTag = "singleInstanceCache") where T : IMvxViewModel;
    }
}

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    /// <summary>Imported statically by the app's activities; it holds no members of its own.</summary>
    public static class ViewBindingSet
    {
    }
}
