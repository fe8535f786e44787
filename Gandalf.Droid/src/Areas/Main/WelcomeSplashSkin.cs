using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Gandalf.Droid.Areas.Main
{
    [Register("gandalf.droid.areas.main.WelcomeSplashSkin")]
    public class WelcomeSplashSkin : WelcomeSplash
    {
        #region Protected members
        private AndroidX.ConstraintLayout.Widget.ConstraintLayout _constraintLayout;

        #endregion

        #region Construct/Destruct
        /// <summary>
        /// Initializes a new instance of the <see cref="WelcomeSplashSkin"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        public WelcomeSplashSkin(Context context) : base(context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WelcomeSplashSkin"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="attrs">Attrs.</param>
        public WelcomeSplashSkin(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WelcomeSplashSkin"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="attrs">Attrs.</param>
        /// <param name="defStyle">Def style.</param>
        public WelcomeSplashSkin(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected override Gandalf.IAppTheme Theme => SharedThemeManager.DarkTheme;
        #endregion

        #region Public methods
        protected override void FindAllViews()
        {
            base.FindAllViews();
            if (this.Context is SplashScreenActivity)
            {
                _constraintLayout = FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(global::Gandalf.Droid.Resource.Id.newSplashLayout);
                _logo.Visibility = ViewStates.Visible;
            }
        }
        public override void StartAnimation()
        {
            if (this.Context is SplashScreenActivity)
            {
                _logo.Visibility = ViewStates.Gone;
                _constraintLayout.Visibility = ViewStates.Visible;
            }
        }
        #endregion
    }
}
