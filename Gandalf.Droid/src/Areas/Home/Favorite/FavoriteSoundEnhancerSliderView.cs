/*
 * Displays one sound-enhancer setting of a favorite as a title, a value label and a
 * FavoriteSoundEnhancerSlider, all fed from a StepIndicator view model through MvvmCross fluent
 * bindings on the _title, _value and _slider controls inherited from FavoriteLabelValueControl.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Favorites;
using MvvmCross.Binding.BindingContext;



namespace Gandalf.Droid.Areas.Home.Favorite
{
public class FavoriteSoundEnhancerSliderView : FavoriteLabelValueControl<FavoriteSoundEnhancerSlider,  StepIndicator>
{
    public FavoriteSoundEnhancerSliderView(Context context) : base(context) { }
    public FavoriteSoundEnhancerSliderView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    public FavoriteSoundEnhancerSliderView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

	override protected void OnSetupBindings(MvxFluentBindingDescriptionSet< FavoriteLabelValueControl<FavoriteSoundEnhancerSlider, StepIndicator>, StepIndicator> set)
	{
        set.Bind(_title).To(vm => vm.Title);
        set.Bind(_value).To(vm => vm.ValueTitle);
        // The slider's default binding target receives the whole StepIndicator, not one of its
        // properties.
        set.Bind(_slider).To(vm => vm);

        // A Bind with no target addresses this view itself, so its Visible property follows the
        // model's Visible value.
        set.Bind().For("Visible").To(vm => vm.Visible);
    
        }
    
    internal override int HeightParam => Context.GetPxValue(10);
}

}
