/*
 * Shows AccesorryPairingEnableBluetoothAndroidViewModel as a standard fragment inside VS_Container
 * of the host presented for AccessoryPairingRootViewModel, with BaseStandardFragment's controls,
 * bindings and layout unchanged.
 */
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Gandalf.Accessory.Pairing.Base;
using Gandalf.Droid.Areas.Base;
using Gandalf.Accessory.Pairing.ViewModels.Errors;
using MvvmCross.Platforms.Android;

namespace Gandalf.Droid.Areas.Accessory.Settings.Error
{
    [MvxFragmentPresentation(typeof(AccessoryPairingRootViewModel), AppStrings.Android.Shared.Resource.Id.VS_Container, false, int.MinValue, int.MinValue, int.MinValue, int.MinValue, int.MinValue, null, false, null, "", MvxPopBackStack.Inclusive, false)]
    public class AccesorryPairingEnableBluetoothAndroidFragment : BaseStandardFragment<AccesorryPairingEnableBluetoothAndroidFragment, AccesorryPairingEnableBluetoothAndroidViewModel>
    {

    }
}
