/*
 * Activity that hosts the FitPic flow: it loads the root_fitpic_view layout, which holds the
 * container the FitPic fragments are shown in.
 */
using MvvmCross.Platforms.Android.Views;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Gandalf.Droid.Shared.Extensions;
using Gandalf.FitPic.ViewModels;
using Gandalf.Managers.FlowNavigationManager;

namespace Gandalf.Droid.Areas.FitPic
{
    public class FitPicRootView : GNBaseActivity<FitPicRootViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.root_fitpic_view);
        }

        /// <summary>
        /// Back is handed to the flow navigation manager, and base.OnBackPressed is not called, so
        /// the system never closes the activity on its own.
        /// </summary>
        public override void OnBackPressed()
        {
            ViewModel.FitPicManager.FlowNavigationManager.BackButtonTapped();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Permission results go to MAUI's Platform first, so permission requests made through
            // it can complete. The base activity is told afterwards.
            Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
