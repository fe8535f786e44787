/*
 * Shows a TSG favorite section stacked vertically: a title, then high- and low-frequency slider
 * views, a NatucyveZos view and an amplitude view. Initialize adds the children in that order,
 * applies margins and defers binding to a TSGFavoriteDetailsViewModel. The view model's Visibility
 * flags reach SectionVisibility. It hides the whole section when no flag is set and shows or hides
 * each child by its own flag.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.GNBindableLayouts;
using MvvmCross.Binding.BindingContext;
using Gandalf.ViewModels.Favorites;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels.FineTuning;

namespace Gandalf.Droid.Areas.Home.Favorite
{
    [Android.Runtime.Register("gandalf.droid.areas.home.favorite.FavoriteTsgView")]
    public class FavoriteTsgView : GNLinearLayout
    {
        /// <summary>
        /// Every section flag is OR-ed together here and used as the starting value of visibility.
        /// </summary>
        private const TSGControlVisible DefaultTSGControlVisible = TSGControlVisible.LowFrequencySlider |
                                                                   TSGControlVisible.HighFrequencySlider |
                                                                   TSGControlVisible.NatucyveZosInfo |
                                                                   TSGControlVisible.Amplitude;

        private LabelControl title;
        private TSGControlVisible visibility = DefaultTSGControlVisible;
        private FavoriteSoundEnhancerSliderView lowFrequencySteps;
        private FavoriteSoundEnhancerSliderView highFrequencySteps;
        private FavoriteTSGNatucyveZos natucyveZos;
        private FavoriteTSGAmplitude amplitude;

        public FavoriteTsgView(Context context) : base(context)
        {
            Initialize();
        }

        public FavoriteTsgView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        private void Initialize()
        {
            Orientation = Orientation.Vertical;
            // Lets children draw outside this layout's bounds instead of being clipped to it.
            this.SetClipChildren(false);
            title = this.InitAndAdd<LabelControl>();
            // High frequency is added before low, so it appears above it.
            highFrequencySteps = this.InitAndAdd<FavoriteSoundEnhancerSliderView>();
            lowFrequencySteps = this.InitAndAdd<FavoriteSoundEnhancerSliderView>();
            natucyveZos = this.InitAndAdd<FavoriteTSGNatucyveZos>();
            amplitude = this.InitAndAdd<FavoriteTSGAmplitude>();

            LayoutViews();
            Bind();
        }

        private void LayoutViews()
        {
            var tslp = new LinearLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            tslp.BottomMargin = Context.GetPxValue(5);
            title.LayoutParameters = tslp;

            // All four sections share one params instance with a start margin of 20, which indents
            // them under the title.
            var slp = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            slp.MarginStart = Context.GetPxValue(20);

            highFrequencySteps.LayoutParameters = slp;
            lowFrequencySteps.LayoutParameters = slp;
            natucyveZos.LayoutParameters = slp;
            amplitude.LayoutParameters = slp;
        }

        private void Bind()
        {
            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<FavoriteTsgView, TSGFavoriteDetailsViewModel>();
                set.Bind(title).To(vm => vm.Headline);
                set.Bind(highFrequencySteps).To(vm => vm.HighFrequency);
                set.Bind(lowFrequencySteps).To(vm => vm.LowFrequency);
                // These two children receive the whole section view model as their DataContext
                // rather than one of its properties.
                set.Bind(natucyveZos).For(mx => mx.DataContext).To(vm => vm);
                set.Bind(amplitude).For(mx => mx.DataContext).To(vm => vm);
                set.Bind().For(v => v.SectionVisibility).To(vm => vm.Visibility);

                set.Apply();
            });
        }

        private ViewStates GetViewState(bool result)
        {
            // Returns Gone rather than Invisible, so hidden sections give up their space in the
            // vertical stack.
            if (result)
                return ViewStates.Visible;
            return ViewStates.Gone;
        }

        public TSGControlVisible SectionVisibility
        {
            get => visibility;
            set
            {
                // Views update only when the value changes, so a bound value equal to the default
                // leaves every child in its initial state. For example, LowFrequencySlider |
                // Amplitude keeps the section visible, shows lowFrequencySteps and amplitude, and
                // hides the other two. None hides the section itself.
                if (value != visibility)
                {
                    visibility = value;
                    Visibility = GetViewState(visibility != TSGControlVisible.None);
                    lowFrequencySteps.Visibility = GetViewState(visibility.HasFlag(TSGControlVisible.LowFrequencySlider));
                    highFrequencySteps.Visibility = GetViewState(visibility.HasFlag(TSGControlVisible.HighFrequencySlider));
                    natucyveZos.Visibility = GetViewState(visibility.HasFlag(TSGControlVisible.NatucyveZosInfo));
                    amplitude.Visibility = GetViewState(visibility.HasFlag(TSGControlVisible.Amplitude));
                }
            }
        }
    }
}
