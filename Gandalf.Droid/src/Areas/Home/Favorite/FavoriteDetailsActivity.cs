/*
 * Shows a favorite's details screen: it inflates a layout and binds the background colour, header,
 * expandable sections and optional footer to a FavoritesDetailsViewModel. It also ties the second
 * section to location permission. Tapping that section's header while it is disabled asks for fine
 * location with request code 1, and OnRequestPermissionsResult matches that code. Once every
 * permission is granted, it enables the section and expands it through its header view model. The
 * child view at index 1 and the view-model entry at index 1 must describe the same section for
 * this to work.
 */
using Android.Views;
using Android.OS;
using Android.Widget;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Runtime;

using MvvmCross.Binding.BindingContext;

using Gandalf.Droid.Cross.Converters;
using Gandalf.ViewModels;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.Droid.Shared.GNBindableLayouts.ExpandCollapse;
using System.Linq;
using Gandalf.Droid.Controls;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Platform.PlayService;
using Gandalf.Droid.Shared.ViewControls;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Gandalf.Droid.Areas.Home.Favorite
{
    public class FavoriteDetailsActivity : GNBaseActivity<FavoritesDetailsViewModel>
    {

        RelativeLayout layout;
        HeaderControl header;
        FooterControl footer;

        /// <summary>
        /// Second child of the expandable container; set in OnCreate and read again when the
        /// permission result arrives.
        /// </summary>
        SectionView _locationSection;
        
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_homeFavoriteDetails);

            layout = FindViewById<RelativeLayout>(Resource.Id.layout);
            header = FindViewById<HeaderControl>(Resource.Id.header);
            footer = FindViewById<FooterControl>(Resource.Id.footer);
            var expandableSectionContainer = FindViewById<ExpandCollapseContainer>(Resource.Id.expandable);

            // Set before Apply so items created from the bound Sections use this template.
            expandableSectionContainer.ItemTemplateId = Resource.Layout.home_programFavorite_detailsSection;
            
            var bindingSet = this.CreateBindingSet<FavoriteDetailsActivity, FavoritesDetailsViewModel>();
            bindingSet.Bind(layout).For("BackgroundColor").To(vm => vm.PageBackgroundColor).WithConversion<DroidColorFromColorValueConverter>();
            bindingSet.Bind(header).To(vm => vm.Header);
            bindingSet.Bind(expandableSectionContainer).For(v => v.ItemsSource).To(vm => vm.Sections);

            // Checked only once, at creation: a footer that appears on the view model later stays
            // hidden, because no binding exists for it.
            if (ViewModel.Footer != null)
            {
                bindingSet.Bind(footer).To(vm => vm.Footer);
            }
            else
            {
                footer.Visibility = ViewStates.Gone;
            }

            bindingSet.Apply();
            
            // Read after Apply, once the ItemsSource binding has filled the container; the cast
            // assumes the child at index 1 is a SectionView.
            _locationSection = (SectionView)expandableSectionContainer.GetChildAt(1);
            _locationSection.SetHeaderClickEventHandler((sender, args) =>
            {
                if (_locationSection?.Enabled == false)
                    AndroidX.Core.App.ActivityCompat.RequestPermissions(this,
                        new[] { Android.Manifest.Permission.AccessFineLocation }, 1);
            });
            
            PlayServiceHelper.IsPlayServicesAvailable(this, true);
        }


        protected override void OnPause()
        {

            // Applies the close enter and exit animations to the transition that accompanies the
            // pause.
            OverridePendingTransition(Resource.Animation.activity_anim_close_enter, Resource.Animation.activity_anim_close_exit);
            base.OnPause();
        }
        
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) {
            // Hands the result to MAUI's permission handling first, so any request made through it
            // still completes even when this method returns early below.
            Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // Returns unless every requested permission was granted. An empty result array, as when
            // the request is cancelled, counts as not granted.
            if (requestCode != 1 || grantResults.Length == 0 || grantResults.Any(a => a != Permission.Granted))
                return;
            
            if (_locationSection != null) {
                _locationSection.Enabled = true;
                // Passes the section's own header view model as the command parameter, which opens
                // the section the user just tapped.
                ViewModel.Sections[1].SectionHeaderViewModel.ToggleExpandCommand.Execute(ViewModel.Sections[1]
                    .SectionHeaderViewModel);
            }
        }
        
    }
}
