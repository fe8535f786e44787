/*
 * Base activity for the accessory area that inflates the MainView_Container layout after base
 * setup. It forwards runtime permission results to .NET MAUI's Platform before the base handler,
 * so MAUI permission requests receive their answers.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Gandalf.Accessory.Base;
using Microsoft.Maui.ApplicationModel;

namespace Gandalf.Droid.Areas.Accessory.Base
{
    public class BaseAccessoryRootActivity : GNBaseActivity<AccessoryRootViewModel>
    {
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.MainView_Container);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

    }
}
