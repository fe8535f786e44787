using Android.Views;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Cross.CustomViewTemplate
{
    internal static partial class CustomDroidViewExtensions
    {
        /// <summary>
        /// The view model bound to the view: its data context, or null while none of that type is set.
        /// </summary>
        internal static TViewModel ViewModel<TView, TViewModel>(this ICustomDroidView<TView, TViewModel> source)
            where TView : View, IMvxBindingContextOwner
            where TViewModel : MvvmCross.ViewModels.MvxViewModel
        {
            return source.DataContext as TViewModel;
        }
    }
}
