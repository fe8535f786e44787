/*
 * Generic base for the accessory dialog fragments. It adds no behaviour to BaseDialogFragment; it
 * only narrows the view model to AccessoryBaseDialogViewModel, so every subclass gets those
 * members through ViewModel.
 */
using Android.OS;
using Android.Views;
using Gandalf.Accessory.Base;
using Gandalf.Droid.Areas.Base;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using MvvmCross.Binding.BindingContext;
using System;
using Android.Runtime;

namespace Gandalf.Droid.Areas.Accessory.Base
{
    public abstract class AccessoryBaseDialogFragment<TFragment, TViewModel> :
        BaseDialogFragment<TFragment, TViewModel>
        where TFragment : AccessoryBaseDialogFragment<TFragment, TViewModel>
        where TViewModel : AccessoryBaseDialogViewModel
    {

        // Constructors

        public AccessoryBaseDialogFragment()
            : base()
        {
        }
        /// <summary>
        /// Constructor used when the Android runtime wraps an existing Java object. It only
        /// forwards the handle and ownership mode to the base.
        /// </summary>
        public AccessoryBaseDialogFragment(IntPtr javaReference, JniHandleOwnership transfer) :
            base(javaReference, transfer)
        { }
    }
}
