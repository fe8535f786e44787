/*
 * Asks for location permission step by step, aiming at always-on access, and marks itself
 * execute-once through IExecuteOnce. IsMatchAsync fires while location services are not disabled,
 * always-on access is not granted and no VoIP session is bound. ExecuteAsync logs both permission
 * statuses, takes a platform path, then logs them again. Android 11 or above requests when-in-use
 * access and then shows a separate screen for always-on access. iOS 13.4 or above requests
 * when-in-use and then always-on access directly, and older systems request always-on access in a
 * single step.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Extensions;
using Platform = H.Mobile.Platform;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model.Managers;
using Gandalf.ViewModels.Permissions;
using Gandalf.Managers.VoipManager;
using Microsoft.Maui.ApplicationModel;
using CyveZo.App.Tracking;
using MvvmCross.Navigation;

namespace Gandalf.Managers.StartupManager.Rules
{
    public class LocationPermissionRule : IRuleAsync, IExecuteOnce
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IAppStateManager _appStateManager;
        private readonly IGNPresenter _presenter;
        private readonly IVoipManager _voipManager;

        public bool IsExecuted { get; set; }
        public bool ShowInDemoMode => false;
        public bool ShowInEntryFlow => false;

        public LocationPermissionRule(IMvxNavigationService navigationService, IAppStateManager appStateManager, IGNPresenter presenter, IVoipManager voipManager)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _appStateManager = appStateManager ?? throw new ArgumentNullException(nameof(appStateManager));
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
            _voipManager = voipManager ?? throw new ArgumentNullException(nameof(voipManager));
        }


        public async Task<bool> IsMatchAsync()
        {
            if (_voipManager.IsBound)
            {
                return false;
            }

            bool locationServicesIsEnabled;
            // A Disabled status from the when-in-use check is read as location services being off;
            // any other status, including Denied, counts as enabled.
            var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            locationServicesIsEnabled = status != PermissionStatus.Disabled;

            Logger.Debug("Location service is {0}enabled", locationServicesIsEnabled ? "" : "NOT ");
            status = await Permissions.CheckStatusAsync<Permissions.LocationAlways>();
            // askForLocationAlways is true when always-on access is already granted, which makes
            // the result false; services enabled with LocationAlways Denied gives true.
            var askForLocationAlways = status == PermissionStatus.Granted;
            return await Task.FromResult(locationServicesIsEnabled && !askForLocationAlways);
        }

        public async Task<bool> ExecuteAsync()
        {
            // Each status is wrapped in a LogArgumentDeferred with a lambda that blocks on the
            // async check; the same pair is logged after the platform branch to record what
            // changed.
            Logger.Debug("Permission.LocationWhenInUse before = {0}",
             new LogArgumentDeferred(() => Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>().GetAwaiter().GetResult())
             );

            Logger.Debug("Permission.LocationAlways before = {0}",
              new LogArgumentDeferred(() => Permissions.CheckStatusAsync<Permissions.LocationAlways>().GetAwaiter().GetResult())
            );

            // Android is tested first; the final else covers Android 10 and below and iOS below
            // 13.4.
            if (Platform.IsAndroid_11_OrAbove)
            {
                await AskFor_Incremental_LocationPermissions_Android();
            }
            else if (Platform.IsIOS_13_4_OrAbove)
            {
                await AskFor_Incremental_LocationPermissions_iOS();
            }
            else // ISO_13_4 and below or Android 10 and below 
            {
                await AskFor_LocationAlways_Permissions();
            }

            Logger.Debug("Permission.LocationWhenInUse after = {0}",
            new LogArgumentDeferred(() => Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>().GetAwaiter().GetResult())
            );

            Logger.Debug("Permission.LocationAlways after = {0}",
              new LogArgumentDeferred(() => Permissions.CheckStatusAsync<Permissions.LocationAlways>().GetAwaiter().GetResult())
            );

            return true;
        }

        private async Task AskFor_Incremental_LocationPermissions_Android()
        {
            var appstate = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            // If when-in-use is Denied and the system says a rationale should be shown, nothing is
            // requested, neither when-in-use nor the always-on screen.
            if (appstate == PermissionStatus.Denied && Permissions.ShouldShowRationale<Permissions.LocationWhenInUse>())
            {
                Logger.Debug("Permission denied explicit by user => Skipped request for LocationWhenInUse permission");
                return;
            }

            if (appstate != PermissionStatus.Granted)
            {
                Logger.Debug("Requesting Permissions.LocationWhenInUse");
                await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                // The 500 ms pause follows the request, before the status is read again.
                await Task.Delay(500);
            }
           
            // Re-reads the status so the always-on step depends on the user's actual answer; an
            // already granted status comes straight here.
            var newStatus = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            if (newStatus == PermissionStatus.Granted)
            {
                // Waits for the app to be in the foreground before navigating, then checks the
                // VoIP binding again because a session can become bound during that wait.
                await _appStateManager.WaitForForegroundAsync();

                if (_voipManager.IsBound)
                {
                    Logger.Debug("LA call is ongoing => Skipped request for LocationAlways permission");
                    return;
                }

                Logger.Debug("Showing AllowLocationAlwaysPermissionViewModel");
                await AllowLocationAlwaysPermissionViewModel.Navigate(_navigationService);
                Logger.Debug("Waiting for AllowLocationAlwaysPermissionViewModel to close");
                // Awaits the presenter's screen-change signal, so ExecuteAsync and its after-logs
                // finish only once the always-on screen is left.
                await _presenter.WaitForActiveScreenChange();
            }
        }

        private async Task AskFor_Incremental_LocationPermissions_iOS()
        {
            var appInUseStatus = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            // Requests when-in-use only when it is not already granted.
            if (appInUseStatus != PermissionStatus.Granted)
            {
                Logger.Debug("Requesting Permissions.LocationWhenInUse");
                await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
            }


            var alwaysStatus = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            if (alwaysStatus == PermissionStatus.Granted)
            {
                // Note: Do not show prompt to go to settings, as the app must be in focus for the next
               // request to work
                Logger.Debug("Waiting for the app to be in foreground");
                // The foreground wait before the always-on request is what the note above calls
                // for, since that request needs the app in focus.
                await _appStateManager.WaitForForegroundAsync();
                Logger.Debug("Requesting Permissions.LocationAlways");
#pragma warning disable CS4014
                Permissions.RequestAsync<Permissions.LocationAlways>();
#pragma warning restore CS4014
                Logger.Debug("Waiting for the app to be in foreground");
                await _appStateManager.WaitForForegroundAsync();
            }
        }


        /// <summary>
        /// Older systems get one always-on request, with no when-in-use step and no explanation
        /// screen.
        /// </summary>
        private async Task AskFor_LocationAlways_Permissions()
        {
            Logger.Debug("Requesting Permissions.LocationAlways ");
            await Permissions.RequestAsync<Permissions.LocationAlways>();
        }

        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<LocationPermissionRule>();
    }
}
