/*
 * Portrait-only, single-top activity for the location permission flow that blocks the back button,
 * sets its transition animations on pause and forwards permission results to the MAUI platform
 * helper.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Gandalf.ViewModels.Permissions.DroidSpecific;

namespace Gandalf.Droid.Areas.Permissions
{
    /// <summary>
    /// ConfigChanges for orientation and screen size mean the activity handles these changes itself
    /// instead of being recreated, and SingleTop reuses an instance that is already on top of the
    /// stack.
    /// </summary>
    [Activity(Label = "", 
              MainLauncher = false, 
              Theme = "@style/DarkTheme", 
              ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, 
              ScreenOrientation = ScreenOrientation.Portrait,
              LaunchMode = LaunchMode.SingleTop)]
    public class LocationPermissionFlowParentActivity : GNBaseActivity<LocationPermissionFlowParentViewModel>
    {
        #region Lifecycle
        
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.view_simple_container);
        }
        
        protected override void OnPause()
        {
            // Set before base.OnPause so the explode animations apply to the transition that is
            // pausing this activity.
            OverridePendingTransition(Resource.Animation.explode_in, Resource.Animation.explode_out);
            base.OnPause();
        }
        
        #endregion

        #region Overrides
        
        public override void OnBackPressed()
        {
            // disable back button from navigating away from this activity
        }

        #endregion

        #region Permissions
        
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        
        #endregion
    }
}
