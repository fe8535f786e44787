/*
 * Shows the amplitude modulation part of a TSG favorite: label and value text bound to properties
 * of TSGFavoriteDetailsViewModel, plus a TSGAmplitudeModulation slider in the shared
 * FavoriteLabelValueControl layout.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Shared.ViewControls.TSG;
using Gandalf.ViewModels.Favorites;
using MvvmCross.Binding.BindingContext;




namespace Gandalf.Droid.Areas.Home.Favorite
{
public class FavoriteTSGAmplitude : FavoriteLabelValueControl<TSGAmplitudeModulation,  TSGFavoriteDetailsViewModel>
{
	
    public FavoriteTSGAmplitude(Context context) : base(context) { }
    public FavoriteTSGAmplitude(Context context, IAttributeSet attrs) : base(context, attrs) { }
	public FavoriteTSGAmplitude(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

    override protected void OnSetupBindings(MvxFluentBindingDescriptionSet< FavoriteLabelValueControl<TSGAmplitudeModulation, TSGFavoriteDetailsViewModel>, TSGFavoriteDetailsViewModel> set)
    {
        set.Bind(_title).To(m => m.AmplitudeLabel);
        set.Bind(_value).To(m => m.AmplitudeValueLabel);
        // Unlike the labels, the slider gets the Amplitude sub-model as its DataContext, so its
        // own bindings resolve against that object.
        set.Bind(_slider).For(m => m.DataContext).To(m => m.Amplitude);
    }
}

}
