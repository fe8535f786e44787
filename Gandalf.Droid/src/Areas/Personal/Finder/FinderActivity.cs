/*
 * Hosts a portrait-only screen whose FinderView is bound to the whole FinderViewModel, and then
 * asks the Play Services helper to check availability. The lifecycle overrides add a fade on
 * pause, close and re-show view-model dialogs after state is restored, dispose the bound view
 * model on back press, and pass the result of permission request 1 to the view.
 */
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Gandalf.Cross;
using Gandalf.Droid.Platform.PlayService;
using Gandalf.ViewModels;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Areas.Personal.Finder
{
    /// <summary>
    /// SingleTop reuses an instance already on top of the stack. Because orientation and
    /// screen-size changes are declared as handled, those changes do not recreate the activity.
    /// </summary>
    [Activity(Label = "", Theme = "@style/DarkTheme", LaunchMode = LaunchMode.SingleTop,
              ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait)]
    public class FinderActivity : GNBaseActivity<FinderViewModel>
    {
        private FinderView finderView;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FinderActivity);

            finderView = FindViewById<FinderView>(Resource.Id.container);

            var set = this.CreateBindingSet<FinderActivity, FinderViewModel>();
            // Binds the view's default target to the view model itself rather than to one of its
            // properties.
            set.Bind(finderView).To(vm => vm);
            set.Apply();

            PlayServiceHelper.IsPlayServicesAvailable(this, true);
        }

        protected override void OnPause()
        {
            // Set before base.OnPause so the fade pair applies to the transition leaving this
            // screen.
            OverridePendingTransition(Resource.Animation.fadein, Resource.Animation.fadeout);
            base.OnPause();
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);
            // Any open dialog is closed first, and only then does the view model show its dialogs
            // again.
            ViewModels.DialogViewModel.Close();
            ViewModel.ShowDialogs();
        }

        public override void OnBackPressed()
        {
            // Base back handling runs first. The view model is then disposed through the view's
            // DataContext, and nothing is disposed if the view or its context is null.
            base.OnBackPressed();
            (finderView?.DataContext as FinderViewModel)?.Dispose();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Only request code 1 is handled, and any other code leaves LocationPermissionsGranted
            // unchanged.
            if (requestCode == 1)
            {
                // All grants must be Granted; an empty result, as when the request is cancelled,
                // counts as not granted.
                finderView.LocationPermissionsGranted = grantResults.Length > 0 && grantResults.All(a => a == Permission.Granted);
            }
        }
    }
}
