/*
 * Root activity for DefaultRootViewModel that sets its content to the default root layout and
 * passes runtime permission results on to MAUI's platform helper as well as to the base activity.
 */
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Gandalf.Droid.Shared.Activities.Base;
using Gandalf.ViewModels;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Shared.Base
{
    public class DefaultRootActivity : GNBaseActivity<DefaultRootViewModel>
    {
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.default_root_view);
        }
        
        #region Permissions

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // The result goes to MAUI first so that permission requests awaited through its API
            // complete. The base class then handles the same result.
            Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        
        #endregion Permissions
    }
}
