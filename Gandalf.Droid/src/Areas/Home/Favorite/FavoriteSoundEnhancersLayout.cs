/*
 * Stacks three sound-enhancer slider views vertically (noise, speech and wind) and gives each an
 * equal share of the layout's height. Once a data context is set, each slider is bound to its own
 * view model from a SoundEnhancerSliderViewModel. The whole layout's visibility follows
 * ContainsSoundEnhancerFeatures.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.ViewModels.Favorites;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Areas.Home.Favorite
{
    [Register("Gandalf.Droid.Areas.Home.Favorite.FavoriteSoundEnhancersLayout")]
    public class FavoriteSoundEnhancersLayout : GNLinearLayout
    {
        private FavoriteSoundEnhancerSliderView _noiseSlider;
        private FavoriteSoundEnhancerSliderView _speechSlider;
        private FavoriteSoundEnhancerSliderView _windSlider;

        public FavoriteSoundEnhancersLayout(Context context) : base(context) { Initialize(); }
        public FavoriteSoundEnhancersLayout(Context context, IAttributeSet attrs) : base(context, attrs) { Initialize(); }
        public FavoriteSoundEnhancersLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Initialize(); }

        private void Initialize()
        {
            Orientation = Orientation.Vertical;

            // The sliders are added in this order, so noise sits on top and wind at the bottom.
            _noiseSlider = this.InitAndAdd<FavoriteSoundEnhancerSliderView>();
            _speechSlider = this.InitAndAdd<FavoriteSoundEnhancerSliderView>();
            _windSlider = this.InitAndAdd<FavoriteSoundEnhancerSliderView>();

            SetupLayouts();
            SetupBindings();
        }

        private void SetupLayouts()
        {
            // Zero height with weight 1 in a vertical layout makes the three sliders split the
            // available height equally. The same parameters instance is shared by all three.
            var layoutParams = new LinearLayout.LayoutParams(LayoutParams.MatchParent, 0, 1f);

            _noiseSlider.LayoutParameters = _speechSlider.LayoutParameters = _windSlider.LayoutParameters = layoutParams;
        }

        private void SetupBindings()
        {
            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<FavoriteSoundEnhancersLayout, SoundEnhancerSliderViewModel>();
                set.Bind(_noiseSlider).To(vm => vm.NoiseSlider);
                set.Bind(_speechSlider).To(vm => vm.SpeechSlider);
                set.Bind(_windSlider).To(vm => vm.WindSlider);
                // Bind() with no target binds the layout itself, so all three sliders hide
                // together when the view model reports no sound-enhancer features.
                set.Bind().For("Visible").To(vm => vm.ContainsSoundEnhancerFeatures);
                set.Apply();
            });
        }
    }
}
