/*
 * Drives a map screen that shows where hearing instruments were last seen. It tracks whether
 * location is usable, the device position, the map or satellite choice, and the last-seen and
 * address labels. Location-manager and permission events feed it through handlers that are
 * attached when the view is created or appears and removed when it disappears. Permission status
 * flows into UpdateLocationPermissions, which swaps the overlay texts, may start a position fetch
 * and may raise a settings dialog. GPSAvailableOverlay is true when location is usable and false
 * when it is not.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.CommonPermissions;
using Gandalf.Location;
using Gandalf.Location.Legacy;
using Gandalf.ViewModels.UpdatesAndRequests;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Plugin.Geofence;
using CyveZo.App.Model;
using CyveZo.XPlatform.RemoteCommunication.Contracts.Accessory;
using Microsoft.Maui.ApplicationModel;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.ViewModels.Finder;

namespace Gandalf.ViewModels.Favorites
{
    public class MapLocationViewModel : MvxViewModel
    {
        /// <summary>
        /// Supplies the left and right instrument states that GetTimeString uses to pick between
        /// "now" and a marker's stored time.
        /// </summary>
        private readonly IHearingModel _hearingModel;
        protected readonly ILocationManager _locationManager;
        /// <summary>
        /// Starts as true; the first permission check or location event sets the real value.
        /// </summary>
        private bool _gpsAvailableOverlay = true;
        private Position _currentPosition;
        private MapState _mapState;
        /// <summary>
        /// Both font styles are reused every time GetLastSeenLabelText or
        /// UpdateLocationAddressLabel rebuilds a label, so the fonts stay constant across updates.
        /// </summary>
        private FontStyle _locationLastSeenLabelFontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionLeft;
        private FontStyle _locationAddressLabelFontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionCentered;
        public StringsIds SegmentedControlMapLabel { get; } = new StringsIds("FinderMapButtonMap");
        public StringsIds SegmentedControlSatelliteLabel { get; } = new StringsIds("FinderMapButtonSatellite");
        private LabelViewModel _locationLastSeenLabelModel;
        private LabelViewModel _locationAddressLabelModel;
        private SegmentedViewModel _locationSegmentedViewModel;
        private bool _showUserLocation = false;
        private GeofenceCircularRegion _mapTag;
        public ICrossPlatformPermissions CrossPlatformPermissions { get; }
        /// <summary>
        /// Shared by the overlay settings button and both warning dialogs; all of them open the
        /// app's system settings page.
        /// </summary>
        protected readonly IMvxCommand _openAppSettings;
        /// <summary>
        /// Set while the permissions dialog is up and cleared by its close callback, so repeated
        /// calls show at most one dialog.
        /// </summary>
        private bool _showingLocationPermissionsWarning = false;
        /// <summary>
        /// Plain auto-property with no change notification; CheckLocationPermissionsWarning sets
        /// it, and closing the precise-location dialog clears it.
        /// </summary>
        public bool ShowPreciseLocationWarning { get; set; }
        private bool _showingPreciseLocationWarning = false;
        private PelnoDor _segmentedControlColor;
        private PelnoDor _locationAddressLabelBackgroundColor;
        private PelnoDor _segmentedControlBackgroundColor;
        private PelnoDor _mapUserLocationColor;
        /// <summary>
        /// Gates the permission request for an Unknown status, and setting it to true triggers a
        /// fresh permission check.
        /// </summary>
        private bool _canShowLocationPermissions;

        public MapLocationViewModel(IHearingModel hearingModel, ILocationManager locationManager,
            ICrossPlatformPermissions crossPlatformPermissions)
        {
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
            _locationManager = locationManager ?? throw new ArgumentNullException(nameof(locationManager));
            CrossPlatformPermissions =
                crossPlatformPermissions ?? throw new ArgumentNullException(nameof(crossPlatformPermissions));
            _openAppSettings = new MvxCommand(() => { CrossPlatformPermissions.OpenAppSettings(); });

            SegmentedControlColor = SharedThemeManager.LightTheme.BrandAlternate;
            MapUserLocationColor = SharedThemeManager.LightTheme.BrandAlternate;
            LocationLastSeenLabelModel = new LabelViewModel
            {
                Text = new StringsIds(),
                FontStyle = _locationLastSeenLabelFontStyle
            };
            LocationAddressLabelModel = new LabelViewModel
            {
                Text = new StringsIds(),
                FontStyle = _locationAddressLabelFontStyle
            };
            LocationAddressLabelBackgroundColor = SharedThemeManager.LightTheme.BackgroundDialog;
            SegmentedControlBackgroundColor = SharedThemeManager.LightTheme.SliderTrack;
            // Segment order gives index 0 for map and 1 for satellite; the segmented control's
            // SelectedIndexChanged handler passes that index to SelectedSegment.
            LocationSegmentedViewModel = new SegmentedViewModel(new[]
            {
                new SegmentViewModel(SegmentedControlMapLabel),
                new SegmentViewModel(SegmentedControlSatelliteLabel)
            })
            {
                SelectedIndex = 0,
                TintColor = SegmentedControlColor,
                BackColor = SharedThemeManager.LightTheme.Background,
                UseArrow = false,
                Visible = true
            };

            // The overlay starts with the no-GPS texts; UpdateLocationPermissions swaps these same
            // label objects to the permission texts when access is not granted.
            GPSAvailableOverlayTextHeader = new LabelViewModel
            {
                Text = new StringsIds("FavoriteDetailsLocationNoGPS"),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.HeaderCenter
            };
            GPSAvailableOverlayText = new LabelViewModel
            {
                Text = new StringsIds("FavoriteDetailsLocationNoGPSOptions"),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionLeft
            };

            GPSAvailableOverlaySettingsButton = ButtonViewModelFactory.CreateBorderedButton(string.Empty,
                new StringsIds("ErrorGettingGoToSettingsButtonText"), _openAppSettings, ColorStyles.Dark);
        }

        /// <summary>
        /// The permission check is started without being awaited, so its result arrives later
        /// through UpdateLocationPermissions.
        /// </summary>
        public override void ViewCreated()
        {
            base.ViewCreated();
            AttachEventHandlers();
            UpdateLocationPermissionsAsync();
        }

        /// <summary>
        /// Calling AttachEventHandlers again here does not double-subscribe, because it detaches
        /// first; listening starts only when internet and geolocation are both available.
        /// </summary>
        public override void ViewAppearing()
        {
            base.ViewAppearing();
            
            AttachEventHandlers();
            
            if(IsConnected)
                _locationManager.StartListening();
        }

        /// <summary>
        /// Stops listening and unsubscribes, so no handler touches this view model while the view
        /// is hidden.
        /// </summary>
        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            
            _locationManager.StopListening();
            DetachEventHandlers();
        }

        private void AttachEventHandlers()
        {
            // Removing first keeps each handler subscribed exactly once, however often this runs;
            // removing a handler that is not attached has no effect.
            DetachEventHandlers();

            _locationManager.ConnectionChangedChanged += LocationManager_ConnectionChanged;
            _locationManager.LocationChanged += LocationManager_LocationChanged;
            _locationManager.ErrorChanged += LocationManager_OnErrorChanged;
            _locationManager.PositionChanged += LocationManager_PositionChanged;
            CrossPlatformPermissions.OnPermissionChanged += OnPermissionChanged;
            LocationSegmentedViewModel.SelectedIndexChanged += LocationSegmentedViewModel_SelectedIndexChanged;
        }

        private void DetachEventHandlers()
        {
            _locationManager.PositionChanged -= LocationManager_PositionChanged;
            _locationManager.LocationChanged -= LocationManager_LocationChanged;
            _locationManager.ErrorChanged -= LocationManager_OnErrorChanged;
            _locationManager.ConnectionChangedChanged -= LocationManager_ConnectionChanged;
            CrossPlatformPermissions.OnPermissionChanged -= OnPermissionChanged;
            LocationSegmentedViewModel.SelectedIndexChanged -= LocationSegmentedViewModel_SelectedIndexChanged;
        }

        public bool IsConnected => _locationManager.IsInternetConnectedAndGeolocationEnabled;

        /// <summary>
        /// Integer view of MapState for binding. The setter ignores values that MapState does not
        /// define and leaves the current state unchanged.
        /// </summary>
        public int SelectedSegment
        {
            get => (int)MapState;
            set
            {
                if (Enum.IsDefined(typeof(MapState), value))
                {
                    MapState = (MapState)value;
                }
            }
        }
        
        /// <summary>
        /// The permission check runs only when the value actually changes to true. Setting true
        /// twice triggers one check, and setting false triggers none.
        /// </summary>
        public bool CanShowLocationPermissions
        {
            get => _canShowLocationPermissions;
            set
            {
                var updatedBand = SetProperty(ref _canShowLocationPermissions, value);
                if (updatedBand && value)
                {
                    UpdateLocationPermissionsAsync();
                }
            }
        }
        
        public Position CurrentPosition
        {
            get => _currentPosition;
            set => SetProperty(ref _currentPosition, value);
        }

        /// <summary>
        /// SelectedSegment is derived from this value, so its change notice is raised too, but only
        /// when the state really changed.
        /// </summary>
        public MapState MapState
        {
            get => _mapState;
            set
            {
                if (SetProperty(ref _mapState, value))
                {
                    RaisePropertyChanged(nameof(SelectedSegment));
                }
            }
        }

        public virtual bool GPSAvailableOverlay
        {
            get => _gpsAvailableOverlay;
            set => SetProperty(ref _gpsAvailableOverlay, value);
        }

        public LabelViewModel GPSAvailableOverlayTextHeader { get; }
        public LabelViewModel GPSAvailableOverlayText { get; }
        public ButtonViewModel GPSAvailableOverlaySettingsButton { get; }

        public LabelViewModel LocationLastSeenLabelModel
        {
            get => _locationLastSeenLabelModel;
            set => SetProperty(ref _locationLastSeenLabelModel, value);
        }

        public LabelViewModel LocationAddressLabelModel
        {
            get => _locationAddressLabelModel;
            set => SetProperty(ref _locationAddressLabelModel, value);
        }

        public SegmentedViewModel LocationSegmentedViewModel
        {
            get => _locationSegmentedViewModel;
            set => SetProperty(ref _locationSegmentedViewModel, value);
        }

        public virtual bool ShowUserLocation
        {
            get => _showUserLocation;
            set => SetProperty(ref _showUserLocation, value);
        }

        public GeofenceCircularRegion MapTag
        {
            get => _mapTag;
            set => SetProperty(ref _mapTag, value);
        }

        public PelnoDor SegmentedControlColor
        {
            get => _segmentedControlColor;
            set => SetProperty(ref _segmentedControlColor, value);
        }

        public PelnoDor LocationAddressLabelBackgroundColor
        {
            get => _locationAddressLabelBackgroundColor;
            set => SetProperty(ref _locationAddressLabelBackgroundColor, value);
        }

        public PelnoDor SegmentedControlBackgroundColor
        {
            get => _segmentedControlBackgroundColor;
            set => SetProperty(ref _segmentedControlBackgroundColor, value);
        }

        public PelnoDor MapUserLocationColor
        {
            get => _mapUserLocationColor;
            set => SetProperty(ref _mapUserLocationColor, value);
        }

        /// <summary>
        /// Only LocationAlways changes are handled; other permissions leave the overlay as it is.
        /// </summary>
        protected virtual void OnPermissionChanged(object sender, PermissionChangedEventArgs e)
        {
            if (e.PlatformPermission.Permission == GandalfPermissionEnums.LocationAlways)
                UpdateLocationPermissions(e.PlatformPermission);
        }

        /// <summary>
        /// Re-reads connectivity instead of using the new position, so a position event can also
        /// switch the flag off.
        /// </summary>
        protected virtual void LocationManager_PositionChanged(object sender, PositionChangedEventArgs e)
        {
            GPSAvailableOverlay = IsConnected;
        }

        /// <summary>
        /// The position is copied only when the connection is up and the event carries a location;
        /// otherwise CurrentPosition keeps its previous value.
        /// </summary>
        protected virtual void LocationManager_ConnectionChanged(object sender, ConnectivityChangedEventArgs e)
        {
            GPSAvailableOverlay = e.IsConnected;
            if (GPSAvailableOverlay && e.Location != null)
            {
                CurrentPosition = new Position {Latitude = e.Location.Latitude, Longitude = e.Location.Longitude};
            }
        }

        protected virtual void LocationManager_LocationChanged(object sender, LocationChangedEventArgs e)
        {
            GPSAvailableOverlay = (e.Location != null);
        }

        protected virtual void LocationManager_OnErrorChanged(object sender, ErrorChangedEventArgs e)
        {
            GPSAvailableOverlay = false;
        }

        /// <summary>
        /// The sender is assumed to be the segmented control that this handler was attached to.
        /// </summary>
        private void LocationSegmentedViewModel_SelectedIndexChanged(object sender, EventArgs e)
        {
            var model = sender as SegmentedViewModel;
            SelectedSegment = model.SelectedIndex;
        }

        /// <summary>
        /// Sets ShowUserLocation in every case. When connected, it starts listening and sets the
        /// flag true before the await, then resets the flag to false if no position comes back.
        /// When not connected, it clears the position.
        /// </summary>
        public async Task SetCurrentPosition()
        {
            ShowUserLocation = true;

            if (IsConnected)
            {
                _locationManager.StartListening();
                GPSAvailableOverlay = true;
                CurrentPosition = await _locationManager.GetPosAsync();

                if (CurrentPosition == null)
                {
                    GPSAvailableOverlay = false;
                    return;
                }
            }
            else
            {
                GPSAvailableOverlay = false;
                CurrentPosition = null;
            }
        }

        /// <summary>
        /// Treats (0, 0) as an unset location. Because double.Epsilon is the smallest positive
        /// double, the test holds only for coordinates equal to zero: (0.0, 0.0) gives true, while
        /// (0.000001, 0.0) gives false.
        /// </summary>
        public bool IsDefaultLocation(double latitude, double longitude)
        {
            return Math.Abs(latitude - 0.0) < double.Epsilon && Math.Abs(longitude - 0.0) < double.Epsilon;
        }

        /// <summary>
        /// The marker's Title is compared with each side's Side.ToString(). When the matching side
        /// is connected, DateTime.Now is used, so the result falls into the "just now" branch.
        /// Otherwise the marker's PastTime is used. When neither side matches, "now" is used only
        /// if both sides are connected. With no hearing system, PastTime is always used.
        /// </summary>
        public string GetTimeString(HiAnnotationModel pressedMarkerData)
        {
            if (_hearingModel != null && _hearingModel.CurrentHearingSystem != null)
            {
                if (_hearingModel.CurrentHearingSystem.Left != null)
                {
                    if (_hearingModel.CurrentHearingSystem.Left.Side.ToString().Equals(pressedMarkerData.Title))
                    {
                        if (_hearingModel.CurrentHearingSystem.Left.State ==
                            HearingInstrumentState.Connected)
                        {
                            return GetHumanReadableTimeDifferenceFromNow(DateTime.Now);
                        }

                        return GetHumanReadableTimeDifferenceFromNow(pressedMarkerData.PastTime);
                    }
                }

                if (_hearingModel.CurrentHearingSystem.Right != null)
                {
                    if (_hearingModel.CurrentHearingSystem.Right.Side.ToString().Equals(pressedMarkerData.Title))
                    {
                        if (_hearingModel.CurrentHearingSystem.Right.State ==
                            HearingInstrumentState.Connected)
                        {
                            return GetHumanReadableTimeDifferenceFromNow(DateTime.Now);
                        }

                        return GetHumanReadableTimeDifferenceFromNow(pressedMarkerData.PastTime);
                    }
                }

                if (_hearingModel.CurrentHearingSystem.Left != null &&
                    _hearingModel.CurrentHearingSystem.Right != null)
                {
                    var left = _hearingModel.CurrentHearingSystem.Left;
                    var right = _hearingModel.CurrentHearingSystem.Right;

                    if (left.State == HearingInstrumentState.Connected &&
                        right.State == HearingInstrumentState.Connected)
                    {
                        return GetHumanReadableTimeDifferenceFromNow(DateTime.Now);
                    }

                    return GetHumanReadableTimeDifferenceFromNow(pressedMarkerData.PastTime);
                }

                return GetHumanReadableTimeDifferenceFromNow(pressedMarkerData.PastTime);
            }

            return GetHumanReadableTimeDifferenceFromNow(pressedMarkerData.PastTime);
        }

        /// <summary>
        /// Each unit is truncated separately and the largest nonzero one wins. A 45-day gap gives
        /// months = 1 and prints the long date. A 29-day gap gives "29 days". A 90-minute gap gives
        /// hours = 1 and picks the one-hour text. A pastTime in the future makes every count zero
        /// or less and yields the "just now" text.
        /// </summary>
        public string GetHumanReadableTimeDifferenceFromNow(DateTime pastTime)
        {
            string lastSeenString;
            TimeSpan diff = DateTime.Now.Subtract(pastTime);

            // A month is approximated as 30 days, so a 30-day gap already switches to the date
            // form.
            int months = (int)(diff.TotalDays / 30);
            int days = (int)diff.TotalDays;
            int hours = (int)diff.TotalHours;
            int minutes = (int)diff.TotalMinutes;

            if (months > 0)
            {
                lastSeenString = Resources.Strings.FinderLocationLabelOn + " " +
                                 pastTime.ToString("D", CultureInfo.CurrentCulture);
            }
            else if (days > 0)
            {
                lastSeenString = string.Format(days == 1
                    ? Resources.Strings.FinderLocationLabelOneDayAgo
                    : Resources.Strings.FinderLocationLabelDaysAgo, days);
            }
            else if (hours > 0)
            {
                lastSeenString = string.Format(hours == 1
                    ? Resources.Strings.FinderLocationLabelOneHourAgo
                    : Resources.Strings.FinderLocationLabelHoursAgo, hours);
            }
            else if (minutes > 0)
            {
                lastSeenString = string.Format(minutes == 1
                    ? Resources.Strings.FinderLocationLabelOneMinuteAgo
                    : Resources.Strings.FinderLocationLabelMinutesAgo, minutes);
            }
            else
            {
                lastSeenString = Resources.Strings.FinderLocationLabelJustNow;
            }

            return lastSeenString;
        }

        /// <summary>
        /// A Year of 1 is the default DateTime value and is treated as having no stored time, so a
        /// disconnected instrument without a time still shows "just now". The label model is
        /// rebuilt, raising a change notice, and its text is returned.
        /// </summary>
        public StringsIds GetLastSeenLabelText(DateTime pastTime, HearingInstrumentState state)
        {
            var lastSeen = Resources.Strings.FinderLocationLabelJustNow;
            if (state != HearingInstrumentState.Connected && pastTime.Year != 1)
            {
                lastSeen = GetHumanReadableTimeDifferenceFromNow(pastTime);
            }
            else if (state == HearingInstrumentState.Connected)
            {
                lastSeen = Resources.Strings.FinderLocationLabelJustNow;
            }

            LocationLastSeenLabelModel = new LabelViewModel
            {
                Text = new StringsIds("FinderLocationLabelLastSeen") + " " + lastSeen,
                FontStyle = _locationLastSeenLabelFontStyle
            };

            return LocationLastSeenLabelModel.Text;
        }

        /// <summary>
        /// Builds a new label model instead of mutating the old one, so binding sees a property
        /// change.
        /// </summary>
        public void UpdateLocationAddressLabel(StringsIds text)
        {
            LocationAddressLabelModel = new LabelViewModel
            {
                Text = text,
                FontStyle = _locationAddressLabelFontStyle
            };
        }

        protected Task RequestLocationPermissionsAsync()
        {
            return CrossPlatformPermissions.RequestPermissionAsync(GandalfPermissionEnums.LocationAlways);
        }

        /// <summary>
        /// Wraps the checked status in a PlatformPermission so that the startup path and the
        /// permission-changed event both go through UpdateLocationPermissions.
        /// </summary>
        protected async Task UpdateLocationPermissionsAsync()
        {
            var permissionStatus =
                await CrossPlatformPermissions.CheckPermissionStatusAsync(GandalfPermissionEnums.LocationAlways);

            var platformPermission = new PlatformPermission(GandalfPermissionEnums.LocationAlways, permissionStatus);
            UpdateLocationPermissions(platformPermission);
        }

        /// <summary>
        /// Order matters. Without a grant, the permission texts are shown and location is marked
        /// unusable. With a grant but no connection, the no-GPS texts come back and location is
        /// still unusable. Only when both hold does it fetch the position, without awaiting it, and
        /// run the warning check. On this path the warning check always receives Granted.
        /// </summary>
        protected virtual void UpdateLocationPermissions(IPlatformPermission platformPermission)
        {
            if (platformPermission.Status != PermissionStatus.Granted)
            {
                GPSAvailableOverlayTextHeader.Text = new StringsIds("FavoriteDetailsLocationLocationPermissionsHeader");
                GPSAvailableOverlayText.Text = new StringsIds("FavoriteDetailsLocationLocationPermissionsBody");
                GPSAvailableOverlay = false;
                return;
            }

            GPSAvailableOverlayTextHeader.Text = new StringsIds("FavoriteDetailsLocationNoGPS");
            GPSAvailableOverlayText.Text = new StringsIds("FavoriteDetailsLocationNoGPSOptions");

            if (!IsConnected)
            {
                GPSAvailableOverlay = false;
                return;
            }

            GPSAvailableOverlay = true;
            SetCurrentPosition();
            CheckLocationPermissionsWarning(platformPermission.Status);
        }

        /// <summary>
        /// Resets the precise flag first, so it ends true only for Granted. Unknown asks the user
        /// only when CanShowLocationPermissions allows it. Any other status shows the settings
        /// dialog.
        /// </summary>
        protected void CheckLocationPermissionsWarning(PermissionStatus permissionStatus)
        {
            ShowPreciseLocationWarning = false;

            switch (permissionStatus)
            {
                case PermissionStatus.Unknown:
                {
                    if (!CanShowLocationPermissions)
                        return;
                    RequestLocationPermissionsAsync();
                    break;
                }
                case PermissionStatus.Granted:
                {
                    ShowPreciseLocationWarning = true;
                    break;
                }
                default:
                {
                    ShowLocationPermissionsWarning();
                    break;
                }
            }
        }

        /// <summary>
        /// The guard flag is cleared only in the dialog's close callback, so calls made while the
        /// dialog is open return immediately.
        /// </summary>
        protected void ShowLocationPermissionsWarning()
        {
            if (_showingLocationPermissionsWarning)
                return;

            _showingLocationPermissionsWarning = true;

            var buttons = new[]
            {
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("DialogClose")),
                DialogViewModelInitArguments.CreateBoldButton(
                    new StringsIds("ErrorGettingGoToSettingsButtonText"), _openAppSettings)
            };

            DialogViewModel.ShowDialog(
                new StringsIds("FavoriteDetailsLocationLocationPermissionsHeader"),
                new StringsIds("FavoriteDetailsLocationLocationPermissionsBody"),
                buttons,
                float.NaN,
                DialogPlacement.NotSet,
                null,
                false,
                obj => { _showingLocationPermissionsWarning = false; },
                true);
        }

        /// <summary>
        /// Closing this dialog clears both its guard and ShowPreciseLocationWarning, so the warning
        /// does not reappear until a new Granted check sets it again.
        /// </summary>
        protected void ShowPreciseLocationWarningDialog()
        {
            if (_showingPreciseLocationWarning)
                return;

            _showingPreciseLocationWarning = true;

            var buttons = new[]
            {
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("DialogClose")),
                DialogViewModelInitArguments.CreateBoldButton(
                    new StringsIds("ErrorGettingGoToSettingsButtonText"), _openAppSettings)
            };

            DialogViewModel.ShowDialog(
                new StringsIds("FavoriteDetailsLocationLocationPermissionsHeaderPrecise"),
                new StringsIds("FavoriteDetailsLocationPermissionsBodyPrecise"),
                buttons,
                float.NaN,
                DialogPlacement.NotSet,
                null,
                false,
                obj =>
                {
                    _showingPreciseLocationWarning = false;
                    ShowPreciseLocationWarning = false;
                },
                true);
        }
    }
}
