/*
 * Shows the More screen, with a header and a menu list bound to properties of the view model; the
 * menu is built once the view model is set.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Gandalf.Droid.Areas.More;
using Gandalf.Droid.Shared.Base;
using Gandalf.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Attributes;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.More
{
    /// <summary>
    /// Presented in MainViewModel's main content container and added to the back stack.
    /// </summary>
    [Register("gandalf.droid.areas.more.MoreFragment")]
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.MainViewContentContainer, true)]
	public class MoreFragment : BaseSlideInOutFragment<MoreViewModel>
	{
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
			base.OnCreateView(inflater, container, savedInstanceState);
            // Inflated without a parent; the fragment host attaches the returned view.
            var view = this.BindingInflate(Resource.Layout.fragment_more, null);
            var menu = view.FindViewById<Gandalf.Droid.Shared.ViewControls.MenuList.MenuListLayout>(Resource.Id.menuList);
            var header = view.FindViewById<Gandalf.Droid.Shared.ViewControls.HeaderControl>(Resource.Id.headerTitleBar);

            var set = this.CreateBindingSet<MoreFragment, MoreViewModel>();
            set.Bind(header).To(vm => vm.Header);
            set.Bind(menu).To(vm => vm.Menu);

            set.Apply();

            return view;
        }

        /// <summary>
        /// Builds the menu after the base setup; if no view model is attached, InitMenu is skipped.
        /// </summary>
        public override void OnViewModelSet()
        {
            base.OnViewModelSet();

            if (ViewModel == null)
            {
                return;
            }

            ViewModel.InitMenu();
        }
    }
}
