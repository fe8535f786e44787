/*
 * Hosts the terms flow in an activity that shows the TermsRootView layout, ignores the back
 * button, and forwards permission results to the MAUI platform layer before the base handling.
 */
using Android.Runtime;
using Gandalf.ViewModels.Terms;
using CyveZo.App.Common.Logging;

namespace Gandalf.Droid.Areas.Terms
{
	public  class TermsRootView : GNBaseActivity< TermsRootViewModel>
	{
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<TermsRootView>();       

        protected override void OnCreate (Android.OS.Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView (Resource.Layout.TermsRootView);
		}

        public override void OnBackPressed()
        {
            //do nothing. esc key should not have any impact during the terms flow
        }


        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Passing the results to the MAUI platform first lets permission requests made through
            // it complete.
            Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
