/*
 * Answers questions about the home screen by inspecting whichever activity is currently on top.
 * The activity only counts when it is a MainActivity, and it is resolved again on every call.
 */
using System.Linq;
using MvvmCross;
using MvvmCross.Platforms.Android;
using Gandalf.Droid.Areas.Home;
using Gandalf.ViewModels;

#nullable enable

namespace Gandalf.Droid.Cross
{
    public class PlatfromHomeViewModelProvider : IHomeViewModelProvider
    {
        public bool IsHomeViewModelAvailable()
        {
            var currentActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            var mainActivity = currentActivity.Activity as MainActivity;

            // False when the top activity is not a MainActivity or when its fragment list is null.
            return mainActivity?.SupportFragmentManager.Fragments?.Any(x => x is HomeFragment) ?? false;
        }

        public bool IsHomeCurrentlyPresented()
        {
            var currentActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            var mainActivity = currentActivity.Activity as MainActivity;

            if (mainActivity?.BottomMenu == null)
            {
                return false;
            }
            ;

            return mainActivity.BottomMenu.SelectedTabIndex == 0;
        }

        /// <summary>
        /// Requires a HomeFragment on a top MainActivity, so check IsHomeViewModelAvailable first;
        /// otherwise First or a null dereference throws.
        /// </summary>
        public HomeViewModel GetCurrentHomeViewModel()
        {
            var currentActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            var mainActivity = currentActivity.Activity as MainActivity;

            HomeFragment? homeFragment = mainActivity!.SupportFragmentManager!.Fragments!.First(x => x is HomeFragment) as HomeFragment;

            return homeFragment!.ViewModel;
        }
    }
}
