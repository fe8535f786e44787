/*
 * Mirrors the platform's "location always" permission into a persisted flag and drives a badge
 * count from it. IsGranted and IgnoreBadge are backed by nullable fields loaded from user settings
 * at construction. Each setter persists the value and recomputes the badge only when SetProperty
 * reports a change. The badge count under "LocationPermissionsCountKey" is 1 when the permission
 * is not granted and the badge is not ignored, and 0 otherwise. Updates come from a status check
 * started in the constructor and from the platform's permission-change event, which Dispose
 * unsubscribes.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Gandalf.Classes;
using Persistence;

namespace Gandalf.Managers.LocationPermissionsManager
{
    public class LocationPermissionsManager : ILocationPermissionsManager, INotifyPropertyChanged, IDisposable
    {
        private const string LocationPermissionsManagerIsGrantedKey = "LocationPermissionsManagerIsGrantedKey";
        private const string LocationPermissionsManagerIgnoreBadgeKey = "LocationPermissionsManagerIgnoreBadgeKey";
        private readonly ICrossPlatformPermissions _crossPlatformPermissions;
        private readonly IBadgeManager _badgeManager;

        private readonly IPersistenceManager _persistenceManager;

        public LocationPermissionsManager(
            ICrossPlatformPermissions crossPlatformPermissions,
            IBadgeManager badgeManager,
            IPersistenceManager persistenceManager)
        {
            _crossPlatformPermissions = crossPlatformPermissions ?? throw new ArgumentNullException(nameof(crossPlatformPermissions));
            _badgeManager = badgeManager ?? throw new ArgumentNullException(nameof(badgeManager));
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));

            // Null means no value was ever stored. The getters then fall back to false for
            // IsGranted and true for IgnoreBadge.
            _isGranted = _persistenceManager.GetUserSettingAsBoolNullable(LocationPermissionsManagerIsGrantedKey);
            _ignoreBadge = _persistenceManager.GetUserSettingAsBoolNullable(LocationPermissionsManagerIgnoreBadgeKey);

            _crossPlatformPermissions.OnLocationPermissionsChanged += OnLocationPermissionsChanged;

            // Not awaited, so the constructor returns before the status is known.
            _ = CheckPermissionStatusAsync();
        }

        ~LocationPermissionsManager()
        {
            // The finalizer path passes false, so only an explicit Dispose unsubscribes from the
            // permission event.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _crossPlatformPermissions.OnLocationPermissionsChanged -= OnLocationPermissionsChanged;
            }
        }

        #region LocationPermissionsManagerIsGrantedKey

        private bool? _isGranted;

        public bool IsGranted
        {
            get => _isGranted ?? false;
            private set
            {
                if (this.SetProperty(ref _isGranted, value))
                {
                    // Losing the permission resets IgnoreBadge. For example, going from granted to
                    // denied with IgnoreBadge true makes IgnoreBadge false and the count 1.
                    if (!_isGranted.Value)
                    {
                        IgnoreBadge = false;
                    }

                    _persistenceManager.SetUserSetting(LocationPermissionsManagerIsGrantedKey, _isGranted.Value);
                    UpdateLocationPermissions();
                }
            }
        }

        #endregion


        #region LocationPermissionsManagerIgnoreBadgeKey

        private bool? _ignoreBadge;

        public bool IgnoreBadge
        {
            // With nothing stored, the badge counts as ignored, which keeps the count at 0.
            get => _ignoreBadge ?? true;
            set
            {
                if (this.SetProperty(ref _ignoreBadge, value))
                {
                    _persistenceManager.SetUserSetting(LocationPermissionsManagerIgnoreBadgeKey, _ignoreBadge.Value);
                    UpdateLocationPermissions();
                }
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnLocationPermissionsChanged(object sender, PermissionsChangedEventArgs e)
        {
            // An Unknown status leaves IsGranted alone. It only sets IgnoreBadge to true, and only
            // after some IgnoreBadge value has been stored.
            if (e.LocationAlways() == Microsoft.Maui.ApplicationModel.PermissionStatus.Unknown)
            {
                if (_ignoreBadge != null)
                {
                    IgnoreBadge = true;
                }
            }
            else
            {
                IsGranted = e.LocationAlways() == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted;
            }
        }

        private async Task CheckPermissionStatusAsync()
        {
            Microsoft.Maui.ApplicationModel.PermissionStatus permissionStatus =
                await _crossPlatformPermissions.CheckPermissionStatusAsync(GandalfPermissionEnums.LocationAlways);

            // When the flag already matches, the setter would not fire, so the badge is pushed
            // directly. For example, with nothing stored and the permission denied, the getter
            // gives false, which matches, so only the badge updates and no value is stored.
            if (IsGranted == (permissionStatus == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted))
            {
                UpdateLocationPermissions();
            }
            else
            {
                IsGranted = permissionStatus == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted;
            }
        }

        private void UpdateLocationPermissions()
        {
            // The count is 1 only when the permission is not granted and the badge is not ignored.
            int count = IsGranted || IgnoreBadge ? 0 : 1;

            _badgeManager.SetCount(count, "LocationPermissionsCountKey");
        }
    }
}
