/*
 * Shows the personal menu screen. PersonalFragment inflates a layout whose header and menu
 * controls are bound to PersonalViewModel, and asks the view model to build its menu once it is
 * attached. RootPersonalFragment is the entry fragment for PersonalViewModel: it passes its base
 * class the root layout, the container id and PersonalFragment as the fragment to show inside it.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Shared.ViewControls.MenuList;
using Gandalf.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using CyveZo.App.Common;

namespace Gandalf.Droid.Areas.Personal
{
    [Register("gandalf.droid.areas.personal.PersonalFragment")]
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.menu_fragment_container, true)]
    public class PersonalFragment : BaseSlideInOutFragment<PersonalViewModel>
    {          
        private INetworkMonitor _networkMonitor;

        public PersonalFragment()
        {
            // Resolved from the MvvmCross container at construction, so the singleton must be
            // registered before the fragment is created.
            _networkMonitor = MvvmCross.Mvx.IoCProvider.GetSingleton<INetworkMonitor>();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);            

            var view = this.BindingInflate(Resource.Layout.FragmentPersonal, null);
            var menu = view.FindViewById<MenuListLayout>(Resource.Id.menu);
            var header = view.FindViewById<HeaderControl>(Resource.Id.header);

            var set = this.CreateBindingSet<PersonalFragment, PersonalViewModel>();
            set.Bind(header).To(vm => vm.Header);
            set.Bind(menu).To(vm => vm.Menu);
            set.Apply();

            return view;
        }

        public override void OnViewModelSet()
        {
            base.OnViewModelSet();

            // Without a view model there is no menu to initialise, so the method returns early
            // instead of throwing.
            if (ViewModel == null)
            {
                return;
            }           

            ViewModel.InitMenu();
        }
    }

    [Register("gandalf.droid.areas.personal.RootPersonalFragment")]
    [MvxFragmentPresentation(ViewModelType = typeof(PersonalViewModel))]
    public class RootPersonalFragment : Shared.Fragments.DeepNavigatingViewPagerFragment
    {
        public RootPersonalFragment() : base(Resource.Layout.RootPersonal, Resource.Id.menu_fragment_container, typeof(PersonalFragment))
        {}

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // Requires the hosting activity to be MainActivity; under any other activity the as
            // cast yields null and the call throws.
            base.OnViewCreated(view, savedInstanceState);
            (Activity as MainActivity).UpdateBottomPadding(view);
        }
    }
}
