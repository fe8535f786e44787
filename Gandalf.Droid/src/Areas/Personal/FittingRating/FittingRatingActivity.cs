/*
 * Hosts the fitting-rating flow in one portrait activity. Its content is a PageControl whose
 * header and footer are bound to the parent view model, and page fragments are presented into it.
 * On resume it asks the view model to show the current page again if no attached fragment carries
 * that page's tag. On destroy it disposes the view model.
 */
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Gandalf.Core;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels.FittingRating;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;

namespace Gandalf.Droid.Areas.Personal.FittingRating
{
    [Activity(
        Theme = "@style/LightTheme",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        ScreenOrientation = ScreenOrientation.Portrait,
        LaunchMode = LaunchMode.SingleTop)]
    public class FittingRatingActivity : GNBaseActivity<FittingRatingParentViewModel>
    {
        public PageControl PageControl { get; private set; }

        protected override void OnCreate(Bundle bundle)
        {
            // The saved bundle is discarded before the base call, so the activity never restores
            // fragments from saved state and always starts fresh.
            bundle = null;
            base.OnCreate(bundle);

            PageControl = new PageControl(this);
            SetContentView(PageControl);

            MvxFluentBindingDescriptionSet<FittingRatingActivity, FittingRatingParentViewModel> set = this.CreateBindingSet<FittingRatingActivity, FittingRatingParentViewModel>();
            set.Bind(PageControl.Header).To(vm => vm.HeaderViewModel);
            set.Bind(PageControl.Footer).To(vm => vm.FooterViewModel);
            set.Apply();
        }

        /// <summary>
        /// Back presses are swallowed, so the back button cannot take the user out of the flow.
        /// </summary>
        public override void OnBackPressed()
        {
            // Do nothing
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (SupportFragmentManager.Fragments == null) { return; }

            if (ViewModel == null) {  return; }
            // Each non-null fragment is cast to MvxFragment and its cache tag is compared with the
            // full name of the current page type; if no fragment matches, UpdateCurrentPage
            // presents the page again.
            if (SupportFragmentManager.Fragments.FirstOrDefault(x => x != null && ((MvxFragment)x).UniqueImmutableCacheTag == ViewModel.CurrentPage.FullName) == null)
            {
                ViewModel.UpdateCurrentPage();
            }
        }

        protected override void OnPause()
        {
            // The slow fade pair is set for the transition that goes with pausing.
            this.OverridePendingTransition(Resource.Animation.fade_in_slow, Resource.Animation.fade_out_slow);
            base.OnPause();
        }

        protected override void OnDestroy()
        {
            if (ViewModel != null) { ViewModel.DisposeIfDisposable(); }
            base.OnDestroy();
        }
    }
}
