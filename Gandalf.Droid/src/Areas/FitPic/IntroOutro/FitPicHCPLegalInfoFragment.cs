/*
 * Legal-information page inflated from a layout resource and shown in the FitPic flow container
 * without a back-stack entry. OnCreateView looks up the views and sizes a white-to-transparent
 * gradient strip under the fixed top bar. It then binds labels, buttons, the image and visibility
 * flags to the view model. Theme and BackgroundColor are properties bound from the view model.
 * Their setters restyle the status bar, navigation bar, separator and container, so they rely on
 * OnCreateView having found those views first.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using FFImageLoading.Cross;
using Gandalf.Droid.Cross.Converters;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.FitPic.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.FitPic.IntroOutro
{
    [MvxFragmentPresentation(
        typeof(FitPicRootViewModel),
        Resource.Id.flowContainer,
        addToBackStack:false)]
#pragma warning disable CS0618 // Type or member is obsolete
    public class FitPicHCPLegalInfoFragment : BaseFragment<FitPicHCPLegalInfoViewModel>
#pragma warning restore CS0618 // Type or member is obsolete
    {
        private View _container;
        private View _navigationBar;
        private View _navigationBarBottomSeparator;
        private IAppTheme _theme;
        private Color _backgroundColor;

        protected override int ResourceLayoutId => Resource.Layout.HCPLegalInfoView;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            _container = view.FindViewById<ConstraintLayout>(Resource.Id.container);
            _navigationBar = view.FindViewById<ConstraintLayout>(Resource.Id.navigationBar);
            var headerControl = view.FindViewById<HeaderControl>(Resource.Id.header);
            var closeButton = view.FindViewById<ButtonControl>(Resource.Id.button);
            _navigationBarBottomSeparator = view.FindViewById<View>(Resource.Id.navigationBarBottomSeparator);
            // Gradient at the scroll bottom
            float gradientHeight = 40;
            // 40 dp converted to pixels; at a density of 2.75 that is 110 pixels.
            int gradientHeightInPx = (int)TypedValue.ApplyDimension(
                ComplexUnitType.Dip,
                gradientHeight,
                Resources.DisplayMetrics);
            var gradientView = view.FindViewById(Resource.Id.gradientScrollView);
            var layoutParams = new FrameLayout.LayoutParams(
                FrameLayout.LayoutParams.MatchParent, gradientHeightInPx);
            // 56 is the height of the fix top bar
            layoutParams.TopMargin = (int)TypedValue.ApplyDimension(
                ComplexUnitType.Dip,
                56,
                Resources.DisplayMetrics);
            gradientView.LayoutParameters = layoutParams;
            // Runs from opaque white at the top to transparent at the bottom, so content scrolling
            // beneath the bar fades out.
            gradientView.Background = new GradientDrawable(
                GradientDrawable.Orientation.TopBottom, new[] {
                (int)Color.White,
                (int)Color.Transparent });

            var okButton = view.FindViewById<ButtonControl>(Resource.Id.okButton);
            okButton.BackgroundColor = ColorStateList.ValueOf(Color.White);

            var imageView = view.FindViewById<MvxCachedImageView>(Resource.Id.legalInfoImageView);
            var legalInfoLabel = view.FindViewById<LabelControl>(Resource.Id.legalInfoLabel);
            var legalInfoTitleLabel = view.FindViewById<LabelControl>(Resource.Id.legalTitleLabel);
            var limitationsLabel = view.FindViewById<LabelControl>(Resource.Id.limitationsLabel);
            var privacyLabel = view.FindViewById<LabelControl>(Resource.Id.privacyconsentLabel);
            var footer = view.FindViewById<LabelControl>(Resource.Id.footerDisclaimerLabel);

            // setup bindings
            var set = this.CreateBindingSet<FitPicHCPLegalInfoFragment, FitPicHCPLegalInfoViewModel>();

            // Fragment properties are bound without a target view, so view-model changes reach the
            // Theme and BackgroundColor setters below.
            set.Bind().For(v => v.Theme).To(vm => vm.AppTheme);
            set.Bind().For(v => v.BackgroundColor).To(vm => vm.BackgroundColor).WithConversion<DroidColorFromColorValueConverter>();

            set.Bind(headerControl._title).To(vm => vm.NavigationBarTitleLabel);

            set.Bind(closeButton).To(vm => vm.RightNavigationBarAction);
            set.Bind(closeButton).For(v => v.Visibility).To(vm => vm.RightNavigationBarActionVisible).WithConversion<VisibilityValueConverter>();

            set.Bind(okButton).To(vm => vm.PrimaryAction);
            set.Bind(okButton).For(v => v.Visibility).To(vm => vm.PrimaryActionVisible).WithConversion<VisibilityValueConverter>();
            set.Bind(imageView).For(v => v.BindResourceName()).To(vm => vm.ImagePath);
            // The image's visibility is driven by whether ImagePath has a value.
            set.Bind(imageView).For(v => v.BindVisible()).To(vm => vm.ImagePath);
            set.Bind(legalInfoTitleLabel).To(vm => vm.Title);
            set.Bind(legalInfoTitleLabel).For(v => v.BindVisible()).To(vm => vm.Title);
            set.Bind(legalInfoLabel).To(vm => vm.Description);
            set.Bind(legalInfoLabel).For(v => v.BindVisible()).To(vm => vm.Description);
            set.Bind(footer).To(vm => vm.Footer);
            set.Bind(limitationsLabel).To(vm => vm.Limitations);
            set.Bind(privacyLabel).To(vm => vm.Privacy);

            // No binding takes effect until Apply runs.
            set.Apply();
            
            return view;
        }

        /// <summary>
        /// A null theme is only stored; colors are changed only for a non-null value.
        /// </summary>
        public virtual IAppTheme Theme
        {
            get { return _theme; }
            set
            {
                _theme = value;
                if (value != null)
                {
                    // The status bar and navigation bar both get Background2, so the top of the
                    // screen shows one color.
                    Activity.Window.SetStatusBarColor(value.Background2.ToDroidColor());
                    _navigationBar?.SetBackgroundColor(value.Background2.ToDroidColor());
                    _navigationBarBottomSeparator?.SetBackgroundColor(value.Divider.ToDroidColor());
                }
            }
        }

        public Color BackgroundColor
        {
            get => _backgroundColor;
            // Stores the color and paints the container with it; _container is set in
            // OnCreateView, so the binding must only fire after that.
            set { _container.SetBackgroundColor(_backgroundColor = value); }
        }
    }
}
