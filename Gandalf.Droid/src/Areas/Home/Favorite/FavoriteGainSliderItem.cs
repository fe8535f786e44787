/*
 * Stacks a dB value label, a FavoriteGainSlider and a title label vertically, and binds them to a
 * GainInfoViewModel once a data context is available. Initialize adds the children from top to
 * bottom, assigns their layout params and then registers the delayed bindings.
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

namespace Gandalf.Droid.Areas.Home.Favorite
{
    [Android.Runtime.Register("gandalf.droid.areas.home.favorite.FavoriteGainSliderItem")]
    public class FavoriteGainSliderItem : GNLinearLayout
    {
        private LabelControl _value;
        
        private FavoriteGainSlider _slider;
        
        private LabelControl _label;

        public FavoriteGainSliderItem(Context context) : base(context)
        {
            Initialize();
        }

        public FavoriteGainSliderItem(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        private void Initialize()
        {
            Orientation = Orientation.Vertical;

            _value = this.InitAndAdd<LabelControl>();
            _slider = this.InitAndAdd<FavoriteGainSlider>();
            _label = this.InitAndAdd<LabelControl>();

            LayoutViews();
            Bind();
        }

        private void LayoutViews()
        {
            // Both labels share this one params instance, so a change to it affects both.
            var llp = new LinearLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            llp.Gravity = GravityFlags.CenterHorizontal;
            _value.LayoutParameters = llp;
            _label.LayoutParameters = llp;

            // Uses 10 by 80, the same numbers that FavoriteGainSlider's OnMeasure converts from
            // dip.
            var slp = new LinearLayout.LayoutParams(Context.GetPxValue(10), Context.GetPxValue(80));
            slp.Gravity = GravityFlags.Center;
            _slider.LayoutParameters = slp;
        }

        private void Bind()
        {
            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<FavoriteGainSliderItem, GainInfoViewModel>();

                set.Bind(_value).To(vm => vm.DbLabel);
                // The slider receives the nested Slider view model, and the slider's own binding
                // set is typed to SliderViewModel.
                set.Bind(_slider).To(vm => vm.Slider);
                set.Bind(_label).To(vm => vm.TitleLabel);

                set.Apply();
            });
        }
    }
}
