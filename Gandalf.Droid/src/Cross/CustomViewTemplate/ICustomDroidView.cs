using Android.Views;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.ViewModels;

namespace Gandalf.Droid.Cross.CustomViewTemplate
{
    /// <summary>
    /// Custom view built in code and bound to a view model.
    /// </summary>
    internal interface ICustomDroidView<TView, TViewModel> : IMvxBindingContextOwner, IMvxDataConsumer
        where TView : View, IMvxBindingContextOwner
        where TViewModel : MvxViewModel
    {
        /// <summary>
        /// Builds the view's own state; the interface sets no order relative to binding setup.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Declares the fluent bindings between this view and its view model within the given set.
        /// </summary>
        void SetupBindings(MvxFluentBindingDescriptionSet<TView, TViewModel> set);
    }
}
