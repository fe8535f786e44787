/*
 * Row for one slider setting: a title label, a value label on the right edge, and a slider of
 * height GetPxValue(10) beneath the title, arranged with RelativeLayout rules. The value label and
 * slider are positioned relative to the title. Bindings feed the labels and slider from an
 * AdvancedFeatureSliderViewModel, and the whole row hides when that view model reports Hidden.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels.Favorites;
using Java.Lang;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Plugin.Visibility;

namespace Gandalf.Droid.Areas.Home.Favorite
{
    [Register("gandalf.droid.areas.home.favorite.FavoriteVolumeSliderDetails")]
    public class FavoriteVolumeSliderDetails: GNRelativeLayout<AdvancedFeatureSliderViewModel>
    {
        public FavoriteVolumeSliderDetails(Context context) : base(context)
        {
            Initialize();
        }

        public FavoriteVolumeSliderDetails(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        LabelControl _sideLabel;
        LabelControl _valueLabel;
        FavoriteHorizontalSlider _slider;

        private void Initialize()
        {
            // The rules in LayoutViews anchor the other two children to _sideLabel.Id, so this
            // child is created with the sideLabel resource id.
            _sideLabel = this.InitAndAdd<LabelControl>(Resource.Id.sideLabel);
            _valueLabel = this.InitAndAdd<LabelControl>();
            _slider = this.InitAndAdd<FavoriteHorizontalSlider>();

            LayoutViews();
            Bind();
        }

        private void LayoutViews()
        {
            var paramsV1 = new RelativeLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent)
            {
                LeftMargin = Context.GetPxValue(74),
                TopMargin = Context.GetPxValue(4)
            };
            _sideLabel.LayoutParameters = paramsV1;

            var paramsV2 = new RelativeLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            paramsV2.AddRule(LayoutRules.AlignParentEnd);
            // Shares the title's top edge so both labels sit on the same line.
            paramsV2.AddRule(LayoutRules.AlignTop, _sideLabel.Id);
            _valueLabel.LayoutParameters = paramsV2;

            var paramsV = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, Context.GetPxValue(10));
            paramsV.AddRule(LayoutRules.Below, _sideLabel.Id);
            // AlignLeft makes the full-width slider start at the title's 74 margin rather than at
            // the parent edge.
            paramsV.AddRule(LayoutRules.AlignLeft, _sideLabel.Id);
            _slider.LayoutParameters = paramsV;
        }

        private void Bind()
        {
            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<FavoriteVolumeSliderDetails, AdvancedFeatureSliderViewModel>();
                set.Bind(_slider).To(vm => vm.AdvFeatureSlider);

                set.Bind(_valueLabel).To(vm => vm.FeatureValue);
                set.Bind(_sideLabel).To(vm => vm.TitleLabel);

                // With no target view this binds the row itself. The inverted converter turns
                // Hidden true into a hidden row and false into a visible one.
                set.Bind().For("Visibility").To(vm => vm.Hidden)
                    .WithConversion(new MvxInvertedVisibilityValueConverter());
                set.Apply();
            });
        }
    }
}
