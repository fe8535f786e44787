/*
 * Generic base for NPS dialog fragments. It limits the view model to NPSBaseDialogViewModel and
 * passes the subclass itself as TFragment, so the bindings and hooks in BaseDialogFragment are
 * typed to the concrete dialog.
 */
using Android.Content;
using Gandalf.Droid.Areas.Base;
using Gandalf.ViewModels.NPS;
using MvvmCross.Platforms.Android.Binding.Attributes;

namespace Gandalf.Droid.Areas.NPS
{
    public abstract class NPSBaseDialogFragment<TFragment, TViewModel> : BaseDialogFragment<TFragment, TViewModel>
        where TFragment : NPSBaseDialogFragment<TFragment, TViewModel>
        where TViewModel : NPSBaseDialogViewModel
    {
        public NPSBaseDialogFragment() : base()
        {
        }

        public NPSBaseDialogFragment(nint javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            // check custom constructor: https://forums.xamarin.com/discussion/113065/mandatory-call-to-constructor-with-javaref-and-transfer
        }
    }
}
