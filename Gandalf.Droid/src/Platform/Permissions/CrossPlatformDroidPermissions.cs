/*
 * Tracks the status of the when-in-use and always location permissions and re-checks them whenever
 * the app becomes both active and focused. Each status that differs from the stored one is saved
 * and raised as a per-permission change, and if any changed, the whole list is raised as a
 * location change. The constructor subscribes to app state changes and starts an initial check,
 * and disposal removes that subscription. On Android below 10, the always permission is checked as
 * when-in-use.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.CommonPermissions;
using H.Mobile;
using Microsoft.Maui.ApplicationModel;
using CyveZo.App.Model.Managers;

namespace Gandalf.Droid.Platform.Permissions
{
    public class CrossPlatformDroidPermissions : CrossPlatformPermissions, IDisposable
    {
        private readonly IAppStateManager _appStateManager;
        private bool _disposedValue;

        /// <summary>
        /// Entries start as Unknown, so the first check raises a change for every permission whose
        /// real status is anything else.
        /// </summary>
        private readonly List<IPlatformPermission> _locationPermissions =
            [
                new PlatformPermission { Permission = GandalfPermissionEnums.LocationWhenInUse, Status = PermissionStatus.Unknown },
                new PlatformPermission { Permission = GandalfPermissionEnums.LocationAlways, Status = PermissionStatus.Unknown },
            ];

        public CrossPlatformDroidPermissions(IAppStateManager appStateManager)
        {
            _appStateManager = appStateManager ?? throw new ArgumentNullException(nameof(appStateManager));

            _appStateManager.AppStateChanged += AppStateChanged;
            // The returned task is not awaited, so the constructor returns before the statuses are
            // filled in.
            UpdateCurrentLocationPermissions();
        }

        ~CrossPlatformDroidPermissions()
        {
            // Do not change this code. Put clean-up code in 'Dispose(bool disposing)' method
            Dispose(false);
        }

        /// <summary>
        /// Both the finalizer and Dispose reach this, and the flag makes the unsubscribe happen at
        /// most once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                _appStateManager.AppStateChanged -= AppStateChanged;
                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void AppStateChanged(object sender, AppStateChangedEventArgs e)
        {
            if (e.New.IsAppActive && e.New.IsAppFocused)
            {
                // The task is not awaited, so the handler returns before the checks finish.
                RaiseLocationPermissionsChanged();
            }
        }

        private async Task RaiseLocationPermissionsChanged()
        {
            if (await UpdateCurrentLocationPermissions())
            {
                // Both entries are passed, including one that did not change.
                LocationPermissionsChanged(_locationPermissions);
            }
        }

        private async Task<bool> UpdateCurrentLocationPermissions()
        {
            var isChanged = false;
            foreach (var p in _locationPermissions)
            {
                // Goes through the override below, so the Android below 10 mapping applies here
                // too.
                var status = await CheckPermissionStatusAsync(p.Permission);
                if (status != p.Status)
                {
                    isChanged = true;
                    p.Status = status;
                    RaisePermissionChanged(p.Permission, status);
                }
            }

            return isChanged;
        }

        public override Task<PermissionStatus> CheckPermissionStatusAsync(GandalfPermissionEnums permissionType)
        {
            // Android below 10 has no separate background location permission, so the always
            // request is answered by the when-in-use status.
            if (H.Mobile.Platform.IsAndroid_Below_10 && permissionType == GandalfPermissionEnums.LocationAlways)
            {
                permissionType = GandalfPermissionEnums.LocationWhenInUse;
            }

            return base.CheckPermissionStatusAsync(permissionType);
        }
    }
}
