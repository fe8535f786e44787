/*
 * A constraint layout used by both the splash and the welcome activities. Init looks up child
 * views once, guarded by _im, and sets the brand slogan. The titles, texts, buttons and spinner
 * are set up only when the hosting context is WelcomeScreenActivity, so on other hosts those
 * fields stay null. Subclasses override FindAllViews to find extra views and StartAnimation to
 * animate them; the base StartAnimation does nothing. HandleButtonClick fades out the question and
 * both buttons at once and shows the spinner.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.Droid.Extensions;

namespace Gandalf.Droid.Areas.Main
{
    /// <summary>
    /// The registered Java name lets layout XML inflate this class by that name.
    /// </summary>
    [Register("gandalf.droid.areas.main.WelcomeSplash")]
    public class WelcomeSplash : ConstraintLayout
    {
        #region Protected members

        /// <summary>
        /// Besides holding the grey image, a non-null value marks that view lookup has already run.
        /// </summary>
        protected ImageView _im;
        protected ImageView _logo;
        protected ConstraintLayout _layout;
        protected LinearLayout _imageLayout;
        protected TextView _brandName;
        protected TextView _welcomeLabel;
        protected TextView _introductionText1;
        protected TextView _introductionText2;
        protected TextView _hearingAidQuestionText;
        /// <summary>
        /// Only set on the welcome host; HandleButtonClick needs it.
        /// </summary>
        private ProgressBar _spinner;
        private Guideline _guideline;

        protected Button _startLetsGetStarted;
        protected Button _startDemoModeButton;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="WelcomeSplash"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        public WelcomeSplash(Context context) : base(context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WelcomeSplash"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="attrs">Attrs.</param>
        public WelcomeSplash(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WelcomeSplash"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="attrs">Attrs.</param>
        /// <param name="defStyle">Def style.</param>
        public WelcomeSplash(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        /// <summary>
        /// Does nothing by default; subclasses supply the animation.
        /// </summary>
        public virtual void StartAnimation()
        {
        }

        /// <summary>
        /// View lookup must precede InitViews and any later access to the buttons or the spinner.
        /// </summary>
        public void Init()
        {
            FindAllViews();
            InitViews();
        }

        #region Internal Methods

        /// <summary>
        /// Finds all views.
        /// </summary>
        protected virtual void FindAllViews()
        {
            // Repeated Init calls skip the lookup once the grey image has been found.
            if (_im == null)
            {
                _im = FindViewById<ImageView>(Resource.Id.splash_screen_grey_image_view);
                _logo = FindViewById<ImageView>(Resource.Id.splash_screen_logo_image_view);

                // On any host other than WelcomeScreenActivity, only the two images are looked up.
                if (!(this.Context is WelcomeScreenActivity))
                    return;

                //NOTE: on small devices, move the guideline up.
                if (Resources.Configuration.ScreenHeightDp < 600)
                {
                    _guideline = FindViewById<Guideline>(Resource.Id.splash_screen_title_guideline);

                    // Display metrics come from the current activity's application context, not
                    // from this view's own context.
                    var displayMetrics = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.ApplicationContext.Resources.DisplayMetrics;

                    float scaling = displayMetrics.ScaledDensity / displayMetrics.Density;

                    _guideline.SetGuidelinePercent(0.5f/scaling - 0.1f);
                }

                _welcomeLabel = FindViewById<TextView>(Resource.Id.textViewTitle);
                _welcomeLabel.Text = global::Resources.Strings.WelcomeTitle;
                _welcomeLabel.SetTextStyle(Theme.FontStyles.WelcomeTitle);


                _introductionText1 = FindViewById<TextView>(Resource.Id.titleTextView);
                _introductionText1.Text = global::Resources.Strings.WelcomeHeader;
                _introductionText1.SetTextStyle(Theme.FontStyles.WelcomeHeader);

                _introductionText2 = FindViewById<TextView>(Resource.Id.textViewIntroduction2);
                _introductionText2.Text = global::Resources.Strings.WelcomeBody;
                _introductionText2.SetTextStyle(Theme.FontStyles.WelcomeHeader);


                _hearingAidQuestionText = FindViewById<TextView>(Resource.Id.question_hearing_aid);
                _hearingAidQuestionText.Text = global::Resources.Strings.WelcomeSecondaryTitle;
                _hearingAidQuestionText.SetTextStyle(Theme.FontStyles.WelcomeHIQuestion);

                _spinner = FindViewById<ProgressBar>(Resource.Id.progresBarWelcome);

                CreateButtons();
            }
        }

        /// <summary>
        /// Styles the demo button as a text link: transparent background and the dark theme's title
        /// text colour, regardless of the Theme property.
        /// </summary>
        private void CreateButtons()
        {
            _startLetsGetStarted = FindViewById<Button>(Resource.Id.titleBtn);
            _startLetsGetStarted.Text = global::Resources.Strings.WeclomeMainButton;

            _startDemoModeButton = FindViewById<Button>(Resource.Id.demoMode);
            _startDemoModeButton.Text = global::Resources.Strings.WelcomeSecondaryLink;


            _startDemoModeButton.SetTextStyle(Theme.FontStyles.WelcomeDemoButton);
            _startDemoModeButton.SetTextColor(SharedThemeManager.DarkTheme.TitleText.ToDroidColor());
            _startDemoModeButton.SetBackgroundColor(Color.Transparent);
        }

        /// <summary>
        /// Supplies the font styles used in FindAllViews; the default is the light theme and
        /// subclasses may override it.
        /// </summary>
        protected virtual Gandalf.IAppTheme Theme => SharedThemeManager.LightTheme;

        /// <summary>
        /// The brand name view is optional, and every access tolerates its absence.
        /// </summary>
        private void InitBrandNameView()
        {
            _brandName = FindViewById<TextView>(Resource.Id.brand_name);
            _brandName?.SetTextStyle(SharedThemeManager.LightTheme.FontStyles.WelcomeBrandName);
            if (_brandName != null) 
                _brandName.Text = global::Resources.Strings.IntroBrandSlogan;
        }

        private void InitViews()
        {
            InitBrandNameView();
        }

        /// <summary>
        /// Relies on _spinner, which is set only when the view is hosted by WelcomeScreenActivity.
        /// </summary>
        public void HandleButtonClick()
        {
            HideButtonsOnClick();
            _spinner.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Sets alpha to 0 first, so the fade always starts from invisible. The delay and duration
        /// are in milliseconds.
        /// </summary>
        protected void AnimateAlphaUp(View view, int delay, int animationTime)
        {
            view.Alpha = 0;
            view.Animate()
                .Alpha(1.0f)
                .SetDuration(animationTime)
                .SetStartDelay(delay)
                .Start();
        }

        /// <summary>
        /// Sets alpha to 1 first, so the fade always starts from fully visible.
        /// </summary>
        protected void AnimateAlphaDown(View view, int delay, int animationTime)
        {
            view.Alpha = 1;
            view.Animate()
                .Alpha(0.0f)
                .SetDuration(animationTime)
                .SetStartDelay(delay)
                .Start();
        }

        /// <summary>
        /// A zero delay and duration hide the views at once through the animator. Only alpha
        /// changes, so the views keep their place in the layout.
        /// </summary>
        private void HideButtonsOnClick()
        {
            AnimateAlphaDown(_hearingAidQuestionText, 0, 0);
            AnimateAlphaDown(_startLetsGetStarted, 0, 0);
            AnimateAlphaDown(_startDemoModeButton, 0, 0);
        }


        #endregion

        #region Public properties
        /// <summary>
        /// Null until FindAllViews has run with WelcomeScreenActivity as the context.
        /// </summary>
        public Button DemoModeButton { get { return _startDemoModeButton; } }
        public Button LetsGetStartedButton { get { return _startLetsGetStarted; } }
        #endregion
    }
}
