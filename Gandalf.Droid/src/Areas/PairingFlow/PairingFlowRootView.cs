/*
 * Activity for PairingFlowRootViewModel that routes the back button to the flow's navigation
 * manager and forwards permission results to the MAUI platform helper.
 */
using Android.Content.PM;
using Android.OS;
using Gandalf.PairingFlow.ViewModels;

namespace Gandalf.Droid.Areas.PairingFlow
{
    public class PairingFlowRootView: GNBaseActivity<PairingFlowRootViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.view_pairing_flow_root);
        }

        public override void OnBackPressed()
        {
            // The base method is not called, so back presses do not close the activity by default;
            // the flow's navigation manager decides what happens.
            ViewModel.PairingFlowManager.FlowNavigationManager.BackButtonTapped();
        }

        #region Permissions
        
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        
        #endregion
    }
}
