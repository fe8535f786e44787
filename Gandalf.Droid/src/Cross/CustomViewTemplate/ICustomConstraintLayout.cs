using System.Collections.Generic;
using Android.Content;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.ViewModels;

namespace Gandalf.Droid.Cross.CustomViewTemplate
{
    /// <summary>
    /// Custom constraint layout built in code and bound to a view model.
    /// </summary>
    internal interface ICustomConstraintLayout<TView, TViewModel> : ICustomDroidView<TView, TViewModel>, IMvxBindingContextOwner, IMvxDataConsumer
        where TView : ConstraintLayout, IMvxBindingContextOwner
        where TViewModel : MvxViewModel
    {
        /// <summary>
        /// Returns the child views for this layout, created with the given context.
        /// </summary>
        IEnumerable<View> CreateControls(Context context);

        /// <summary>
        /// Lays out the controls in the given constraint set; the interface does not say when the
        /// set is applied.
        /// </summary>
        void SetupConstraints(ConstraintSet set);
    }
}
