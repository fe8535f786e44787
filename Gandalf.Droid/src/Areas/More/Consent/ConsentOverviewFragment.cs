/*
 * Shows the consent overview as a header and a menu list bound to the view model, with a spinner
 * on one header button while the view model is busy. ShowSpinnerOnLastButton is bound before
 * ShowSpinner, so the ShowSpinner setter already knows which button to use. That setter reads the
 * _header field kept from OnCreateView. Init then loads the menu each time the view is created.
 */
using System;
using System.Linq;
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
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.content_fragment, true)]
    [Register("gandalf.droid.areas.more.consent.ConsentOverviewFragment")]
    public class ConsentOverviewFragment : BaseSlideInOutFragment<ConsentOverviewViewModel>
    {
        /// <summary>
        /// Kept from OnCreateView because the ShowSpinner setter needs the header's button views
        /// later.
        /// </summary>
        private HeaderControl _header;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Activity.SetTheme(Resource.Style.AppTheme);
            base.OnCreateView(inflater, container, savedInstanceState);
            var layoutView = this.BindingInflate(Resource.Layout.consent_menu_list, null);
            var menuListLayout = layoutView.FindViewById<MenuListLayout>(Resource.Id.menu_list_layout);
            _header = layoutView.FindViewById<HeaderControl>(Resource.Id.header_layout);

            var set = this.CreateBindingSet<ConsentOverviewFragment, ConsentOverviewViewModel>();
            set.Bind(_header).To(ViewModel => ViewModel.Header);
            set.Bind(menuListLayout).To(vm => vm.Menu);

            
            // Bound ahead of IsBusy so the button choice is in place when the spinner state first
            // arrives.
            set.Bind(this).For(ctrl => ctrl.ShowSpinnerOnLastButton).To(vm => vm.ShowSpinnerOnLastButton).Apply();
            set.Bind(this).For(ctrl => ctrl.ShowSpinner).To(vm => vm.IsBusy).Apply();
            
            set.Apply();

            Init();

            return layoutView;

        }

        private async void Init()
        {
            // Skips loading when no view model is attached yet.
            if (ViewModel != null)
            {
                await ViewModel.InitMenu();
            }
        }

        /// <summary>
        /// When true, the setter below shows the spinner on the last header button.
        /// </summary>
        public bool ShowSpinnerOnLastButton { get; set; }

        public bool ShowSpinner
        {
            // Always reads false; only the setter has an effect.
            get => default;
            set
            {
                if (ViewModel != null)
                {
                    // True picks the last header button. False picks the first left-aligned one,
                    // so with no left-aligned button nothing changes.
                    var button = ShowSpinnerOnLastButton ?
                        _header.ButtonViews.LastOrDefault() :
                        _header.ButtonViews.FirstOrDefault(x => x.HorizontalAlignment == Alignment.Left);

                    if (button == null) return;

                    if (value)
                    {
                        button.ShowSpinner();
                    }
                    else
                    {
                        button.HideSpinner();
                    }
                }
            }
        }
    }
}
