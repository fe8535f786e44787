/*
 * Exposes the untyped MvvmCross view model of GNBaseActivity as TViewModel, casting on read and
 * storing unchanged on write.
 */
using Android.OS;

using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace Gandalf.Droid
{
  public abstract class GNBaseActivity<TViewModel> : GNBaseActivity,
    IMvxAndroidView<TViewModel>
    where TViewModel : class, IMvxViewModel
  {
    public TViewModel ViewModel
    {
      get => (TViewModel)base.ViewModel;
      set => base.ViewModel = value;
    }
  }
}
