/*
 * Restyles a Material Snackbar from the dark theme and can stop it from being swiped away. Each
 * extension method returns the same Snackbar, so calls can be chained before it is shown.
 * SetupStyle sets up the message text, the rounded background, the elevation and the margins.
 * DisableSwipeToDismiss attaches a callback that clears the coordinator behavior each time the bar
 * appears.
 */
using System;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Core.View;
using Gandalf.Droid.Extensions;
using Google.Android.Material.Snackbar;

namespace Gandalf.Droid
{
    public static class GNSnackbarBuilder
    {
        /// <summary>
        /// The message allows up to five centred lines. The bottom margin is the side margin plus
        /// bottomMarginOffset: if GetPxValue(12) gives 36 and the offset is 40, the top, left and
        /// right margins are 36 and the bottom one is 76. The layout parameters are cast with as,
        /// so the bar's view must already have margin-based parameters, or SetMargins is called on
        /// null.
        /// </summary>
        public static Snackbar SetupStyle(this Snackbar snackbar, int bottomMarginOffset = 0, string uitestid = null)
        {
            TextView snackbarTextView = snackbar.View.FindViewById<TextView>(Resource.Id.snackbar_text);
            snackbarTextView.SetMaxLines(5);
            snackbarTextView.TextAlignment = TextAlignment.Center;
            snackbarTextView.Gravity = GravityFlags.Center;
            snackbarTextView.Typeface = Gandalf.Droid.Extensions.TypefaceHelper.GetTypeface(SharedThemeManager.DarkTheme.FontStyles.CaptionLeft);
            snackbarTextView.TextSize = SharedThemeManager.DarkTheme.FontStyles.CaptionLeft.Size;
            snackbarTextView.SetTextColor(SharedThemeManager.DarkTheme.ElementDialog.ToDroidColor());
            // The content description carries the UI test identifier; passing null leaves the text
            // view with none.
            snackbarTextView.ContentDescription = uitestid;

            GradientDrawable drawable = new();
            drawable.SetShape(ShapeType.Rectangle);
            drawable.SetCornerRadius(snackbar.Context.GetPxValue(4));
            drawable.SetColor(SharedThemeManager.DarkTheme.BackgroundDialog.ToDroidColor());

            snackbar.View.Background = drawable;

            ViewCompat.SetElevation(snackbar.View, value: 6f);

            var layoutParams = snackbar.View.LayoutParameters as ViewGroup.MarginLayoutParams;

            var margin = snackbar.Context.GetPxValue(12);
            layoutParams.SetMargins(margin, margin, margin, margin + bottomMarginOffset);

            return snackbar;
        }

        public static Snackbar DisableSwipeToDismiss(this Snackbar snackbar)
        {
            snackbar.AddCallback(new RemoveSnackbarBehaviorCallBack());
            return snackbar;
        }

        private class RemoveSnackbarBehaviorCallBack : BaseTransientBottomBar.BaseCallback
        {
            public override void OnShown(Java.Lang.Object transientBottomBar)
            {
                if (transientBottomBar is Snackbar)
                {
                    Snackbar snackBar = transientBottomBar as Snackbar;

                    // Only CoordinatorLayout parameters carry a behavior; under any other parent
                    // type nothing is changed and the base callback still runs.
                    if (snackBar.View.LayoutParameters is CoordinatorLayout.LayoutParams)
                    {
                        CoordinatorLayout.LayoutParams layoutParams = (CoordinatorLayout.LayoutParams)snackBar.View.LayoutParameters;
                        // Clearing the behavior once the bar is shown removes the coordinator's
                        // swipe-to-dismiss handling for that bar.
                        layoutParams.Behavior = null;
                    }
                }

                base.OnShown(transientBottomBar);
            }
        }
    }
}
