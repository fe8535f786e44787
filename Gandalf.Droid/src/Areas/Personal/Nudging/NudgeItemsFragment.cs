/*
 * Shows the nudging archive as a sliding fragment inside the main view model's navigation host. It
 * inflates a layout with a header and a sectioned menu list, then binds them to the view model's
 * header, menu groups and item-click command. The menu itself is built by InitMenu once the view
 * model is attached.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Gandalf.Common.Localization;
using Gandalf.Droid.Analytics;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Shared.ViewControls.MenuList;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Nudging;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.Personal.Nudging
{
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.nav_host_fragment, true)]
    [Register("gandalf.droid.areas.personal.nudging.NudgeItemsFragment")]
    public class NudgeItemsFragment : BaseSlideInOutFragment<NudgingArchiveViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The theme is set before the base call and the inflation below, so the views inflated
            // here pick up SettingsTheme.
            Activity.SetTheme(Resource.Style.SettingsTheme);

            base.OnCreateView(inflater, container, savedInstanceState);

            // Inflated without a parent; the returned view group is attached by the fragment
            // machinery.
            var view = this.BindingInflate(Resource.Layout.layout_nudgeitems, null) as ViewGroup;
            var sections = view.FindViewById<MenuListLayout>(Resource.Id.nudge_menu_sections);
            var appBarToolbar = view.FindViewById<HeaderControl>(Resource.Id.app_toolbar);

            var set = this.CreateBindingSet<NudgeItemsFragment, NudgingArchiveViewModel>();

            set.Bind(appBarToolbar).To(ViewModel => ViewModel.HeaderControl);

            set.Bind(sections).For(v => v.ItemsSource).To(vm => vm.Menu.Groups);
            set.Bind(sections).For(v => v.ItemClick).To(vm => vm.OnItemClickedCommand);

            set.Apply();

            return view;
        }

        public override void OnViewModelSet()
        {
            base.OnViewModelSet();

            ViewModel.InitMenu();
        }
    }
}
