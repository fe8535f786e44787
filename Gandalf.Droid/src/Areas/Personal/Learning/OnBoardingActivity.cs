/*
 * Runs the onboarding screens as a swipeable pager. The pager's pages, selected index and
 * page-selected command are bound to the onboarding items view model, and the header, footer and
 * background are bound alongside them. After binding, every page is kept loaded and a fade-scale
 * transformer animates swipes. Pausing uses a slow fade transition, and the activity reports a
 * light color style.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Core;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.GNBindableLayouts.ViewPager;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Shared.ViewPagerTransformers;
using Gandalf.ViewModels;
using Gandalf.ViewModels.OnBoarding;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Views;

namespace Gandalf.Droid.Areas.Personal.Learning
{
    [Activity(
        Label = "",
        Theme = "@style/DarkTheme",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        ScreenOrientation = ScreenOrientation.Portrait,
        LaunchMode = LaunchMode.SingleTop,
        MainLauncher = false)]
    public class OnBoardingActivity : GNBaseActivity<OnBoardingViewPagerViewModel>
    {
        /// <summary>
        /// These fields hold the views found in OnCreate and the transformer created there.
        /// </summary>
        BindableViewPager mViewPager;
        FadeScaleTransformer mCardShadowTransformer;
        FooterControl footerControl;
        HeaderControl headerControl;
        
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.IntroductionScreenView);


            // These are direct casts, so they throw if an id refers to a view of another type.
            mViewPager = (BindableViewPager)FindViewById(Resource.Id.view_pager);
            headerControl = (HeaderControl)FindViewById(Resource.Id.header);
            footerControl = (FooterControl)FindViewById(Resource.Id.footer);
            var background = this.FindViewById<GNBackground>(Resource.Id.pupilGameBackground);

            mCardShadowTransformer = new FadeScaleTransformer(this);

            MvxFluentBindingDescriptionSet<OnBoardingActivity, OnBoardingViewPagerViewModel> set = this.CreateBindingSet<OnBoardingActivity, OnBoardingViewPagerViewModel>();

            set.Bind(mViewPager)
                .For(t => t.ItemsSource)
                .To(vm => vm.OnBoardingItems.OnBoardingItems);
            set.Bind(headerControl)
                .To(vm => vm.HeaderVM);
            set.Bind(footerControl)
                .To(vm => vm.OnBoardingItems.FooterViewModel);
            set.Bind(background)
                .To(vm => vm.Background);

            // Selecting a page runs EvaluateCurrentPageCommand, and the pager's SelectedIndex is
            // tied to the view model's CurrentPage.
            set.Bind(mViewPager)
                .For(t => t.ItemPageSelected)
                .To(vm => vm.OnBoardingItems.EvaluateCurrentPageCommand);
            set.Bind(mViewPager)
                .For(t => t.SelectedIndex)
                .To(vm => vm.OnBoardingItems.CurrentPage);

            set.Apply();

            // This must follow Apply because ItemsSource is filled only by the binding. Setting
            // the offscreen limit to the item count keeps every page loaded; with 4 pages, for
            // example, up to 4 pages are kept on each side of the current one.
            mViewPager.OffscreenPageLimit = MvxEnumerableExtensions.Count(mViewPager.ItemsSource);
            // Passing false keeps the normal drawing order of the pages while the transformer
            // fades and scales them.
            mViewPager.SetPageTransformer(false, mCardShadowTransformer);
        }

        protected override void OnPause()
        {
            this.OverridePendingTransition(Resource.Animation.fade_in_slow, Resource.Animation.fade_out_slow);
            base.OnPause();
        }

        protected override ColorStyles ColorStyle => ColorStyles.Light;
    }
}
