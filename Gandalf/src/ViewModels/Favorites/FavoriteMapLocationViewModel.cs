/*
 * Drives the location part of a favorite's detail screen, where a map switch attaches a geofence
 * region to the favorite or removes it. SetCurrentRegion builds CurrentRegion from the favorite's
 * stored coordinates or from a fresh GPS fix, and position events rebuild it. The MapSwitchState
 * setter reads and writes Favoritemodel.LocationEnabled, mirrors it into DimmMap and may open
 * dialogs whose buttons later call FavoriteKeepRegion, FavoriteDeleteRegion or TransferRegion.
 * StoreCurrentGeoLocation and StartMonitoringRegion then copy CurrentRegion into the favorite and
 * register it with the location manager.
 */
using Gandalf.Location;
using Gandalf.Favorites;
using MvvmCross;
using MvvmCross.Commands;
using Gandalf.Classes;
using CyveZo.App.Model;
using Gandalf.Managers;
using Gandalf.ViewModels.Common;
using System;
using System.Threading.Tasks;
using Plugin.Geofence;
using Persistence;
using Gandalf.Extensions;
using System.Linq;
using CyveZo.App.Common.Logging;
using Gandalf.CommonPermissions;

namespace Gandalf.ViewModels.Favorites
{
	public class FavoriteMapLocationViewModel : MapLocationViewModel
	{
		private readonly IHearingModel _hearingModel;
		private readonly IPersistenceManager _persistenceManager;
		private bool _dimmMap;
		private bool _showUserLocation;
		private GeofenceCircularRegion _currentRegion;

		private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<FavoriteMapLocationViewModel>();

		public FavoriteMapLocationViewModel(ILocationManager locationManager, FavoriteViewModel favoritesViewModel, IHearingModel hearingModel, IPersistenceManager persistenceManager, ICrossPlatformPermissions crossPlatformPermissions)
			: base(hearingModel, locationManager, crossPlatformPermissions)
		{
			Favoritemodel = favoritesViewModel ?? throw new ArgumentNullException(nameof(favoritesViewModel));
			_hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
			_persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));

			// The alert starts hidden; SetAlertView shows or hides it whenever GPSAvailableOverlay
			// is set.
			AlertLabelViewModel = new AlertLabelViewModel()
			{
				Text = new StringsIds(),
				ShowAlertView = false,
				AnimatedAlertViewModel = new AnimatedAlertViewModel() { }
			};
		}

		public override void ViewCreated()
		{
			base.ViewCreated();

			// The dimmed state follows the favorite's stored LocationEnabled flag when the view is
			// created.
			DimmMap = Favoritemodel.LocationEnabled;
		}

		public FavoriteViewModel Favoritemodel { get; set; }

		public bool MapSwitchState
		{
			get => Favoritemodel.LocationEnabled;
			set
			{
				if (value != Favoritemodel.LocationEnabled)
				{
					// A change is refused while either side's MixInState is not None. Raising
					// PropertyChanged without storing the value makes the bound switch reread the
					// old state and snap back. The dialog body depends on whether a call is
					// active.
					if (_hearingModel.CurrentHearingSystem.Left.MixInState != HIMixInState.None || _hearingModel.CurrentHearingSystem.Right.MixInState != HIMixInState.None)
					{
						RaisePropertyChanged(() => MapSwitchState);

						var callManager = Mvx.IoCProvider.GetSingleton<ICallManager>();

						DialogViewModel.ShowDialog(new StringsIds("FavoriteDetailsLocationNotAvailableTitle"),
							callManager.IsInCall ? new StringsIds("FavoriteDetailsLocationNotAvailablePhoneCallBody") : new StringsIds("FavoriteDetailsLocationNotAvailableAudioStreamingBody"),
							dPlacement: DialogPlacement.NotSet,
							uitestid: UITestIDs.DialogBoxFavoriteNotAvailable);

						return;
					}
				}

				if (value)
				{
					// The auto-change question appears only while the persisted flag is unset. The
					// flag is written right after ShowDialog is called, whichever button is later
					// chosen.
					if (!_persistenceManager.GetUserSettingAsBool("settings.auto.program.change.dialog.shown"))
					{
						var yesButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("FavoriteDetailsButtonOK"), new MvxCommand(() =>
						{
							FavoritesAutoUpdate = true;
						}));

						var noButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("FavoriteDetailsButtonCancel"), new MvxCommand(() =>
						{
							FavoritesAutoUpdate = false;
						}));

						DialogViewModel.ShowDialog(new StringsIds("FavoriteDetailsLocationQueryAutoChangeHeader"), new StringsIds("FavoriteDetailsLocationQueryAutoChange"), new[]{noButton, yesButton},
						   uitestid: UITestIDs.DialogBoxFavoriteAutoChange);

						_persistenceManager.SetUserSetting("settings.auto.program.change.dialog.shown", true);
					}

					// Without a stored position, the code looks for another favorite already
					// placed near CurrentRegion.
					if (!HasPosition)
					{
						Favorite occupyingFavorite = null;
						var favoriteManager = Mvx.IoCProvider.GetSingleton<IFavoriteManager>();

						// Reads CurrentRegion, so the check is skipped until SetCurrentRegion has set it.
						if (favoriteManager.Favorites.Any() && CurrentRegion != null)
						{
							var favoriteLocation = new Location.LocationCoordinate
							{
								Longitude = CurrentRegion.Longitude,
								Latitude = CurrentRegion.Latitude
							};

							// The favorite being edited is skipped by Id, and the first favorite
							// found within range stops the search.
							foreach (var favorite in favoriteManager.Favorites.Where(f => f.Id != Favoritemodel.Id))
							{
								var favMarkerLocation = new Location.LocationCoordinate
								{
									Longitude = favorite.Longitude,
									Latitude = favorite.Latitude
								};

								// The comparison is strict. Example: a favorite 120 m away counts
								// as occupying, one exactly 150 m away does not.
								if (Distance.BetweenTwoLocationsInMeters(favMarkerLocation, favoriteLocation) < 150)
								{
									occupyingFavorite = favorite;
									break;
								}
							}
						}

						// OK hands the place over by clearing the other favorite's location.
						// Cancel calls FavoriteKeepRegion(false), which re-enters this setter
						// through the off branch. The setter does not wait for the answer, so
						// LocationEnabled is already true below.
						if (occupyingFavorite != null)
						{
							var yesButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("FavoriteDetailsButtonOK"), new MvxCommand(() =>
							{
								TransferRegion(occupyingFavorite);
							}));

							var noButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("FavoriteDetailsButtonCancel"), new MvxCommand(() =>
							{
								FavoriteKeepRegion(false);
							}));

							DialogViewModel.ShowDialog(new StringsIds("FavoriteDetailsLocationPlaceTakenHeader"), new StringsIds("FavoriteDetailsLocationPlaceTakenOption"), new[] { yesButton, noButton }, uitestid: UITestIDs.DialogBoxFavoriteLocationNotAvailable);
						}
					}
					else
					{
						// With a stored position, the existing region is put on the map tag.
						MapTag = CurrentRegion;
					}

					// The precise-location warning is only considered when IsIOS_14_OrAbove or
					// IsAndroid_12_OrAbove holds and the granted accuracy is reduced.
					if (H.Mobile.Platform.IsIOS_14_OrAbove || H.Mobile.Platform.IsAndroid_12_OrAbove)
					{
						if (this.ShowPreciseLocationWarning &&
						   this.CrossPlatformPermissions.Accuracy == LocationAccuracy.ReducedAccuracy)
						{
							ShowPreciseLocationWarningDialog();
						}
					}
				}
				else
				{
					if (!HasPosition)
					{
						MapTag = null;
					}
					else
					{
						// Switching off a favorite that has a position needs confirmation. The
						// return leaves LocationEnabled unchanged until FavoriteDeleteRegion runs;
						// Cancel sets the switch back to true.
						var yesButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("FavoriteDetailsButtonOK"), new MvxCommand(FavoriteDeleteRegion));

						var noButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("FavoriteDetailsButtonCancel"), new MvxCommand(() =>
						{
							FavoriteKeepRegion(true);
						}));

						DialogViewModel.ShowDialog(new StringsIds("FavoriteDetailsLocationDeleteLocationHeader"), new StringsIds("FavoriteDetailsLocationDeleteLocation"), new[] { yesButton, noButton }, uitestid: UITestIDs.DialogBoxAreYouSure);
						return;
					}

					// Only the off path without a stored position reaches this point, so listening
					// restarts to obtain a new fix.
					_locationManager.StartListening();
				}

				// The value is committed to the favorite and DimmMap is mirrored from it. Both
				// properties are then raised so the switch and the add/remove label refresh.
				Favoritemodel.LocationEnabled = value;
				DimmMap = Favoritemodel.LocationEnabled;
				ShowUserLocation = true;
				RaisePropertyChanged(() => MapSwitchState);
				RaisePropertyChanged(() => LocationSectionText);
			}
		}

		public bool DimmMap
		{
			get => _dimmMap;
			private set => SetProperty(ref _dimmMap, value);
		}

		public override bool ShowUserLocation
		{
			get => _showUserLocation;
			set
			{
				// The value is masked by !HasPosition. Example: for a favorite with a stored
				// position, assigning true still stores false.
				value &= !HasPosition;
				SetProperty(ref _showUserLocation, value);
			}
		}

		#region Alert Highlight Views

		public AlertLabelViewModel AlertLabelViewModel { get; }

		public void SetAlertView(bool status)
		{
			AlertLabelViewModel.ShowAlertView = status;

			RaisePropertyChanged(nameof(AlertLabelViewModel));
		}

		#endregion

		/// <summary>
		/// A new label is built on each read. It shows the remove text while the switch is on and
		/// the add text while it is off.
		/// </summary>
		public LabelViewModel LocationSectionText
		{
			get
			{
				if (MapSwitchState)
				{
					return new LabelViewModel
					{
						Text = new StringsIds("FavoriteDetailsLabelRemoveLocation"),
						FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionLeft
					};
				}
				else
				{
					return new LabelViewModel
					{
						Text = new StringsIds("FavoriteDetailsLabelAddLocation"),
						FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionLeft
					};
				}
			}
		}

		/// <summary>
		/// Besides updating the base flag, the alert view is shown or hidden to match it.
		/// </summary>
		public override bool GPSAvailableOverlay
		{
			get => base.GPSAvailableOverlay;
			set
			{
				base.GPSAvailableOverlay = value;
				SetAlertView(value);
			}
		}

		public GeofenceCircularRegion CurrentRegion
		{
			get => _currentRegion;
			set => SetProperty(ref _currentRegion, value);
		}

		/// <summary>
		/// The assignment goes through the MapSwitchState setter, so a true value can open the
		/// auto-change, place-taken or precise-location dialogs.
		/// </summary>
		public void InitSwitch()
		{
			// HINT: Map switch is only set to on when the favorite has a real location (real Latitude, Longitude)
			// or the map was dimmed during last detailsview dislapse (after returning from the controlscreen) by the user
			MapSwitchState = HasPosition || DimmMap;
		}

		public void StoreCurrentGeoLocation()
		{
			// The favorite is left unchanged when the switch is off or no region has been built
			// yet.
			if (MapSwitchState && CurrentRegion != null)
			{
				Favoritemodel.MapState = MapState;
				Favoritemodel.Longitude = CurrentRegion.Longitude;
				Favoritemodel.Latitude = CurrentRegion.Latitude;
			}
		}

		public void StartMonitoringRegion(Favorite favorite)
		{
			if (MapSwitchState && CurrentRegion != null)
			{
				// The region takes the favorite's Id as a string, which is the key
				// FavoriteDeleteRegion and TransferRegion pass to StopMonitoring.
				CurrentRegion.Id = favorite.Id.ToString();
				_locationManager.StartMonitoringRegion(CurrentRegion);
			}
		}
		
		public bool HasPosition
		{
			get { return Favoritemodel.Model.HasPosition; }
		}

		/// <summary>
		/// Listening starts first, but only when there is no stored position and
		/// GPSAvailableOverlay is set. After the permission update, GPSAvailableOverlay is read
		/// again before a region is built. A null position leaves CurrentRegion unchanged.
		/// </summary>
		public async Task SetCurrentRegion()
		{
			Logger.Trace("StartListening");

			if (!HasPosition && GPSAvailableOverlay)
			{
				_locationManager.StartListening();
			}

			ShowUserLocation = true;

			await UpdateLocationPermissionsAsync();

			if (GPSAvailableOverlay)
			{
				if (HasPosition)
				{
					CurrentRegion = _locationManager.CreateGeoFenceregion(Favoritemodel.Id, Favoritemodel.Latitude, Favoritemodel.Longitude);
				}
				else
				{
					var position = await _locationManager.GetPosAsync();

					if (position != null)
					{
						CurrentRegion = _locationManager.CreateGeoFenceregion(Favoritemodel.Id, position.Latitude, position.Longitude);
					}
				}
			}
		}

		/// <summary>
		/// The setting is read and written separately for demo mode and normal mode, keyed by
		/// _hearingModel.DemoMode.
		/// </summary>
		public bool FavoritesAutoUpdate
		{
			get 
            {
                return _persistenceManager.GetFavoritesAutoUpdate(_hearingModel.DemoMode);
            }
			set
            {
                _persistenceManager.SetFavoritesAutoUpdate(value, _hearingModel.DemoMode);
			}
		}

		#region Map functions

		/// <summary>
		/// The value is assigned through the setter and then raised again, so the view rereads the
		/// switch even when the setter returned early.
		/// </summary>
		private void FavoriteKeepRegion(bool value)
		{
			MapSwitchState = value;
			RaisePropertyChanged(() => MapSwitchState);
		}

		/// <summary>
		/// This clears the stored coordinates and the map tag, stops the geofence by the favorite's
		/// Id string and turns location off. The state is written directly, bypassing the
		/// MapSwitchState setter.
		/// </summary>
		private void FavoriteDeleteRegion()
		{
			Favoritemodel.Longitude = 0;
			Favoritemodel.Latitude = 0;
			MapTag = null;
			_locationManager.StopMonitoring(Favoritemodel.Id.ToString());
			Favoritemodel.LocationEnabled = false;
			DimmMap = Favoritemodel.LocationEnabled;
			ShowUserLocation = !Favoritemodel.LocationEnabled;
			RaisePropertyChanged(() => MapSwitchState);
		}

		/// <summary>
		/// The occupying favorite loses its geofence and coordinates and is saved through
		/// FavoriteManager. The favorite being edited keeps the LocationEnabled value the setter
		/// already gave it.
		/// </summary>
		private void TransferRegion(Favorite occupyingFavorite)
		{
			_locationManager.StopMonitoring(occupyingFavorite.Id.ToString());

			occupyingFavorite.Longitude = 0;
			occupyingFavorite.Latitude = 0;
			occupyingFavorite.LocationEnabled = false;

			var favoriteManager = Mvx.IoCProvider.GetSingleton<Gandalf.Favorites.FavoriteManager>();
			favoriteManager.UpdateFavorite(occupyingFavorite);
		}

		#endregion

		#region Eventhandler

		protected override void LocationManager_PositionChanged(object sender, PositionChangedEventArgs e)
		{
			base.LocationManager_PositionChanged(sender, e);
			// While connected, each position event rebuilds the region and stops listening, so one
			// fix is taken per StartListening.
			if (IsConnected)
			{
				CurrentRegion = _locationManager.CreateGeoFenceregion(Favoritemodel.Id, e.Position.Latitude, e.Position.Longitude);
				_locationManager.StopListening();
			}
		}

		protected override void LocationManager_ConnectionChanged(object sender, ConnectivityChangedEventArgs e)
		{
			base.LocationManager_ConnectionChanged(sender, e);
			// A connectivity change restarts listening whenever GPSAvailableOverlay is set.
			if (GPSAvailableOverlay)
			{
				_locationManager.StartListening();
			}
		}

		#endregion
	}
}
