/*
 * An empty view model that adds no state or behaviour to MvxViewModel.
 */
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels.Permissions.DroidSpecific
{
    public class LocationPermissionFlowParentViewModel : MvxViewModel
    {
        public LocationPermissionFlowParentViewModel()
        {
        }
    }
}
