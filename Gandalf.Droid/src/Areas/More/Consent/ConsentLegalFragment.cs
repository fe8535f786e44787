/*
 * Shows the consent legal menu as a header and a menu list whose item clicks go to the view
 * model's MenuItemClick command. The view is inflated and bound in OnCreateView, and InitMenu
 * fills the menu once the view model is attached.
 */
using System;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.ViewPager.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Consent.ViewModels;
using Gandalf.Droid.Shared.ViewControls.MenuList;
using Gandalf.Droid.Shared.ViewHelpers;
using Gandalf.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.More.Consent
{
    /// <summary>
    /// Placed in the main activity's content_fragment container and added to the back stack, so
    /// Back returns to the previous screen.
    /// </summary>
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.content_fragment, true)]
    [Register("gandalf.droid.areas.more.consent.ConsentLegalFragment")]
    public class ConsentLegalFragment : BaseSlideInOutFragment<ConsentLegalViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Set before inflating so the inflated views take their attributes from AppTheme.
            Activity.SetTheme(Resource.Style.AppTheme);
            base.OnCreateView(inflater, container, savedInstanceState);
            var layoutView = this.BindingInflate(Resource.Layout.consent_menu_list, null);
            var menuListLayout = layoutView.FindViewById<MenuListLayout>(Resource.Id.menu_list_layout);
            var headerControl = layoutView.FindViewById<HeaderControl>(Resource.Id.header_layout);
            
            var set = this.CreateBindingSet<ConsentLegalFragment, ConsentLegalViewModel>();
            set.Bind(headerControl).To(ViewModel => ViewModel.Header);
            set.Bind(menuListLayout).To(vm => vm.Menu);
            set.Bind(menuListLayout)
                .For(t => t.ItemClick)
                .To(vm => vm.Menu.MenuItemClick);
            // Nothing bound above takes effect until Apply runs.
            set.Apply();
            return layoutView;
        }

        /// <summary>
        /// Because this is async void, the override returns to its caller before InitMenu
        /// completes.
        /// </summary>
        public override async void OnViewModelSet()
        {
            base.OnViewModelSet();
            await ViewModel.InitMenu();
        }
    }
}
