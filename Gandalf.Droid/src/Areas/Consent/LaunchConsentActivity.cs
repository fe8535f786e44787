/*
 * Shows a consent flow screen whose body is a list of page elements bound to the view model, with
 * a header and footer above and below it. The base activity asks for the first content view, and
 * that call builds the list and points the header and footer at the current page view model. Later
 * page changes come in through UpdateFooterButtonsWithViewModel, which points them at the new
 * page. Data loading starts once the view model is set, and the back key is swallowed.
 */
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.Fragment.App;
using Gandalf.Consent.ViewModels;
using Gandalf.Consent.ViewModels.Collection;
using Gandalf.Core;
using Gandalf.Droid.Compatibility;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Activities;
using Gandalf.Droid.Shared.Adapters;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.ViewModels;
using CyveZo.App.Common.Extensions;
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Android.Widget;
using Gandalf.Core.Tasks;
using Gandalf.Droid.Areas.Personal.ROS;
using Gandalf.Droid.Areas.Personal.ROS.CellViews;
using Gandalf.Droid.Areas.Personal.ROS.Listeners;
using Gandalf.Droid.Shared;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Collection;

namespace Gandalf.Droid.Areas.Consent
{
    public class LaunchConsentActivity : NavigationActivity<ConsentLaunchViewModel>
    {
        MvxListView content;

        protected override void OnCreate(Bundle bundle)
        {
            // Android requires window features to be requested before any content is added, so
            // this call must stay ahead of base.OnCreate.
            Window.RequestFeature(WindowFeatures.NoTitle);
            base.OnCreate(bundle);
            Window.DecorView.SetBackgroundColor(SharedThemeManager.LightTheme.Background.ToDroidColor());
        }

        protected override void OnPause()
        {
            // Applies the consent flow slide-in and fade-out animations to the transition that is
            // under way when this screen pauses.
            OverridePendingTransition(Resource.Animation.consent_flow_slide_in, Resource.Animation.consent_flow_fade_out);
            base.OnPause();
        }

        protected override View GetFirstContentViewToInject()
        {
            SetupHeaderAndFooter(ViewModel);

            // The list is first built with a plain MvxAdapter and is then given the ROS adapter.
            // That adapter maps each page element view model type to the view that renders it.
            content = new MvxListView(this, null,
                new MvxAdapter(this, BindingContext as IMvxAndroidBindingContext));
            content.Adapter = ROSListAdapter.Create(this, BindingContext as IMvxAndroidBindingContext, new Dictionary<Type, Type>
            {
                {typeof(DividerPageElementViewModel), typeof(DividerView) },
                {typeof(MessagePageElementViewModel), typeof(MessageControl) },
                {typeof(ImagePageElementViewModel), typeof(RosImageView) },
            });
            // ItemsSource is assigned after the adapter swap, so the elements go to the ROS
            // adapter and not to the one it replaced.
            content.ItemsSource = ViewModel.PageElements;

            content.SetBackgroundColor(SharedThemeManager.LightTheme.Background.ToDroidColor());
            // The matching cache colour hint, together with a zero-height, null divider, keeps the
            // list one plain background with no separators between elements.
            content.CacheColorHint = SharedThemeManager.LightTheme.Background.ToDroidColor();
            content.DividerHeight = 0;
            content.Divider = null;

            return content;
        }

        protected override void UpdateFooterButtonsWithViewModel(IMvxViewModel viewModel)
        {
            // A view model that is not a PageViewModelBase gives null here, and
            // SetupHeaderAndFooter then leaves the header and footer as they are.
            var pageViewModelBase = viewModel as PageViewModelBase;
            SetupHeaderAndFooter(pageViewModelBase);
        }

        protected override async void OnViewModelSet()
        {
            base.OnViewModelSet();
            // The base setup runs first, so the view model is attached before its data starts
            // loading. The caller does not wait for the load to finish.
            await ViewModel.LoadDataAsync();
        }

        /// <summary>
        /// The base handler is never called, so the default back behaviour never runs.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        void SetupHeaderAndFooter(PageViewModelBase pageViewModelBase)
        {
            // The header and the footer are each updated only if they exist. The header status
            // view gets the same header data context. Its visibility is changed only for consent
            // view models, where Header.ShowView picks Visible or Gone; for other view models it
            // keeps its current state.
            if (pageViewModelBase != null)
            {
                if (_footer != null)
                {
                    _footer.DataContext = pageViewModelBase.Footer;
                }

                if (_header != null)
                {
                    _header.DataContext = pageViewModelBase.Header;
                    _header.Status.DataContext = pageViewModelBase.Header;
                    if (pageViewModelBase is BaseConsentViewModel baseConsentViewModel)
                    {
                        _header.Status.Visibility = baseConsentViewModel.Header.ShowView ? ViewStates.Visible : ViewStates.Gone;
                    }
                }
            }
        }
    }
}
