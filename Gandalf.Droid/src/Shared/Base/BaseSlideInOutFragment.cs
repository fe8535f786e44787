/*
 * A fragment base that gives the created view the light theme background and raises or lowers its
 * elevation according to the slide animation being run. The entering fragment draws above the one
 * underneath while it slides in, and drops back to zero when it slides out to the right.
 */
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using AndroidX.Core.View;
using Gandalf.Droid.Extensions;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;
using UIColors = Gandalf.Constants.UIColors;

namespace Gandalf.Droid.Shared.Base
{
    public abstract class BaseSlideInOutFragment : MvxFragment
    {
        protected BaseSlideInOutFragment () {}

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
			view.SetBackgroundColor(SharedThemeManager.LightTheme.Background.ToDroidColor());
        }

        public override Animation OnCreateAnimation(int transit, bool enter, int nextAnim)
        {
            var anim = base.OnCreateAnimation(transit, enter, nextAnim);
            // Both slide-in animations lift the view to Z 16 so it covers the fragment it slides
            // over. Sliding out to the right resets Z to 0. Any other animation leaves the current
            // Z unchanged.
            if (nextAnim == Resource.Animation.slide_in_from_right || nextAnim == Resource.Animation.slide_in_from_bottom)
            {
                ViewCompat.SetTranslationZ(View, 16f);
            }
            else if (nextAnim == Resource.Animation.slide_out_to_right)
            {
                ViewCompat.SetTranslationZ(View, 0f);
            }
            return anim;
        }
    }
}
