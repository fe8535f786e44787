/*
 * Edit dialog that adds no members. Layout and bindings are inherited from
 * AccessoryBaseDialogFragment, and only the view model type AccessoryEditDialogViewModel is fixed
 * here.
 */
using Gandalf.Accessory.Dialogs;
using Gandalf.Droid.Areas.Accessory.Base;
using Android.Runtime;
using System;

namespace Gandalf.Droid.Areas.Accessory.Dialogs
{
    public class AccessoryEditDialogFragment : AccessoryBaseDialogFragment<AccessoryEditDialogFragment, AccessoryEditDialogViewModel>
    {
        // Constructors

        public AccessoryEditDialogFragment()
        {

        }
        public AccessoryEditDialogFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }
}
