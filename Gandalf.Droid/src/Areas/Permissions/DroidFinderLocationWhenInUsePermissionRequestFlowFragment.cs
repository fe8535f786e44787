/*
 * A fragment with no members for the when-in-use location permission step, shown in the same modal
 * container of the location permission flow host. It replaces the content and joins the back
 * stack; its exit and pop animations use the stay resource, and no enter animation is set.
 */
using Gandalf.ViewModels.Permissions.DroidSpecific;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.Permissions
{
    [MvxFragmentPresentation(
        ActivityHostViewModelType = typeof(ViewModels.Permissions.DroidSpecific.LocationPermissionFlowParentViewModel),
        FragmentContentId = Resource.Id.modal_fragment_container,
        AddFragment = false,
        AddToBackStack = true,
        ExitAnimation = Resource.Animation.stay,
        PopEnterAnimation = Resource.Animation.stay,
        PopExitAnimation = Resource.Animation.stay)]
    public class DroidFinderLocationWhenInUsePermissionRequestFlowFragment : DroidLocationPermissionRequestFlowFragment<DroidFinderLocationWhenInUsePermissionRequestFlowFragment, DroidFinderLocationWhenInUsePermissionRequestFlowViewModel>
    { }
}
