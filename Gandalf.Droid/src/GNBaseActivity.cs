/*
 * Base activity for the app's MvvmCross screens. Every SetContentView overload first re-applies
 * the status bar color and icon style for ColorStyle, so subclasses only override that property to
 * pick dark or light. It also completes a pending Bluetooth-enable task when an activity result
 * returns, and keeps the activity's Intent pointing at the newest intent.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Util.Helpers;
using H.Interfaces;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace Gandalf.Droid
{
    public abstract class GNBaseActivity : MvxActivity
    {
        protected override void OnNewIntent(Android.Content.Intent intent)
        {
            // Replaces the stored Intent so later reads of Intent see the newest intent rather
            // than the one that first launched the activity.
            Intent = intent;

            base.OnNewIntent(intent);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Only request code 1340 is handled; the waiting task is completed with true whatever
            // resultCode says, and only if the resolved helper is the Droid implementation.
            if (requestCode == 1340)
            {
                if (Mvx.IoCProvider.Resolve<IMobilePlatformHelper>() is Gandalf.Droid.Helpers.Mobile.DroidMobilePlatformHelper droidMobilePlatformHelper)
                {
                    droidMobilePlatformHelper.RequestTurnOnBluetoothServiceTaskCompletionSource?.TrySetResult(true);
                }
            }
        }

        /// <summary>
        /// Returns null here; subclasses override it to supply activity options, as MainActivity
        /// does with its slide animations.
        /// </summary>
        public virtual Android.OS.Bundle GetBundleAnimationOption(MvxViewModelRequest mvxViewModelRequest)
        {
            return null;
        }

        // This should ensure that MvvmCross don't accidentally resets the colors.
        public override void SetContentView(int layoutResId)
        {
            UpdateUISystemColors(ColorStyle, this.Window.DecorView);
            base.SetContentView(layoutResId);
        }

        // This should ensure that MvvmCross don't accidentally resets the colors.
        public override void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            UpdateUISystemColors(ColorStyle, view);
            base.SetContentView(view, @params);
        }

        // This should ensure that MvvmCross don't accidentally resets the colors.
        public override void SetContentView(View view)
        {
            UpdateUISystemColors(ColorStyle, view);
            base.SetContentView(view);
        }

        /// <summary>
        /// Light unless a subclass overrides it; the SetContentView overloads read it on every
        /// call.
        /// </summary>
        protected virtual ColorStyles ColorStyle => ColorStyles.Light;

        protected void UpdateUISystemColors(ColorStyles colorStyle, View view)
        {
            var theme = SharedThemeManager.GetTheme(colorStyle);
            // Status bar translucency is cleared and system-bar background drawing enabled so that
            // SetStatusBarColor takes effect.
            Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
            Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);

            Window.SetStatusBarColor(theme.Background2.ToDroidColor());

            // With a null view the color is still applied, but the light-status-bar flag is left
            // as it was.
            if (view == null) return;
            Window.SetStatusBarColor(theme.Background2.ToDroidColor());

            // Dark clears LightStatusBar so the status bar icons are drawn light; any other style
            // sets it so they are drawn dark.
            if (colorStyle == ColorStyles.Dark)
                view.SystemUiVisibility &= ~(StatusBarVisibility)SystemUiFlags.LightStatusBar;
            else
                view.SystemUiVisibility |= (StatusBarVisibility)SystemUiFlags.LightStatusBar;
        }



        public void ShowTestPages()
        {
        }
    }
}
