/*
 * Shows AccesorrySettingsEnableBluetoothAndroidViewModel as a standard fragment in VS_Container of
 * the host presented for AccessorySettingsRootViewModel, so it appears in the settings flow, not
 * the pairing one, and uses BaseStandardFragment unchanged.
 */
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Gandalf.Accessory.Pairing.Base;
using Gandalf.Droid.Areas.Base;
using Gandalf.Accessory.Pairing.ViewModels.Errors;
using MvvmCross.Platforms.Android;
using Gandalf.Accessory.Settings.Page.Base;
using Gandalf.Accessory.Settings.Bluetooth;

namespace Gandalf.Droid.Areas.Accessory.Settings.Error
{
    [MvxFragmentPresentation(typeof(AccessorySettingsRootViewModel), AppStrings.Android.Shared.Resource.Id.VS_Container, false, int.MinValue, int.MinValue, int.MinValue, int.MinValue, int.MinValue, null, false, null, "", MvxPopBackStack.Inclusive, false)]
    public class AccesorrySettingsEnableBluetoothAndroidFragment : BaseStandardFragment<AccesorrySettingsEnableBluetoothAndroidFragment, AccesorrySettingsEnableBluetoothAndroidViewModel>
    {

    }
}
