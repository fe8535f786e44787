/*
 * Shows the NatucyveZo part of a TSG favorite with the same label, value and slider arrangement as
 * the amplitude control, binding the labels to NatucyveZoLabel and NatucyveZoValueLabel on
 * TSGFavoriteDetailsViewModel and using a TSGNaturalSounds slider.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls.TSG;
using Gandalf.ViewModels.Favorites;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Areas.Home.Favorite
{
    public class FavoriteTSGNatucyveZos : FavoriteLabelValueControl<TSGNaturalSounds, TSGFavoriteDetailsViewModel>
    {
        public FavoriteTSGNatucyveZos(Context context) : base(context) { }
        public FavoriteTSGNatucyveZos(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FavoriteTSGNatucyveZos(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        protected override void OnSetupBindings(MvxFluentBindingDescriptionSet<FavoriteLabelValueControl<TSGNaturalSounds, TSGFavoriteDetailsViewModel>, TSGFavoriteDetailsViewModel> set)
        {
            set.Bind(_title).To(m => m.NatucyveZoLabel);
            set.Bind(_value).To(m => m.NatucyveZoValueLabel);

            // The slider's DataContext is the NatucyveZo sub-model, so the slider binds its own
            // fields from there.
            set.Bind(_slider).For(m => m.DataContext).To(m => m.NatucyveZo);
        }

        /// <summary>
        /// Replaces the inherited start margin with 10 passed through the GetPxValue extension; the
        /// amplitude control keeps the inherited value.
        /// </summary>
        internal override int MarginStart => Context.GetPxValue(10);
    }
}
