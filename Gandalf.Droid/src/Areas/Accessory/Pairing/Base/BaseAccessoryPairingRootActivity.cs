/*
 * Activity for the pairing flow: it shows the VS_Container layout that the pairing fragments are
 * placed into. It passes permission results to the MAUI Platform so that pending MAUI permission
 * requests can complete. The back button is handed to the flow's navigation manager instead of the
 * default back handling.
 */
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using AndroidX.ViewPager.Widget;
using AndroidX.Lifecycle;
using Android.Views;
using Gandalf.Managers;
using Gandalf.ViewModels.Error;
using MvvmCross.Platforms.Android.Views;
using Android.Content;
using Gandalf.ViewModels.Base;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using Gandalf.Accessory.Pairing.Base;
using Android.Content.PM;
using Gandalf.Base.ViewModels;
using Microsoft.Maui.ApplicationModel;


namespace Gandalf.Droid.Areas.Accessory.Pairing.Base
{
    public class BaseAccessoryPairingRootActivity : GNBaseActivity<AccessoryPairingRootViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // VS_Container is the layout named in the pairing fragments' presentation attributes,
            // so it must be in place before any of those fragments are shown.
            this.SetContentView(AppStrings.Android.Shared.Resource.Layout.VS_Container);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // MAUI permission requests wait for this callback; without the forward they would
            // never receive the user's answer.
            Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override void OnBackPressed()
        {
            // base.OnBackPressed is not called, so the activity neither pops nor finishes by
            // itself; FlowNavigationManager decides what a back press does in the flow.
            ViewModel.AccessoryPairingManager.FlowNavigationManager.BackButtonTapped();
        }
    }
}
