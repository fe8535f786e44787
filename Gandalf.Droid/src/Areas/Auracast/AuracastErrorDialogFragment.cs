/*
 * Declares the dialog fragment for the Auracast error dialog view model, with all behaviour from
 * the base dialog fragment. The IntPtr constructor lets the Android runtime create a managed
 * wrapper for an existing Java object.
 */
using System;
using Android.Runtime;
using Gandalf.Auracast;
using Gandalf.Droid.Areas.Base;

namespace Gandalf.Droid.Areas.Auracast
{
    public class AuracastErrorDialogFragment : BaseDialogFragment<AuracastErrorDialogFragment, AuracastErrorDialogViewModel>
    {
        public AuracastErrorDialogFragment() : base()
        {
        }

        public AuracastErrorDialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
