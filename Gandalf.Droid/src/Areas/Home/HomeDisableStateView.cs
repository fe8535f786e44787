/*
 * Builds, in code, a full-screen overlay for the home screen: a blur background, a looping loader
 * animation, and an icon with a title and description beneath it. Initialize creates the children,
 * SetupLayouts positions them and SetupBindings links them to a HomeDisableStateViewModel once a
 * data context exists. The view model's IsActive switches between loader and content through
 * SpinnerSetter, and its HomeDisableState shows or hides the whole overlay through
 * HomeDisableStateSetter, usually with a one-second fade.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Home.Cards;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Areas.Home
{
    public class HomeDisableStateView : Shared.GNBindableLayouts.GNRelativeLayout
    {
        public ImageView Loader;
        public ImageView Icon;
        public LabelControl ChargingTitle;
        public LabelControl ChargingDescription;
        public RealtimeBlurView BlurView;
        /// <summary>
        /// Fade in progress; compared in its end handler and cleared when visibility is set without
        /// a fade.
        /// </summary>
        private Android.Views.Animations.Animation _fade;

        #region Constructor

        public HomeDisableStateView(Context context) : base(context)
        {
            Initialize();
        }

        #endregion

        #region Private Methods

        private void Initialize()
        {
            Clickable = true;
            SetGravity(GravityFlags.Center);
            this.AddRelativeLayoutParams(GNLayoutParams.MatchParent, GNLayoutParams.MatchParent);

            // SetupLayouts places the title below Icon.Id and the description below
            // ChargingTitle.Id, so these children need distinct ids.
            BlurView = this.InitAndAdd<RealtimeBlurView>(Android.Resource.Id.Background, null);
            Loader = this.InitAndAdd<ImageView>(Android.Resource.Id.Icon1, null);
            Icon = this.InitAndAdd<ImageView>(Android.Resource.Id.Icon2, null);
            ChargingTitle = this.InitAndAdd<LabelControl>(Android.Resource.Id.Text1, null);
            ChargingDescription = this.InitAndAdd<LabelControl>(Android.Resource.Id.Text2, null);

            SetupLayouts();
            SetupBindings();
        }

        private void SetupLayouts()
        {
            BlurView.AddRelativeLayoutParams(GNLayoutParams.MatchParent, GNLayoutParams.MatchParent);

            // The cast below requires this drawable to be an AnimationDrawable; it is started once
            // here, and SpinnerSetter later only changes the loader's visibility.
            Loader.SetBackgroundResource(Resource.Drawable.goldlogo_loading);
            ((Android.Graphics.Drawables.AnimationDrawable)Loader.Background).Start();

            var loaderLayoutParams = new RelativeLayout.LayoutParams(GNLayoutParams.WrapContent, GNLayoutParams.WrapContent);
            loaderLayoutParams.AddRule(LayoutRules.CenterInParent);

            var iconLayoutParams = new RelativeLayout.LayoutParams(GNLayoutParams.WrapContent, GNLayoutParams.WrapContent);
            // A 24-unit bottom margin, converted to pixels by GetPxValue, keeps a gap between the
            // icon and the title placed below it.
            iconLayoutParams.AppendMargins(0, 0, 0, Context.GetPxValue(24f));
            iconLayoutParams.AddRule(LayoutRules.CenterInParent);

            var margin = Context.GetPxValue(56f);
            var chargigTitleLayoutParams = new RelativeLayout.LayoutParams(GNLayoutParams.MatchParent, GNLayoutParams.WrapContent);
            chargigTitleLayoutParams.AddRule(LayoutRules.Below, Icon.Id);
            chargigTitleLayoutParams.AppendMargins(margin, 0, margin, 0);
            chargigTitleLayoutParams.AddRule(LayoutRules.CenterInParent);
            ChargingTitle.LayoutParameters = chargigTitleLayoutParams;

            var chargingDescriptionLayoutParams = new RelativeLayout.LayoutParams(GNLayoutParams.MatchParent, GNLayoutParams.WrapContent);
            chargingDescriptionLayoutParams.AddRule(LayoutRules.Below, ChargingTitle.Id);
            chargingDescriptionLayoutParams.AppendMargins(margin, 0, margin, 0);
            chargingDescriptionLayoutParams.AddRule(LayoutRules.CenterInParent);

            Loader.LayoutParameters = loaderLayoutParams;
            Icon.LayoutParameters = iconLayoutParams;
            ChargingTitle.LayoutParameters = chargigTitleLayoutParams;
            ChargingDescription.LayoutParameters = chargingDescriptionLayoutParams;
        }

        private void SetupBindings()
        {
            // DelayBind defers this block until the view has a data context to bind against.
            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<HomeDisableStateView, HomeDisableStateViewModel>();
                set.Bind(Icon).For("ImageSrc").To(vm => vm.Icon);
                set.Bind(ChargingTitle).To(vm => vm.ChargingTitle);
                set.Bind(ChargingDescription).To(vm => vm.ChargingDescription);
                set.Bind(this).For(t => t.SpinnerSetter).To(vm => vm.IsActive);
                set.Bind(this).For(t => t.HomeDisableStateSetter).To(vm => vm.HomeDisableState);
                set.Apply();
            });
        }

        #endregion

        #region Setters/Getters

        /// <summary>
        /// Binding target only: the getter returns a default enum value, and each write runs
        /// SetAnimatedVisibility.
        /// </summary>
        public HomeDisableStateEnum HomeDisableStateSetter
        {
            get => new HomeDisableStateEnum();
            set => SetAnimatedVisibility(value);
        }

        /// <summary>
        /// True shows only the loader; false hides it and shows icon, title and description. The
        /// getter always returns false.
        /// </summary>
        public bool SpinnerSetter
        {
            get => false;
            set
            {
                Loader.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
                Icon.Visibility = value ? ViewStates.Gone : ViewStates.Visible;
                ChargingTitle.Visibility = value ? ViewStates.Gone : ViewStates.Visible;
                ChargingDescription.Visibility = value ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        private void SetAnimatedVisibility(HomeDisableStateEnum value)
        {
            // No fade here: a visible overlay receiving a state other than Charging or
            // ReplacemetBatterie stays visible, and a hidden one receiving Charging stays Gone.
            // Example: Gone plus Charging is set Gone at once; Visible plus Charging falls to the
            // fade-out below.
            if ((Visibility == ViewStates.Visible && value != HomeDisableStateEnum.Charging && value != HomeDisableStateEnum.ReplacemetBatterie)
                || (Visibility != ViewStates.Visible && value == HomeDisableStateEnum.Charging))
            {
                ClearAnimation();
                // Dropping the reference turns the end handler of a cancelled fade into a no-op.
                _fade = null;
                Visibility = value != HomeDisableStateEnum.Charging ? ViewStates.Visible : ViewStates.Gone;
            }
            else
            {
                // Clears any fade that is still running; only the latest fade's end handler sets
                // the visibility, so an older one does not override the new state.
                ClearAnimation();
                // Charging fades from 1 to 0 and ends Gone; any other state fades from 0 to 1 and
                // ends Visible, so a visible overlay receiving ReplacemetBatterie replays the
                // fade-in.
                var fromAlpha = value == HomeDisableStateEnum.Charging ? 1f : 0f;
                var toAlpha = value == HomeDisableStateEnum.Charging ? 0f : 1f;

                var alphaAnimation = new Android.Views.Animations.AlphaAnimation(fromAlpha, toAlpha) { Duration = 1000 }; // 1 second
                _fade = alphaAnimation;
                alphaAnimation.AnimationEnd += (sender, args) =>
                {
                    if (_fade == alphaAnimation)
                        Visibility = value != HomeDisableStateEnum.Charging ? ViewStates.Visible : ViewStates.Gone;
                };

                // Made visible first so the fade is drawn even when coming from Gone.
                Visibility = ViewStates.Visible;
                StartAnimation(alphaAnimation);
            }
        }

        #endregion
    }
}
