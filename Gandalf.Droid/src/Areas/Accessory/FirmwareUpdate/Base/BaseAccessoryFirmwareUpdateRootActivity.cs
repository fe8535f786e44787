/*
 * Host activity for the firmware update flow. It inflates its own layout, forwards permission
 * results to the MAUI platform helper before the base handling, and sends the system back button
 * to the flow navigation manager instead of the default back behaviour.
 */
using Android.Content.PM;
using Android.OS;
using Gandalf.Accessory.FirmwareUpdate.Base;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Microsoft.Maui.ApplicationModel;
using Gandalf.Managers.FlowNavigationManager;
using CyveZo.App.Accessory.Device;

namespace Gandalf.Droid.Areas.Accessory.FirmwareUpdate.Base
{
    public class BaseAccessoryFirmwareUpdateRootActivity : GNBaseActivity<AccessoryFirmwareUpdateRootViewModel>
    {
        // Overridden Methods

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_base_accessory_firmware_update_root);
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // MAUI permission requests wait for this callback, so results must reach Platform
            // before the base handling.
            Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        public override void OnBackPressed()
        {
            // base.OnBackPressed is not called, so the activity does not close by itself; the flow
            // navigation manager decides what back does.
            ViewModel.AccessoryFirmwareUpdateManager.FlowNavigationManager.BackButtonTapped();
        }
    }
}
