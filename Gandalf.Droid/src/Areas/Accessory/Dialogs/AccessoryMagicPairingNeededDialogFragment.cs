/*
 * Dialog shown when magic pairing is needed. It only binds
 * AccessoryMagicPairingNeededDialogViewModel to AccessoryBaseDialogFragment and supplies the two
 * forwarding constructors; all layout and behaviour are inherited.
 */
using Gandalf.Accessory.Dialogs;
using Gandalf.Droid.Areas.Accessory.Base;
using System;
using Android.Runtime;

namespace Gandalf.Droid.Areas.Accessory.Dialogs
{
    public class AccessoryMagicPairingNeededDialogFragment : AccessoryBaseDialogFragment<AccessoryMagicPairingNeededDialogFragment, AccessoryMagicPairingNeededDialogViewModel>
    {
        // Constructors

        public AccessoryMagicPairingNeededDialogFragment()
        {

        }
        public AccessoryMagicPairingNeededDialogFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }
}
