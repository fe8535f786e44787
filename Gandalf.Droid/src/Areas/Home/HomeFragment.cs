/*
 * Hosts the home screen as a fragment shown in the main view model's page pager, building its
 * HomeLayout in code instead of inflating a layout resource.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Gandalf.Droid.Areas.Main.BottomMenu;
using Gandalf.ViewModels;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;

using View = Android.Views.View;

namespace Gandalf.Droid.Areas.Home
{
    [Register("gandalf.droid.areas.home.HomeFragment")]
    [MvvmCross.Platforms.Android.Presenters.Attributes.MvxFragmentPresentationAttribute(typeof(MainViewModel), Resource.Id.PageViewPager, true)]
    public class HomeFragment : MvvmCross.Platforms.Android.Views.Fragments.MvxFragment<HomeViewModel>
    {
        #region Override Methods

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // The cast requires the host activity to be MainActivity, whose bottom menu is handed
            // to HomeLayout.
            var bottomMenu = ((MainActivity)Activity).BottomMenu;
            // Setting DataContext to this fragment's HomeViewModel gives HomeLayout's bindings
            // their source.
            var view = new HomeLayout(Context, bottomMenu)
            {
                DataContext = ViewModel
            };
            return view;
        }
        #endregion
    }
}
