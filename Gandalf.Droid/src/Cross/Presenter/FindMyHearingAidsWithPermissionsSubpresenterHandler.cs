using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Permissions.DroidSpecific;
using H.Mobile;
using Microsoft.Maui.ApplicationModel;
using MvvmCross;
using MvvmCross.ViewModels;

namespace Gandalf.Droid.Cross.Presenter
{
    /// <summary>
    /// Sends finder navigation through the location permission screens whenever background location
    /// has not been granted.
    /// </summary>
    public class FindMyHearingAidsWithPermissionsSubpresenterHandler : IMvxSubpresenterHandler
    {
        public DroidPresenter Presenter { get; set; }

        public async Task<bool> CanHandleShowRequest(MvxViewModelRequest request)
        {
            if (request.ViewModelType != typeof(FinderViewModel))
            {
                // -- Not the 'flow' we are looking for --
                return false;
            }

            PermissionStatus locationPermissionStatus = await Mvx.IoCProvider.Resolve<ICrossPlatformPermissions>().CheckPermissionStatusAsync(GandalfPermissionEnums.LocationAlways);
            if (locationPermissionStatus == PermissionStatus.Granted)
            {
                // -- Location permission are ok right now, show the Finder --
                return false;
            }

            // -- location permission must be enabled --
            return true;
        }

        public async Task<bool> HandleShow(MvxViewModelRequest request)
        {
            // On Android 10 and below the background permission alone is enough, so a single
            // screen is shown.
            if (H.Mobile.Platform.IsAndroid_11_OrAbove == false)
            {
                // -- For lower versions of Android (less or eq. 10) 'ACCESS_BACKGROUND_LOCATION' equates with BFL and is sufficient --
                return await Presenter.InvokeShow(new MvxViewModelRequest<DroidFinderBackgroundLocationPermissionRequestFlowViewModel>());
            }

            // -- check WhenInUse, should be checked first, as 'Background' must be triggered after 'WhenInUse is approved on Android 11 and higher --
            PermissionStatus whenInUsePermissionStatus = await Mvx.IoCProvider.Resolve<ICrossPlatformPermissions>().CheckPermissionStatusAsync(GandalfPermissionEnums.LocationWhenInUse);
            // On Android 11 and above, background location can only be asked for after when-in-use
            // has been granted, so that step must come first.
            bool isAvailable = whenInUsePermissionStatus == PermissionStatus.Granted;
            if (isAvailable == false)
            {
                // -- Foreground location access must be enabled --
                return await Presenter.InvokeShow(new MvxViewModelRequest<DroidFinderLocationWhenInUsePermissionRequestFlowViewModel>());
            }

            // -- Foreground location access must have been enabled aleady, so request Background location permission --
            return await Presenter.InvokeShow(new MvxViewModelRequest<DroidFinderBackgroundLocationPermissionRequestFlowViewModel>());
        }

        /// <summary>
        /// Closing either permission screen finishes the whole activity rather than popping back.
        /// </summary>
        public Task<bool> CanHandleCloseRequest(IMvxViewModel viewModel)
        {
            return Task.FromResult(viewModel is DroidFinderLocationWhenInUsePermissionRequestFlowViewModel
                                   || viewModel is DroidFinderBackgroundLocationPermissionRequestFlowViewModel);
        }

        public Task<bool> HandleClose(IMvxViewModel viewModel)
        {
            Presenter.CloseCurrentActivity();
            return Task.FromResult(true);
        }
    }
}
