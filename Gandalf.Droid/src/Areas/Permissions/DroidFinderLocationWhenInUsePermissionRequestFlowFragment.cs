using Gandalf.ViewModels.Permissions.DroidSpecific;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.Permissions
{
    /// <summary>
    /// Replaces the current modal fragment and is added to the back stack. Exit and both pop
    /// animations use the same resource id.
    /// </summary>
    [MvxFragmentPresentation(
        ActivityHostViewModelType = typeof(ViewModels.Permissions.DroidSpecific.LocationPermissionFlowParentViewModel),
        FragmentContentId = Resource.Id.modal_fragment_container,
        AddFragment = false,
        AddToBackStack = true,
        ExitAnimation = 2130772005,
        PopEnterAnimation = 2130772005,
        PopExitAnimation = 2130772005)]
    public class DroidFinderLocationWhenInUsePermissionRequestFlowFragment : DroidLocationPermissionRequestFlowFragment<DroidFinderLocationWhenInUsePermissionRequestFlowFragment, DroidFinderLocationWhenInUsePermissionRequestFlowViewModel>
    { }
}
