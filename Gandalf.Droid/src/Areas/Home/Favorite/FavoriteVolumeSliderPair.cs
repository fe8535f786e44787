/*
 * Vertical stack of a section title and two FavoriteVolumeSliderDetails rows, right first then
 * left, each bound to its own per-side slider view model. The whole block is hidden when the view
 * model's Hidden is true.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels.Favorites;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Plugin.Visibility;

namespace Gandalf.Droid.Areas.Home.Favorite
{
    [Register("gandalf.droid.areas.home.favorite.FavoriteVolumeSliderPair")]
    public class FavoriteVolumeSliderPair: GNLinearLayout<AdvancedFeatureSliderViewModel>
    {
        public FavoriteVolumeSliderPair(Context context) : base(context)
        {
            Initialize();
        }

        public FavoriteVolumeSliderPair(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        LabelControl _title;
        FavoriteVolumeSliderDetails _rightSlider;
        FavoriteVolumeSliderDetails _leftSlider;
     
        private void Initialize()
        {
            Orientation = Orientation.Vertical;

            _title = this.InitAndAdd<LabelControl>();
            // Add order sets the stacking, so the right-side row appears above the left-side row.
            _rightSlider = this.InitAndAdd<FavoriteVolumeSliderDetails>();
            _leftSlider = this.InitAndAdd<FavoriteVolumeSliderDetails>();

            LayoutViews();

            Bind();
        }

        private void LayoutViews()
        {
            var paramsV1 = new LinearLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            _title.LayoutParameters = paramsV1;

            // One params instance is given to both rows, each filling the width and wrapping its
            // content height.
            var paramsV2 = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            _rightSlider.LayoutParameters = paramsV2;
            _leftSlider.LayoutParameters = paramsV2;
        }

        private void Bind()
        {
            this.DelayBind(() =>
            {
                // The set is typed to VolumeSliderViewModel, which supplies the header text and
                // one slider view model per side.
                var set = this.CreateBindingSet<FavoriteVolumeSliderPair, VolumeSliderViewModel>();
                set.Bind(_title).To(vm => vm.VolumeSectionHeaderText);

                set.Bind(_rightSlider).To(vm => vm.RightVolumeSlider);
                set.Bind(_leftSlider).To(vm => vm.LeftVolumeSlider);

                set.Bind().For("Visibility").To(vm => vm.Hidden)
                    .WithConversion(new MvxInvertedVisibilityValueConverter());
                set.Apply();
            });
        }
    }
}
