/*
 * A fragment with no members for the background location permission step, shown modally inside the
 * location permission flow's host activity. It replaces the modal container's content and is
 * pushed on the back stack, so Back returns to the previous step, and it slides in from the
 * bottom.
 */
using Gandalf.ViewModels.Permissions.DroidSpecific;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Gandalf.Droid.Areas.Permissions;

namespace Gandalf.Droid.Areas.Permissions
{
    [MvxFragmentPresentation(
        ActivityHostViewModelType = typeof(ViewModels.Permissions.DroidSpecific.LocationPermissionFlowParentViewModel),
        FragmentContentId = Resource.Id.modal_fragment_container,
        AddFragment = false,
        AddToBackStack = true,
        EnterAnimation = Resource.Animation.modal_slide_in_from_bottom,
        ExitAnimation = Resource.Animation.modal_push_out)]
    public class DroidFinderBackgroundLocationPermissionRequestFlowFragment : DroidLocationPermissionRequestFlowFragment<DroidFinderBackgroundLocationPermissionRequestFlowFragment, DroidFinderBackgroundLocationPermissionRequestFlowViewModel>
    { }
}
