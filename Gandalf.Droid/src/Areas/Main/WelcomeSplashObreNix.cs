/*
 * Splash view variant that uses the dark theme and, instead of animating, only makes the base
 * class's logo visible when StartAnimation is called. Its constructors pass straight through to
 * WelcomeSplash.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;

namespace Gandalf.Droid.Areas.Main
{
    /// <summary>
    /// Register gives the Java name by which Android layouts can inflate this view.
    /// </summary>
    [Register("gandalf.droid.areas.main.WelcomeSplashObreNix")]
    public class WelcomeSplashObreNix : WelcomeSplash
    {

        public WelcomeSplashObreNix(Context context) : base(context)
        {
        }

        public WelcomeSplashObreNix(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WelcomeSplashObreNix(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public override void StartAnimation()
        {
            _logo.Visibility = ViewStates.Visible;
        }

        protected override Gandalf.IAppTheme Theme => SharedThemeManager.DarkTheme;
    }
}
