/*
 * Opens another app by its package name, or that app's Google Play page if it is not installed.
 * OpenStore and OpenApp follow the same path. If the package manager finds the package, its launch
 * intent is started. Otherwise the Play Store app is opened with a market URI, and if no activity
 * handles that, the https store page is opened instead.
 */
using Android.Content;
using Android.Content.PM;
using Android.App;
using Android.Net;
using Gandalf.Utils;

namespace Gandalf.Droid.Platform.AppLauncher
{
    public class DroidAppLauncher : IAppLauncher
    {
        private readonly Context _context;

        public DroidAppLauncher(Context context)
        {
            _context = context;
        }

        public bool CanOpenApp(string applicationId)
        {
            return IsRedirectAppInstalled(applicationId);
        }

        public void OpenStore(string applicationId)
        {
            DirectToGooglePlayDialog(applicationId);
        }

        public void OpenApp(string applicationId)
        {
            DirectToGooglePlayDialog(applicationId);
        }

        /// <summary>
        /// An app counts as installed when GetPackageInfo succeeds. NameNotFoundException is the
        /// only exception that becomes false.
        /// </summary>
        bool IsRedirectAppInstalled(string packageName)
        {
            try
            {
                _context.PackageManager.GetPackageInfo(packageName, PackageInfoFlags.Activities);
                return true;
            }
            catch (PackageManager.NameNotFoundException)
            {
                return false;
            }
        }

        void DirectToGooglePlayDialog(string packageName)
        {
            // OpenStore also goes through this check, so an app that is already installed is
            // opened instead of its store page.
            if (IsRedirectAppInstalled(packageName))
            {
                Intent LaunchIntent = _context.PackageManager.GetLaunchIntentForPackage(packageName);
                LaunchIntent.AddCategory(Intent.CategoryLauncher);
                _context.StartActivity(LaunchIntent);
            }
            else
            {
                try
                {
                    // Open the google play app without starting it
                    var playIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + packageName));
                    // Pinning the intent to the Play Store package makes StartActivity throw
                    // ActivityNotFoundException when that app is absent, which leads to the web
                    // fallback.
                    playIntent.SetPackage("com.android.vending");
                    // NewTask is required to start an activity from a context that is not an
                    // Activity.
                    playIntent.AddFlags(ActivityFlags.NewTask);
                    _context.StartActivity(playIntent);
                }
                catch (ActivityNotFoundException)
                {
                    // Play store not installed, fallback to intent with url
                    var site = new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + packageName));
                    site.AddFlags(ActivityFlags.NewTask);
                    // The fallback starts the activity from the application context rather than
                    // from _context.
                    Application.Context.StartActivity(site);
                }
            }
        }
    }
}
