/*
 * Hosts the help pages in a portrait-locked activity. A bindable view pager shows one page per
 * item of Group.HelpItems, and the header, footer and background are bound from
 * HelpViewPagerViewModel. Swiping fires EvaluateCurrentPageCommand, while the pager's
 * SelectedIndex is bound to Group.CurrentPage. After binding, every page is kept off screen and a
 * fade-scale transformer animates the swipes.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.Core.Text;
using AndroidX.Fragment.App;
using Google.Android.Material.Button;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Shared.GNBindableLayouts.ViewPager;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Shared.ViewPagerTransformers;
using Gandalf.ViewModels.Help;
using System.Linq;

namespace Gandalf.Droid.Areas.Personal.Learning
{
    /// <summary>
    /// Rotation and screen size changes are handled without recreating the activity. SingleTop
    /// reuses the instance when it is already at the top of the task.
    /// </summary>
    [Activity(MainLauncher = false, Theme = "@style/DarkTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class HelpViewPagerActivity : GNBaseActivity<HelpViewPagerViewModel>
    {
        #region Instance Variables

        private BindableViewPager mViewPager;
        private FadeScaleTransformer mCardShadowTransformer;
        private FooterControl footerControl;
        private HeaderControl headerControl;
        
        #endregion

        #region Protected Methods

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Reference the activity layout
            SetContentView(Resource.Layout.activity_learning_viewpager);

            mViewPager = FindViewById<BindableViewPager>(Resource.Id.viewPager);
            headerControl = FindViewById<HeaderControl>(Resource.Id.header_layout);
            GNBackground backgroundControl = FindViewById<GNBackground>(Resource.Id.background);
            footerControl = FindViewById<FooterControl>(Resource.Id.footer_layout);

            mCardShadowTransformer = new FadeScaleTransformer(this);
           
            var set = this.CreateBindingSet<HelpViewPagerActivity, HelpViewPagerViewModel>();
            set.Bind(mViewPager).For(t => t.ItemsSource).To(vm => vm.Group.HelpItems);
            set.Bind(headerControl).To(vm => vm.HeaderVM);
            set.Bind(footerControl).To(vm => vm.Group.FooterViewModel);
            set.Bind(backgroundControl).To(vm => vm.Background);
            set.Bind(mViewPager).For(t => t.ItemPageSelected).To(vm => vm.Group.EvaluateCurrentPageCommand);
            // ItemPageSelected reports page changes to the command, while SelectedIndex follows
            // Group.CurrentPage.
            set.Bind(mViewPager).For(t => t.SelectedIndex).To(vm => vm.Group.CurrentPage);
            set.Apply();

            // Must run after binding the ItemsSource above
            mViewPager.OffscreenPageLimit = mViewPager.ItemsSource.Count();
            // Passing false keeps the normal page drawing order while the transformer runs.
            mViewPager.SetPageTransformer(false, mCardShadowTransformer);
        }

        protected override ColorStyles ColorStyle => ColorStyles.Dark;

        protected override void OnPause()
        {
            // Set before base.OnPause so the fade animations apply to the transition taking this
            // activity off screen.
            this.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
            base.OnPause();
        }

        #endregion
    }
}
