/*
 * Delete-confirmation dialog with no behaviour of its own. Everything comes from
 * AccessoryBaseDialogFragment, typed to AccessoryDeleteDialogViewModel, plus the forwarding
 * constructors.
 */
using Gandalf.Accessory.Dialogs;
using Gandalf.Droid.Areas.Accessory.Base;
using System;
using Android.Runtime;

namespace Gandalf.Droid.Areas.Accessory.Dialogs
{
    public class AccessoryDeleteDialogFragment : AccessoryBaseDialogFragment<AccessoryDeleteDialogFragment, AccessoryDeleteDialogViewModel>
    {
        // Constructors

        public AccessoryDeleteDialogFragment()
        {

        }
        public AccessoryDeleteDialogFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

    }
}
