/*
 * Pairs AccessoryPairingCompletedViewModel with BaseAccessoryPairingFragment and adds no members,
 * so it keeps that base's controls, bindings and layout.
 */
using Android.Views;
using Gandalf.Accessory.Pairing.ViewModels;
using Gandalf.Droid.Areas.Accessory.Pairing.Base;

namespace Gandalf.Droid.Areas.Accessory.Pairing
{
    public class AccessoryPairingCompletedFragment : BaseAccessoryPairingFragment<AccessoryPairingCompletedFragment, AccessoryPairingCompletedViewModel>
    {

    }
}
