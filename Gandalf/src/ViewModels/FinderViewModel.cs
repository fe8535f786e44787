/*
 * Runs the find-my-hearing-aids screen: it follows the left and right instruments of the current
 * hearing system, keeps a list of map markers for them, and leads the user through a short chain
 * of start-up dialogs. ViewCreated and ViewAppearing subscribe to app-state, hearing-system and
 * demo-mode changes. AttachToHearingSystem hooks each instrument's PropertyChanged, and location
 * or state changes then trigger AnnotationForHearingInstrumentAsync. That method uses
 * GetHiLocation and IsNearbyAnnotation to decide where the markers go. After a one-second delay
 * ViewCreated calls ShowDialogs, which leads to CheckLocationAndNetwork and then
 * CheckLocationPermissions, which hands the permission step to the map view model. Helper methods
 * convert the fixed 750 m map span into degrees of latitude and longitude.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Cross.Helpers;
using Gandalf.Cross.Services;
using Gandalf.Cross.Services.Alert;
using Gandalf.Cross.ViewModel;
using Gandalf.Extensions;
using Gandalf.Helpers;
using Gandalf.Helpers.Interfaces;
using Gandalf.Interop;
using Gandalf.Location;
using Gandalf.Location.Legacy;
using Gandalf.Location.ReAccessor;
using Gandalf.Managers.Interfaces;
using Gandalf.Managers.LocationPermissionsManager;
using Gandalf.Mappers.TextStyleMappers;
using Gandalf.Services;
using Gandalf.Services.Interfaces;
using Gandalf.Services.Permissions;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Binding;
using Gandalf.ViewModels.Common.Factories;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.ViewModels.Finder;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Maui.Devices;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Persistence;
using CyveZo.App.Accessory;
using CyveZo.App.BLE;
using CyveZo.App.Common;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.Managers;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf;
using CyveZo.App.Tracking.Gandalf.Events;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.XPlatformAPI;
using CyveZo.XPlatformAPI.Ble;
using CyveZo.XPlatformAPI.Contracts;
using Resources;
using RSException;
using Strings = Resources.Strings;

namespace Gandalf.ViewModels
{
  /// <summary>
  /// Holds two child view models, for signal strength and the map, created in the constructor and
  /// registered with AddSubviewModel. Its own state is the attached hearing system and the marker
  /// list built from it.
  /// </summary>
  public class FinderViewModel : MvxSubviewModel
  {
    /// <summary>
    /// Raised from HiPropertyChanged when either instrument reports a new last known location or
    /// state, before the marker list is rebuilt.
    /// </summary>
    public event EventHandler LastKnownPositionWasUpdated;
    public const int NumberOfDegressInCircle = 360;
    /// <summary>
    /// The map spans are in meters; LongitudeSpanAsDegrees and LatitudeSpanAsDegrees turn them into
    /// degrees.
    /// </summary>
    public const double LongitudeSpanMeters = 750.0;
    public const double LatitudeSpanMeters = 750.0;
    /// <summary>
    /// LatitudeCircumference scales this equatorial figure by the cosine of the latitude; the next
    /// constant, pole to pole, is used for latitude spans.
    /// </summary>
    public const int EarthLongitudeCircumferenceMeters = 40075160;
    public const int EarthLatitudeCircumferenceMeters = 40008000;
    /// <summary>
    /// Marker icon names; the combined "both" marker reuses the left icon.
    /// </summary>
    public const string LeftHiIcon = "con_hearingaid_left_s";
    public const string RightHiIcon = "con_hearingaid_right_s";

    #region Properties

    public RSSIViewModel RViewModel { get => _rViewModel; set => SetProperty(ref _rViewModel, value); }

    public FinderMapViewModel FinderMapModel { get => _finderMapModel; set => SetProperty(ref _finderMapModel, value); }

    public HeaderViewModel Header { get; set; }

    public IHearingModel HearingModel { get; private set; }

    public IHearingInstrument HiLeft { get; set; }

    public IHearingInstrument HiRight { get; set; }

    public StringsIds ScreenTitle { get => _screenTitle; set => SetProperty(ref _screenTitle, value); }

    public FontStyle TitleFontStyle { get; set; } = SharedThemeManager.LightTheme.FontStyles.Title;

    public bool LocationIsAccurateEnough { get; private set; }

    public string FirstTimeAlertTitle { get; set; } = Strings.FinderInfoTitleHaveLost;

    public string FirstTimeAlertMessage { get; set; } = Strings.FinderInfoMessageHaveLost;

    public string FirstTimeAlertButtonOk { get; set; } = Strings.FinderInfoHaveLostButtonOK;

    public StringsIds AnnotationTitleBoth { get; set; } = new("FinderAnnotationLabelBoth");

    public StringsIds AnnotationTitleLeft { get; set; } = new("FinderAnnotationLabelLeft");

    public StringsIds AnnotationTitleRight { get; set; } = new("FinderAnnotationLabelRight");

    /// <summary>
    /// Rebuilt from scratch by AnnotationForHearingInstrumentAsync: it is cleared, then filled with
    /// zero, one or two markers.
    /// </summary>
    public ObservableCollection<HiAnnotationModel> HiMapAnnotationList { get; set; } = new();

    /// <summary>
    /// Read from the helper on each access; DemoModeHelper_IsInDemoModeChanged raises the change
    /// notification so bindings read it again.
    /// </summary>
    public bool IsInDemoMode => DemoModeHelper.IsInDemoMode;
    #endregion

    #region Constructor

    /// <summary>
    /// Builds both child view models over the same hearing model, then the header. ScreenTitle must
    /// be set before CreateHeader, which receives it. The constructor ends by reporting navigation
    /// to the finder view to the tracker.
    /// </summary>
    public FinderViewModel(IHearingModel hearingModel, IPersistenceManager persistenceManager,
      ILocationManager locationManager, ICrossPlatformPermissions crossPlatformPermissions,
      ILocationPermissionsManager locationPermissionsManager, ITracker tracker, IMvxNavigationService navigationService, IAppStateManager appStateManager)
    {
      _persistenceManager = persistenceManager;
      _locationManager = locationManager;
      _locationPermissionsManager = locationPermissionsManager;
      _tracker = tracker;
      _navigationService = navigationService;
      _appStateManager = appStateManager;
      HearingModel = hearingModel;
      RViewModel = new RSSIViewModel(HearingModel);
      AddSubviewModel(RViewModel);

      FinderMapModel =
        new FinderMapViewModel(HearingModel, _locationManager, crossPlatformPermissions, _appStateManager);
      AddSubviewModel(FinderMapModel);

      ScreenTitle = new StringsIds("FinderHeaderTitle");

      // Setup Header
      var cancelButtonCommand = CreateCancelButton();
      // Close Button
      cancelButtonCommand.HorizontalAlignment = Alignment.Right;
      Header = HeaderViewModelFactory.CreateHeader(ScreenTitle, ColorStyles.Light);
      Header.ButtonList.Add(cancelButtonCommand);

      // Fire-and-forget: the constructor does not await this. _hearingSystem is still null here;
      // it is read once the phone's position has come, by when the view has attached it.
      AnnotationForHearingInstrumentAsync();
      _tracker.NavigationEvent().NavigatedTo(ViewType.Finder);
    }

    /// <summary>
    /// Subscribes handlers each time the view appears; ViewDisappeared removes them, so the screen
    /// reacts to hearing-system and app-state changes only while it is visible.
    /// </summary>
    public override void ViewAppearing()
    {
      base.ViewAppearing();

      AttachEventHandlers();
    }

    public override void ViewDisappeared()
    {
      base.ViewDisappeared();
      DetachEventHandlers();
    }
    private void AttachEventHandlers()
    {
      // Detaching first keeps subscriptions from doubling. ViewCreated has already added the same
      // handlers, and removing a handler that was never added does nothing.
      DetachEventHandlers();
      _appStateManager.AppStateChanged += OnAppStateManagerOnAppStateChanged;
      AttachToHearingSystem(HearingModel.CurrentHearingSystem);
      if (HearingModel is not null)
      {
        HearingModel.CurrentHearingSystemChanged += CurrentHearingSystemChanged;
      }
      DemoModeHelper.IsInDemoModeChanged += DemoModeHelper_IsInDemoModeChanged;
    }

    private void DetachEventHandlers()
    {
      _appStateManager.AppStateChanged -= OnAppStateManagerOnAppStateChanged;

      // Removes the instrument handlers from the cached system and from the model's current one,
      // which are normally the same; the second removal is harmless. DetachFromHearingSystem also
      // clears _hearingSystem.
      DetachFromHearingSystem(_hearingSystem);
      if (HearingModel is not null)
      {
        HearingModel.CurrentHearingSystemChanged -= CurrentHearingSystemChanged;

        DetachFromHearingSystem(HearingModel.CurrentHearingSystem);
      }
      DemoModeHelper.IsInDemoModeChanged -= DemoModeHelper_IsInDemoModeChanged;
    }

    /// <summary>
    /// Runs once when the view is created. It subscribes the handlers (ViewAppearing later replaces
    /// them rather than adding a second copy), suppresses the location-permissions badge, and
    /// starts the dialog chain one second later.
    /// </summary>
    public override async void ViewCreated()
    {
      _appStateManager.AppStateChanged += OnAppStateManagerOnAppStateChanged;
      base.ViewCreated();
      _locationPermissionsManager.IgnoreBadge = true;

      AttachToHearingSystem(HearingModel.CurrentHearingSystem);
      HearingModel.CurrentHearingSystemChanged += CurrentHearingSystemChanged;
      DemoModeHelper.IsInDemoModeChanged += DemoModeHelper_IsInDemoModeChanged;
      RaisePropertyChanged(nameof(IsInDemoMode));
      await Task.Delay(1000).ContinueWith(task =>
      {
        ShowDialogs();
      });
    }

    /// <summary>
    /// Only the app-state subscription is removed here; the other handlers are removed by
    /// ViewDisappeared through DetachEventHandlers.
    /// </summary>
    public override void ViewDestroy(bool viewFinishing = true)
    {
      base.ViewDestroy(viewFinishing);
      _appStateManager.AppStateChanged -= OnAppStateManagerOnAppStateChanged;

    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Moves the instrument PropertyChanged handlers from the previous system to the new one; both
    /// helpers accept null.
    /// </summary>
    private void CurrentHearingSystemChanged(IHearingSystem oldHearingSystem, IHearingSystem newHearingSystem)
    {
      DetachFromHearingSystem(oldHearingSystem);
      AttachToHearingSystem(newHearingSystem);
    }

    /// <summary>
    /// Starts the dialog chain. On iOS with disconnect-on-background enabled, it asks about that
    /// setting every time, whatever the stored flag says. Otherwise it shows the lost-hearing-aids
    /// dialog only while the stored setting is false. Every path ends in CheckLocationAndNetwork,
    /// either directly or from the callback passed to ShowDialog.
    /// </summary>
    public void ShowDialogs()
    {
      if (DeviceInfo.Current.Platform == DevicePlatform.iOS &&
        Mvx.IoCProvider.Resolve<IConnectionManagerConfiguration>().DisconnectWhenGoingToBackground)
      {
        // Disable turns the setting off through DisableOptimizeConnection; the bold button only
        // records the KeepIt decision. Neither button continues the chain itself; that is left to
        // the callback passed to ShowDialog.
        var buttonViewModels = new[]
        {
          DialogViewModelInitArguments.CreateDefaultButton(
            new StringsIds("FinderInfoMFiOptimizedDisableButtonText"), new MvxCommand(DisableOptimizeConnection)),
          DialogViewModelInitArguments.CreateBoldButton(new StringsIds("FinderInfoMFiOptimizedEnableButtonText"),
            new MvxCommand(() =>
              {
                _tracker.FinderEvent().FindMyHearingAidsDecision("KeepIt");
              }))
        };
        DialogViewModel.ShowDialog(new StringsIds("FinderInfoMFiOptimizedOnTitle"),
          new StringsIds("FinderInfoMFiOptimizedOnBody"), buttonViewModels,
          float.NaN, DialogPlacement.NotSet, null, false, obj =>
          {
            // clear the alert for the next time.
            _persistenceManager.SetUserSetting("settings.finder.first.time.dialog.shown", true);
            CheckLocationAndNetwork();

          }, true, GNOrientation.Horizontal, UITestIDs.DialogBoxMFiOptimizeNotification);
      }
      else
      {
        // Records the decision as NA whenever the iOS question is not asked.
        _tracker.FinderEvent().FindMyHearingAidsDecision("NA");
        // show the dialog if necessary
        var isFirstTime = _persistenceManager.GetUserSettingAsBool("settings.finder.first.time.dialog.shown");
        // A true setting means the dialog has already been shown once, so the chain goes straight
        // to the location and network check.
        if (isFirstTime)
        {
          CheckLocationAndNetwork();
        }
        else
        {
          var buttonViewModels = new[]
          {
            DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("FinderInfoHaveLostButtonOK"))
          };
          DialogViewModel.ShowDialog(new StringsIds("FinderInfoTitleHaveLost"),
            new StringsIds("FinderInfoMessageHaveLostShort"), buttonViewModels,
            float.NaN, DialogPlacement.NotSet, null, false, obj =>
            {
              // clear the alert for the next time.
              _persistenceManager.SetUserSetting("settings.finder.first.time.dialog.shown", true);
              CheckLocationAndNetwork();

            }, true, GNOrientation.Horizontal, UITestIDs.DialogBoxHiLost);
        }
      }
    }

    /// <summary>
    /// If geolocation is off or the network monitor reports no network, a dialog comes first.
    /// Either way the chain ends in CheckLocationPermissions, so permissions are checked even if
    /// the user closes the dialog without enabling anything.
    /// </summary>
    private void CheckLocationAndNetwork()
    {
      var networkMonitor = Mvx.IoCProvider.GetSingleton<INetworkMonitor>();
      if (!_locationManager.IsGeolocationEnabled || networkMonitor.IsNetworkAvailable == false)
      {
        DialogViewModel.ShowDialog(new StringsIds("FavoriteDetailsLocationNoGPS"),
          new StringsIds("EnableLocationAndNetwork"),
          float.NaN, DialogPlacement.NotSet, null, false, obj =>
          {
            CheckLocationPermissions();

          }, true, null, GNOrientation.Horizontal, UITestIDs.DialogBoxCheckLocationAndNetwork);
        // Returning here stops CheckLocationPermissions from running twice, once now and once from
        // the dialog callback.
        return;
      }
      CheckLocationPermissions();
    }

    /// <summary>
    /// Only sets a flag on the map view model; showing the permission request is left to
    /// FinderMapViewModel.
    /// </summary>
    private void CheckLocationPermissions()
    {
      FinderMapModel.CanShowLocationPermissions = true;
    }

    /// <summary>
    /// Changes the shared connection configuration taken from the IoC container, so every user of
    /// that singleton sees the change, and records the Disable decision.
    /// </summary>
    private void DisableOptimizeConnection()
    {
      Mvx.IoCProvider.GetSingleton<CyveZo.App.Model.IConnectionManagerConfiguration>().DisconnectWhenGoingToBackground = false;
      _tracker.FinderEvent().FindMyHearingAidsDecision("Disable");
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// A null newHearingSystem clears HiLeft and HiRight; otherwise both of its sides are assumed
    /// non-null. It swaps HiLeft and HiRight and then raises every property so bindings re-read them.
    /// </summary>
    private void AttachToHearingSystem(IHearingSystem newHearingSystem)
    {
      _hearingSystem = newHearingSystem;
      HiLeft = _hearingSystem?.Left;
      HiRight = _hearingSystem?.Right;
      if (_hearingSystem is not null)
      {
        // Both instruments share HiPropertyChanged. DetachFromHearingSystem removes it from the
        // Left and Right of whatever system it is given.
        HiLeft.PropertyChanged += HiPropertyChanged;
        HiRight.PropertyChanged += HiPropertyChanged;
      }
      this.RaiseAllPropertiesChanged();
    }

    private void DetachFromHearingSystem(IHearingSystem oldHearingSystem)
    {
      if (oldHearingSystem is null)
      {
        return;
      }
      oldHearingSystem.Left.PropertyChanged -= HiPropertyChanged;
      oldHearingSystem.Right.PropertyChanged -= HiPropertyChanged;
      // After any detach _hearingSystem stays null until the next attach, and during that time
      // AnnotationForHearingInstrumentAsync ends with an empty list.
      _hearingSystem = null;
    }

    /// <summary>
    /// Acts only when the sender is an instrument and only for the two properties that move a
    /// marker: the location, matched by string, and the state.
    /// </summary>
    private void HiPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (sender is not IHearingInstrument)
      {
        return;
      }
      if (e.PropertyName == "LastKnownLocation" || e.PropertyName == nameof(IHearingInstrument.State))
      {
        // Update last known position
        LastKnownPositionWasUpdated.Raise(this, EventArgs.Empty);
        // Not awaited; the rebuild runs asynchronously and this handler returns at once.
        AnnotationForHearingInstrumentAsync();
      }
    }

    private void DemoModeHelper_IsInDemoModeChanged(object sender, EventArgs e)
    {
      RaisePropertyChanged(nameof(IsInDemoMode));
    }

    /// <summary>
    /// Rebuilds markers only when the app becomes active; going inactive and other state changes
    /// leave the list as it is.
    /// </summary>
    private void OnAppStateManagerOnAppStateChanged(object sender, AppStateChangedEventArgs e)
    {
      if (e.IsAppActiveChanged)
      {
        if (e.New.IsAppActive)
        {
          AnnotationForHearingInstrumentAsync();
        }
      }
    }

    /// <summary>
    /// Length of the parallel at the given latitude in degrees, found as the equatorial
    /// circumference times cos(latitude). At 60 degrees the cosine is 0.5, which gives 20,037,580
    /// m.
    /// </summary>
    public double LatitudeCircumference(double latitudeForCoordinate)
    {
      return EarthLongitudeCircumferenceMeters * Math.Cos(latitudeForCoordinate * Math.PI / 180.0);
    }

    /// <summary>
    /// Degrees of longitude that cover 750 m at the given latitude. At the equator
    /// 750*360/40,075,160 is about 0.00674 degrees; at 60 degrees it doubles to about 0.01347. Near
    /// the poles the divisor approaches zero and the result grows without bound.
    /// </summary>
    public double LongitudeSpanAsDegrees(double latitudeForCoordinate)
    {
      return LongitudeSpanMeters * NumberOfDegressInCircle / LatitudeCircumference(latitudeForCoordinate);
    }

    /// <summary>
    /// Returns the measurement of a span of latitude comprised of a specified number of meters.
    /// </summary>
    /// <returns>The latitude span in degrees.</returns>
    public double LatitudeSpanAsDegrees()
    {
      // 750*360/40,008,000 is about 0.00675 degrees, the same at every latitude.
      return LatitudeSpanMeters * NumberOfDegressInCircle / EarthLatitudeCircumferenceMeters;
    }

    /// <summary>
    ///  The last know position of the paired hearing instrument can differ drastically from the position of the other paired hearing instrument which results in an inaccurate
    ///  last known position.  If hi1 does not have a last known position then attempt to use the last
    ///  known position of hi2 if it has a recent enough last known position.  If the last known position
    ///  of hi2 is too old then there is no use attempting to upate hi1's last known position.
    /// </summary>
    public void AttemptLocationCorrection(IHearingInstrument hi)
    {
      // Only binaural systems have a paired instrument to borrow a location from; any other
      // configuration leaves hi unchanged.
      if (HearingModel.CurrentHearingSystem.Configuration != HearingSystemConfiguration.Binaural)
      {
        return;
      }
      // Picks the other side: a left hi pairs with HiRight, any other side with HiLeft.
      var pairedHi = HiLeft;
      if (hi.Side == HearingInstrumentSide.Left)
      {
        pairedHi = HiRight;
      }
      // Copies only when the two timestamps are less than 10 seconds apart in either direction.
      // Timestamps 3 s and 9 s past the minute differ by 6 s, so the pair's coordinates replace
      // hi's; a 15 s gap leaves hi as it is. Timestamps are not copied, and hi's LastKnownLocation
      // is changed in place.
      if (Math.Abs((hi.LastKnownLocation.Timestamp - pairedHi.LastKnownLocation.Timestamp).TotalSeconds) < 10)
      {
        // safe to update the hi location
        hi.LastKnownLocation.Latitude = pairedHi.LastKnownLocation.Latitude;
        hi.LastKnownLocation.Longitude = pairedHi.LastKnownLocation.Longitude;
      }
    }

    /// <summary>
    /// True only when both instruments exist and both report Connected; a missing side counts as
    /// not connected.
    /// </summary>
    public bool AreBothSidesConnected()
    {
      if (HiLeft is null || HiRight is null)
      {
        return false;
      }
      if (HiLeft.State == HearingInstrumentState.Connected && HiRight.State == HearingInstrumentState.Connected)
      {
        return true;
      }
      return false;
    }
    /// <summary>
    /// The command closes this view model through the navigation service and can always execute.
    /// The constructor later overwrites the Left alignment set here with Right.
    /// </summary>
    public ToolbarButtonViewModel CreateCancelButton()
    {
      var retValue = new SimplePageButtonCommand(
      async (m) =>
      {
        await _navigationService.Close(this);
      },
      (m) =>
      {
        return true;
      }
        );

      var backButton = new ToolbarButtonViewModel
      {
        // BackButton
        ButtonType = ToolbarButtonType.Cancel,
        // Command
        Click = retValue,
        HorizontalAlignment = Alignment.Left,
        Label = null,
        Icon = new IconViewModel
        {
          IconName = "icon_close_m",
          NormalColor = SharedThemeManager.LightTheme.Element
        },
        IconHorizontalAlignment = Alignment.Left
      };
      return backButton;
    }

    /// <summary>
    /// Rebuilds HiMapAnnotationList from the phone's position and both instruments, and does
    /// nothing at all when HearingModel is null. The list is cleared only after the position has
    /// been awaited, so the old markers stay visible during the lookup. Demo and live modes differ
    /// in how they merge the two sides into one marker.
    /// </summary>
    private async Task AnnotationForHearingInstrumentAsync()
    {
      if (HearingModel != null)
      {
        // Demo mode needs a real phone position: a null position, or one the map model calls
        // default, ends with an empty list.
        if (HearingModel.DemoMode)
        {
          var currentLocation = await _locationManager.GetPosAsync();
          HiMapAnnotationList.Clear();
          if (_hearingSystem == null)
          {
            return;
          }
          if (currentLocation == null)
          {
            Logger.Trace("User location is nil. No annotations will be added to finder map !!!");
            return;
          }
          var hiLeftPosition = GetHiLocation(HiLeft, currentLocation);
          var hiRightPosition = GetHiLocation(HiRight, currentLocation);

          if (FinderMapModel.IsDefaultLocation(currentLocation.Latitude, currentLocation.Longitude))
          {
            Logger.Trace("User location latitude and longitude are 0. No annotations will be added to finder map !!!");
            return;
          }

          // When both sides are connected, one combined marker goes at the phone's position.
          // Otherwise each side whose State converts to a positive integer gets its own marker at
          // the location GetHiLocation found for it.
          if (AreBothSidesConnected())
          {
            HiMapAnnotationList.Add(new HiAnnotationModel
            {
              Title = AnnotationTitleBoth,
              Icon = LeftHiIcon,
              Location = currentLocation,
              PastTime = DateTime.Now
            });
          }
          else
          {
            if ((int)HiLeft.State > 0)
            {
              HiMapAnnotationList.Add(new HiAnnotationModel
              {
                Title = AnnotationTitleLeft,
                Icon = LeftHiIcon,
                Location = hiLeftPosition,
                PastTime = HiLeft.State == HearingInstrumentState.Connected
                  ? DateTime.Now
                  : _hearingSystem.Left.LastKnownLocation.Timestamp.DateTime
              });
            }

            if ((int)HiRight.State > 0)
            {
              HiMapAnnotationList.Add(new HiAnnotationModel
              {
                Title = AnnotationTitleRight,
                Icon = RightHiIcon,
                Location = hiRightPosition,
                PastTime = HiRight.State == HearingInstrumentState.Connected
                  ? DateTime.Now
                  : _hearingSystem.Right.LastKnownLocation.Timestamp.DateTime
              });
            }
          }
        }
        else
        {
          // Live mode: unlike demo mode, a null phone position is allowed here, and GetHiLocation
          // then gives no position for a connected side.
          var currentLocation = await _locationManager.GetPosAsync();
          HiMapAnnotationList.Clear();
          if (_hearingSystem is null)
          {
            return;
          }
          var hiLeftPosition = GetHiLocation(HiLeft, currentLocation);
          var hiRightPosition = GetHiLocation(HiRight, currentLocation);

          // With both positions known, a combined marker is shown only when both sides are
          // connected and within NearbyDistance. Two connected sides both get the phone's
          // position, so their distance is zero and this branch is taken.
          if (hiLeftPosition != null && hiRightPosition != null)
          {
            if (AreBothSidesConnected() && IsNearbyAnnotation(hiLeftPosition, hiRightPosition))
            {
              HiMapAnnotationList.Add(new HiAnnotationModel
              {
                Title = AnnotationTitleBoth,
                Icon = LeftHiIcon,
                Location = currentLocation,
                PastTime = DateTime.Now
              });
            }
            else
            {
              // If the two positions are still within NearbyDistance, the left one is moved
              // 0.00002 degrees north and east so the two markers do not sit on the same spot.
              if (IsNearbyAnnotation(hiLeftPosition, hiRightPosition))
              {
                hiLeftPosition.Latitude = hiLeftPosition.Latitude + 0.00002;
                hiLeftPosition.Longitude = hiLeftPosition.Longitude + 0.00002;
              }

              // Each marker gets a new Position holding copied coordinates. PastTime is the
              // current time for a connected side and the instrument's last-known timestamp
              // otherwise.
              HiMapAnnotationList.Add(new HiAnnotationModel
              {
                Title = AnnotationTitleLeft,
                Icon = LeftHiIcon,
                Location = new Position
                {
                  Latitude = hiLeftPosition.Latitude,
                  Longitude = hiLeftPosition.Longitude
                },
                PastTime = HiLeft.State == HearingInstrumentState.Connected
                  ? DateTime.Now
                  : _hearingSystem.Left.LastKnownLocation.Timestamp.DateTime
              });

              HiMapAnnotationList.Add(new HiAnnotationModel
              {
                Title = AnnotationTitleRight,
                Icon = RightHiIcon,
                Location = new Position
                {
                  Latitude = hiRightPosition.Latitude,
                  Longitude = hiRightPosition.Longitude
                },
                PastTime = HiRight.State == HearingInstrumentState.Connected
                  ? DateTime.Now
                  : _hearingSystem.Right.LastKnownLocation.Timestamp.DateTime
              });
            }
          }
          else if (hiLeftPosition != null)
          {
            // Only one side has a position, for example when the other is not configured, or is
            // connected while the phone position is missing or default; only that side gets a
            // marker.
            HiMapAnnotationList.Add(new HiAnnotationModel
            {
              Title = AnnotationTitleLeft,
              Icon = LeftHiIcon,
              Location = new Position
              {
                Latitude = hiLeftPosition.Latitude,
                Longitude = hiLeftPosition.Longitude
              },
              PastTime = HiLeft.State == HearingInstrumentState.Connected
                ? DateTime.Now
                : _hearingSystem.Left.LastKnownLocation.Timestamp.DateTime
            });
          }
          else if (hiRightPosition != null)
          {
            HiMapAnnotationList.Add(new HiAnnotationModel
            {
              Title = AnnotationTitleRight,
              Icon = RightHiIcon,
              Location = new Position
              {
                Latitude = hiRightPosition.Latitude,
                Longitude = hiRightPosition.Longitude
              },
              PastTime = HiRight.State == HearingInstrumentState.Connected
                ? DateTime.Now
                : _hearingSystem.Right.LastKnownLocation.Timestamp.DateTime
            });
          }
        }
      }
    }

    /// <summary>
    /// Returns null for a missing or NotConfigured instrument. A connected instrument gets the
    /// phone's position, unless that is null or default, which also gives null. Any other state
    /// gets a new Position copied from the last known location. A default last known location first
    /// goes through AttemptLocationCorrection, which may overwrite it from the paired side, so the
    /// copy includes any correction.
    /// </summary>
    private Position GetHiLocation(IHearingInstrument hearingInstrument, Position currentLocation)
    {
      Position position = null;
      if (hearingInstrument == null || hearingInstrument.State == HearingInstrumentState.NotConfigured)
      {
        return null;
      }
      if (hearingInstrument.State == HearingInstrumentState.Connected)
      {
        if (currentLocation != null && !FinderMapModel.IsDefaultLocation(currentLocation.Latitude, currentLocation.Longitude))
        {
          position = currentLocation;
        }
      }
      else
      {
        if (FinderMapModel.IsDefaultLocation(hearingInstrument.LastKnownLocation.Latitude,
            hearingInstrument.LastKnownLocation.Longitude))
        {
          AttemptLocationCorrection(hearingInstrument);
        }
        position = new Position
        {
          Latitude = hearingInstrument.LastKnownLocation.Latitude,
          Longitude = hearingInstrument.LastKnownLocation.Longitude
        };
      }
      return position != null ? position : null;
    }

    /// <summary>
    /// Needs both positions. The check against NearbyDistance (2) is inclusive, so a DistanceTo
    /// result of exactly 2 counts as nearby.
    /// </summary>
    public bool IsNearbyAnnotation(Position hiLeftPosition, Position hiRightPosition)
    {
      if (hiLeftPosition == null || hiRightPosition == null)
      {
        return false;
      }
      return hiLeftPosition.DistanceTo(hiRightPosition) <= NearbyDistance;
    }

    #endregion

    #region Attributes

    /// <summary>
    /// Threshold for IsNearbyAnnotation, in the unit Position.DistanceTo returns.
    /// </summary>
    public const float NearbyDistance = 2;
    private RSSIViewModel _rViewModel;
    private FinderMapViewModel _finderMapModel;
    /// <summary>
    /// The hearing system whose instruments currently have HiPropertyChanged attached.
    /// AttachToHearingSystem sets it, DetachFromHearingSystem clears it, and the marker rebuild
    /// checks it.
    /// </summary>
    private IHearingSystem _hearingSystem;
    private StringsIds _screenTitle;
    private readonly IPersistenceManager _persistenceManager;
    private readonly ILocationManager _locationManager;
    private readonly ILocationPermissionsManager _locationPermissionsManager;
    private readonly IMvxNavigationService _navigationService;
    private readonly IAppStateManager _appStateManager;
    private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<FinderViewModel>();
    private readonly CyveZo.App.Tracking.ITracker _tracker;

    #endregion
  }
}
