/*
 * Hosts the "what's new" pager screen and binds its pager, header, footer and background controls
 * to WhatsNewViewPagerViewModel. OnCreate inflates the layout, finds the controls, sets up paging,
 * then builds one binding set and applies it. The pager's items, page-selected command and
 * selected index all come from the WhatsNewItems child view model. OnPause sets the exit slide
 * animation, and OnBackPressed runs the view model's close command after the default back
 * handling.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Gandalf.Droid.Shared.GNBindableLayouts.ViewPager;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Shared.ViewPagerTransformers;
using Gandalf.ViewModels.WhatsNew;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Extensions;

namespace Gandalf.Droid.Areas.WhatsNew
{
    /// <summary>
    /// Locked to portrait. SingleTop reuses an instance already at the top of the task instead of
    /// stacking a second one.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class WhatsNewActivity : GNBaseActivity<WhatsNewViewPagerViewModel>
    {
        protected override ColorStyles ColorStyle => ColorStyles.Dark;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.WhatsNew_Screen);

            var viewPagerWhatsNew = FindViewById<BindableViewPager>(Resource.Id.ViewPagerWhatsNew);
            var headerControl = FindViewById<HeaderControl>(Resource.Id.WhatsNewHeaderControl);
            var footerControl = FindViewById<FooterControl>(Resource.Id.WhatsNewFooterControl);
            var backgroundControl = FindViewById<GNBackground>(Resource.Id.WhatsNewViewBackgroundControl);

            // The pager's ItemsSource is only set when the binding set is applied, so the limit is
            // taken from the view model's items that it will be bound to.
            viewPagerWhatsNew.OffscreenPageLimit = ViewModel.WhatsNewItems.WhatsNewItems.Count;
            // FadeScaleTransformer animates pages while swiping; false keeps the default drawing
            // order of the pages.
            viewPagerWhatsNew.SetPageTransformer(false, new FadeScaleTransformer(this));

            //Bind pager
            var pageSet = this.CreateBindingSet<WhatsNewActivity, WhatsNewViewPagerViewModel>();
            // Each Bind call below only registers a binding. None is active until Apply runs at
            // the end of OnCreate.
            pageSet.Bind(viewPagerWhatsNew).For(t => t.ItemsSource).To(vm => vm.WhatsNewItems.WhatsNewItems);

            //Page selection
            pageSet.Bind(viewPagerWhatsNew).For(t => t.ItemPageSelected).To(vm => vm.WhatsNewItems.EvaluateCurrentPageCommand);

            //Page changed
            pageSet.Bind(viewPagerWhatsNew).For(t => t.SelectedIndex).To(vm => vm.WhatsNewItems.CurrentPage);

            //Header
            pageSet.Bind(headerControl).To(vm => vm.HeaderVM);

            //Footer
            pageSet.Bind(footerControl).To(vm => vm.WhatsNewItems.FooterViewModel);

            //Background
            pageSet.Bind(backgroundControl).To(vm => vm.Background);

            // Apply must come after every Bind call above; bindings added after it would not be
            // applied by this set.
            pageSet.Apply();
        }

        protected override void OnPause()
        {
            // OverridePendingTransition is called before base.OnPause so the slide animation
            // applies to the transition away from this screen.
            OverridePendingTransition(Resource.Animation.slide_in_right_custom, Resource.Animation.slide_out_right_custom);
            base.OnPause();
        }

        public override void OnBackPressed()
        {
            // The default handling finishes the activity first, and then the view model's close
            // command runs.
            base.OnBackPressed();
            ViewModel.CloseViewCommand.Execute();
        }
    }
}
