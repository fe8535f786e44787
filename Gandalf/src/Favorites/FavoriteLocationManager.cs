/*
 * Watches geofence regions for saved favorites that have a position and, when one is entered,
 * either applies the favorite's program automatically or asks the user through a notification or
 * an in-app dialog. The constructor subscribes to favorite list changes, region transitions and
 * hearing system changes. Region events set _currentRegion, and ActivateRegionIfNotAlreadyActive
 * decides what to do and records _activeRegion so one stay in a region is handled once. Hearing
 * instrument property changes, such as mix-in or connection state, retry activation of the current
 * region when an earlier attempt returned without acting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;
using Gandalf.ROS.Common;
using Plugin.Geofence;
using CyveZo.App.Model;
using Gandalf.Location;
using Gandalf.Managers.NotificationPermission;
using Gandalf;
using Gandalf.Classes;
using UIStrings = Resources.Strings;
using Gandalf.Extensions;
using Persistence;
using IPermissionManager = Gandalf.Classes.IPermissionManager;

namespace Gandalf.Favorites
{
    public class FavoriteLocationManager : IFavoriteLocationManager
    {
        private readonly IFavoriteManager _favoriteManager;
        private readonly ILocationManager _locationManager;
        private readonly IPermissionManager _permissionManager;
        private readonly IHearingModel _hearingModel;
        private readonly IConnectionManager _connectionManager;
        private readonly IPersistenceManager _persistenceManager;
        private readonly IFavoriteExecuter _favoriteExecuter;
        private readonly INotificationCreationManager _notificationCreationManager;

        /// <summary>
        /// _currentRegion is the region last entered and is cleared on exit; _activeRegion is the
        /// region whose favorite has already been handled, so repeated events for it do nothing.
        /// </summary>
        private GeofenceCircularRegion _currentRegion;
        private GeofenceCircularRegion _activeRegion;

        public FavoriteLocationManager(
            IFavoriteManager favoriteManager,
            ILocationManager locationManager,
            IPermissionManager permissionManager,
            IHearingModel hearingModel,
            IConnectionManager connectionManager,
            IPersistenceManager persistenceManager,
            IFavoriteExecuter favoriteExecuter,
            INotificationCreationManager notificationCreationManager)
        {
            _favoriteManager = favoriteManager ?? throw new ArgumentNullException(nameof(favoriteManager));
            _locationManager = locationManager ?? throw new ArgumentNullException(nameof(locationManager));
            _permissionManager = permissionManager ?? throw new ArgumentNullException(nameof(permissionManager));
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
            _connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
            _favoriteExecuter = favoriteExecuter ?? throw new ArgumentNullException(nameof(favoriteExecuter));
            _notificationCreationManager = notificationCreationManager ?? throw new ArgumentNullException(nameof(notificationCreationManager));

            // Only the collection handler checks IsMonitoring; region transitions and instrument
            // property changes are handled even before StartMonitoring succeeds.
            _favoriteManager.Favorites.CollectionChanged += FavoritesCollectionChanged;
            _locationManager.RegionChanged += RegionChanged;
            _hearingModel.CurrentHearingSystemChanged += OnCurrentHearingSystemChanged;

            // The changed event only fires for later switches, so the hearing system present at
            // construction is attached here directly.
            AttachToHearingSystem(hearingModel.CurrentHearingSystem);

        }

        public bool IsMonitoring { get; private set; }

        /// <summary>
        /// Returns true if monitoring was already on; without location permission it returns false
        /// and leaves IsMonitoring false, so a later call can retry.
        /// </summary>
        public bool StartMonitoring()
        {
            if (IsMonitoring)
            {
                return true;
            }

            if (!_permissionManager.LocationPermissionIsGranted)
            {
                return false;
            }

            IsMonitoring = true;
            StartMonitoringFavorites(_favoriteManager.Favorites);
            return true;
        }

        public void StopMonitoring()
        {
            // _currentRegion and _activeRegion are not reset here; a later region event or
            // instrument change still works with them.
            IsMonitoring = false;
            _locationManager.StopMonitoringAllRegions();
        }

        /// <summary>
        /// The id-based overloads look the favorite up and silently do nothing for an unknown id.
        /// </summary>
        public virtual void FavoriteRegionEnteredDialog(int favoriteId)
        {
            var favorite = _favoriteManager.GetFavorite(favoriteId);
            if (favorite != null)
            {
                FavoriteRegionEnteredDialog(favorite);
            }
        }

        protected void FavoriteRegionEnteredDialog(Favorite favorite)
        {
            var message = new StringsIds(nameof(UIStrings.FavoriteEnteredRegionNotification)).Format(favorite.FriendlyName);

            // Both buttons call back into this class, so the apply path re-checks
            // CanActivateFavorite when the button is pressed rather than when the dialog was
            // shown.
            var yesButton = ViewModels.DialogViewModelInitArguments.CreateDefaultButton(new StringsIds(nameof(UIStrings.FavoriteDetailsButtonOK)), new MvvmCross.Commands.MvxCommand(() => FavoriteRegionEnteredChangeProgram(favorite)), true);
            var noButton = ViewModels.DialogViewModelInitArguments.CreateDefaultButton(new StringsIds(nameof(UIStrings.FavoriteDetailsButtonCancel)), new MvvmCross.Commands.MvxCommand(() => FavoriteRegionEnteredChangeProgramCancel(favorite)), true);
            ViewModels.DialogViewModel.ShowDialog(new StringsIds(), message, new[] { yesButton, noButton }, UITestIDs.DialogBoxFavoriteEntered);
        }

        public virtual void FavoriteRegionEnteredChangeProgram(int favoriteId)
        {
            var favorite = _favoriteManager.GetFavorite(favoriteId);
            if (favorite != null)
            {
                FavoriteRegionEnteredChangeProgram(favorite);
            }
        }
        /// <summary>
        /// The favorite is applied only if the executer accepts it and no installation is in
        /// progress; otherwise the call has no effect.
        /// </summary>
        protected virtual void FavoriteRegionEnteredChangeProgram(Favorite favorite)
        {
            if (CanActivateFavorite(favorite))
            {
                _favoriteExecuter.ApplyFavorite(favorite, FavoriteOrigin.Geofence);
            }
        }

        public virtual void FavoriteRegionEnteredChangeProgramCancel(int favoriteId)
        {
            var favorite = _favoriteManager.GetFavorite(favoriteId);
            if (favorite != null)
            {
                FavoriteRegionEnteredChangeProgramCancel(favorite);
            }
        }
        /// <summary>
        /// Empty hook that subclasses can override to react when the user declines.
        /// </summary>
        protected virtual void FavoriteRegionEnteredChangeProgramCancel(Favorite favorite)
        {
        }

        private void FavoritesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!IsMonitoring)
            {
                return;
            }

            switch (e.Action)
            {
                // Reset only stops regions and does not restart monitoring for favorites still in
                // the list.
                case NotifyCollectionChangedAction.Reset:
                    _locationManager.StopMonitoringAllRegions();
                    break;
                case NotifyCollectionChangedAction.Add:
                    StartMonitoringFavorites(e.NewItems.OfType<Favorite>());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    StopMonitoringFavorites(e.OldItems.OfType<Favorite>());
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // Replace is diffed by Id: with old ids {1,2} and new ids {2,3}, region 1 is
                    // stopped, region 3 started and region 2 left running.
                    var oldItems = e.OldItems.OfType<Favorite>();
                    var newItems = e.NewItems.OfType<Favorite>();
                    // stop updates for removed items
                    StopMonitoringFavorites(oldItems.Where(oldFavorite => newItems.All(newFavorite => oldFavorite.Id != newFavorite.Id)));

                    // start updates for new items
                    StartMonitoringFavorites(newItems.Where(newFavorite => oldItems.All(oldFavorite => newFavorite.Id != oldFavorite.Id)));
                    break;
            }
        }

        private void RegionChanged(object sender, RegionChangedEventArgs e)
        {
            // Transitions other than Entered and Exited leave _currentRegion unchanged, but
            // activation below is still retried.
            switch (e.Result.Transition)
            {
                case GeofenceTransition.Entered:
                    _currentRegion = e.Region;
                    break;
                case GeofenceTransition.Exited:
                    _currentRegion = null;
                    break;
                default:
                    break;
            }

            if (_currentRegion != null)
            {
                ActivateRegionIfNotAlreadyActive(_currentRegion);
            }
            else
            {
                // Clearing _activeRegion on exit lets a later entry into the same region trigger
                // the favorite again.
                _activeRegion = null;
            }
        }
        /// <summary>
        /// Handlers move from the old system to the new one so instrument events from a replaced
        /// system no longer reach this class.
        /// </summary>
        private void OnCurrentHearingSystemChanged(IHearingSystem oldHearingSystem, IHearingSystem newHearingSystem)
        {
            DetachFromHearingSystem(oldHearingSystem);
            AttachToHearingSystem(newHearingSystem);
        }
        private void AttachToHearingSystem(IHearingSystem newHearingSystem)
        {
            if (newHearingSystem != null)
            {
                newHearingSystem.Left.PropertyChanged += OnHiPropertyChanged;
                newHearingSystem.Right.PropertyChanged += OnHiPropertyChanged;
            }
        }
        private void DetachFromHearingSystem(IHearingSystem oldHearingSystem)
        {
            if (oldHearingSystem != null)
            {
                oldHearingSystem.Left.PropertyChanged -= OnHiPropertyChanged;
                oldHearingSystem.Right.PropertyChanged -= OnHiPropertyChanged;
            }
        }
        private void OnHiPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // When every instrument's mix-in is off, activation that was blocked by mix-in is
            // retried; while any mix-in is on, the handler returns early and also skips the State
            // check below.
            if (e.PropertyName == nameof(IHearingInstrument.MixInState))
            {
                var anyInsMixIn = this._hearingModel.CurrentHearingSystem.Instruments.Any(hi => hi.MixInState != HIMixInState.Off);
                if (anyInsMixIn)
                {
                    return;
                }
                else if (this._currentRegion != null)
                {
                    ActivateRegionIfNotAlreadyActive(this._currentRegion);
                }
            }

            // A connection state change with an instrument connected retries activation; in the
            // background discovery is then suspended, the counterpart of ResumeDiscovery in the
            // auto-apply branch.
            if (e.PropertyName == nameof(IHearingInstrument.State)
                && _hearingModel.CurrentHearingSystem.AnyConnectedHearingInstruments()
                && this._currentRegion != null)
            {
                ActivateRegionIfNotAlreadyActive(this._currentRegion);
                if (_notificationCreationManager.IsAppInBackground)
                {
                    _connectionManager.SuspendDiscovery();
                }
            }
        }
        private void StartMonitoringFavorites(IEnumerable<Favorite> favorites)
        {
            // Favorites without a position are skipped; each region is created from the favorite's
            // Id and coordinates.
            GeofenceCircularRegion[] regions = favorites
                .Where(f => f.HasPosition)
                .Select(f => _locationManager.CreateGeoFenceregion(f.Id, f.Latitude, f.Longitude))
                .ToArray();

            _locationManager.StartMonitoringAllRegions(regions);
        }
        private void StopMonitoringFavorites(IEnumerable<Favorite> favorites)
        {
            foreach (var favorite in favorites.Where(f => f.HasPosition))
            {
                // Regions are stopped by the favorite's Id as a string, and again only for
                // favorites with a position.
                _locationManager.StopMonitoring(favorite.Id.ToString());
            }
        }
        private bool CanActivateFavorite(Favorite favorite)
        {
            // Activation needs the executer to accept the favorite and no ongoing installations in
            // the cache.
            return _favoriteExecuter.CanApplyFavorite(favorite)
                && !ROSCacheHelper.HasOngoingInstallations();
        }

        private bool IsRegionActivated(GeofenceCircularRegion region)
        {
            // Regions are compared by Id, so a new region object for the same area still counts as
            // already active.
            return _activeRegion != null && _activeRegion.Id == region.Id;
        }
        private void ActivateRegionIfNotAlreadyActive(GeofenceCircularRegion region)
        {
            if (IsRegionActivated(region))
            {
                return;
            }

            // The favorite is found by exact coordinate equality, not by region id; if two
            // favorites share coordinates, the first in the list wins.
            Favorite relatedFavorite = _favoriteManager.Favorites.FirstOrDefault(fav => fav.Latitude == region.Latitude && fav.Longitude == region.Longitude);

            // If no favorite matches or it is already selected, the region is marked active
            // without applying anything, so later events for it are ignored.
            if (relatedFavorite?.IsSelected ?? true)
            {
                _activeRegion = region;
                return;
            }

            // Returning here and below leaves _activeRegion unset, so the region is retried when
            // mix-in turns off or an instrument connects.
            bool anyInsMixIn = _hearingModel.CurrentHearingSystem.Instruments.Any(hi => hi.MixInState != HIMixInState.Off);
            if (anyInsMixIn)
            {
                return;
            }

            if (!CanActivateFavorite(relatedFavorite))
            {
                return;
            }

            // In the auto-apply branch, _activeRegion is left unset while the app is in the
            // background with disconnect-on-background enabled and no instrument is connected. The region is then retried from
            // OnHiPropertyChanged once an instrument's State changes and an instrument is
            // connected.
            if (_persistenceManager.GetFavoritesAutoUpdate(_hearingModel.DemoMode))
            {
                if (_notificationCreationManager.IsAppInBackground && _persistenceManager.DisconnectWhenGoingToBackground()
                    && !_hearingModel.CurrentHearingSystem.AnyConnectedHearingInstruments())
                {
                    _connectionManager.ResumeDiscovery();
                }
                else
                {
                    _activeRegion = region;
                    FavoriteRegionEnteredChangeProgram(relatedFavorite);
                }
            }
            else
            {
                // Manual mode marks the region active before asking; if no notification could be
                // created, the dialog is shown instead.
                _activeRegion = region;
                if (!_notificationCreationManager.CreateFavoriteActivationNotification(relatedFavorite))
                {
                    FavoriteRegionEnteredDialog(relatedFavorite);
                }
            }
        }
    }
}
