/*
 * Activity for the accessory settings flow: its content is the VS_Container layout that the
 * settings fragments are presented into. Permission results go to the MAUI Platform before the
 * base handling, so awaited MAUI permission requests get the user's answer. OnBackPressed is not
 * overridden here, so back presses use the default activity behavior.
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
using Gandalf.Accessory.Settings.Page.Base;
using Android.Content.PM;
using Gandalf.Base.ViewModels;
using Microsoft.Maui.ApplicationModel;

namespace Gandalf.Droid.Areas.Accessory.Settings.Base
{
    public class BaseAccessorySettingsRootActivity : GNBaseActivity<AccessorySettingsRootViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The settings error fragments name VS_Container as their target, so this layout must
            // be set before they are presented.
            this.SetContentView(AppStrings.Android.Shared.Resource.Layout.VS_Container);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // Without this forward, MAUI permission requests made from the settings view models
            // would not complete.
            Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
