/*
 * Backs the finder map: it extends the shared map location view model and holds details of the
 * pressed marker. It subscribes to app state changes so that location permissions are refreshed
 * whenever the app becomes active again. The subscription is added on creation and appearance and
 * removed on disappearance and destruction. HiAnnotationModel carries the data and fixed theme
 * colors of one map marker.
 */
using CyveZo.App.Model.Managers;
using System;
using Gandalf.UI.Navigation;
using Gandalf.Classes;
using MvvmCross.Commands;
using CyveZo.App.Model;
using Gandalf.Location;
using Gandalf.ViewModels.Common;
using Gandalf.CommonPermissions;

namespace Gandalf.ViewModels.Finder
{
	public class FinderMapViewModel : Gandalf.ViewModels.Favorites.MapLocationViewModel
	{
		private readonly IAppStateManager _appStateManager;
		private HiAnnotationModel _pressedMarkerData;

		public FinderMapViewModel(
			IHearingModel hearingModel,
			ILocationManager locationManager,
			ICrossPlatformPermissions crossPlatformPermissions,
			IAppStateManager appStateManager)
			: base(hearingModel, locationManager, crossPlatformPermissions)
		{
			_appStateManager = appStateManager ?? throw new ArgumentNullException(nameof(appStateManager));
		}

		public override void ViewCreated()
		{
			// The subscription is made before base.ViewCreated runs.
			_appStateManager.AppStateChanged += AppStateManagerOnAppStateChanged;

			base.ViewCreated();

			if (H.Mobile.Platform.IsIOS_14_OrAbove || H.Mobile.Platform.IsAndroid_12_OrAbove)
			{
				if (this.ShowPreciseLocationWarning &&
				   this.CrossPlatformPermissions.Accuracy == LocationAccuracy.ReducedAccuracy)
				{
					ShowPreciseLocationWarningDialog();
				}
			}
		}

		public override void ViewDestroy(bool viewFinishing = true)
		{
			base.ViewDestroy(viewFinishing);

			_appStateManager.AppStateChanged -= AppStateManagerOnAppStateChanged;
		}

		public override void ViewAppeared()
		{
			base.ViewAppeared();

			// Removing the handler before adding it keeps exactly one subscription, even when
			// ViewCreated and ViewAppeared both run.
			_appStateManager.AppStateChanged -= AppStateManagerOnAppStateChanged;
			_appStateManager.AppStateChanged += AppStateManagerOnAppStateChanged;
		}

		public override void ViewDisappeared()
		{
			// While the view is hidden, app state changes are ignored until ViewAppeared
			// subscribes again.
			_appStateManager.AppStateChanged -= AppStateManagerOnAppStateChanged;
		}

		private void AppStateManagerOnAppStateChanged(object sender, AppStateChangedEventArgs e)
		{
			// Only a change into the active state triggers a refresh. The returned task is not
			// awaited.
			if (e.IsAppActiveChanged && e.New.IsAppActive)
			{
				UpdateLocationPermissionsAsync();
			}
		}

		public HiAnnotationModel PressedMarkerData
		{
			get => _pressedMarkerData;
			set
			{
				// The value must not be null, because PastTime is read right away to fill both
				// time strings.
				_pressedMarkerData = value;

				ReadableTimeString = GetHumanReadableTimeDifferenceFromNow(_pressedMarkerData.PastTime);
				ReadableNewTimeString = GetTimeString(_pressedMarkerData);
			}
		}

		public string ReadableTimeString { get; set; }

		public string ReadableNewTimeString { get; set; }

		protected override void UpdateLocationPermissions(IPlatformPermission platformPermission)
		{
			base.UpdateLocationPermissions(platformPermission);
			// After the base update, the permission status decides whether the location warning is
			// shown.
			CheckLocationPermissionsWarning(platformPermission.Status);
		}
	}


	/// <summary>
	/// Colors are fixed theme values; the Selected variants give a selected marker a Brand
	/// background with Background-colored icon text and border.
	/// </summary>
	public class HiAnnotationModel
	{
		public StringsIds Title { get; set; }

		public FontStyle TitleFontStyle => SharedThemeManager.LightTheme.FontStyles.Button1;

		public string Icon { get; set; }

		public Location.Legacy.Position Location { get; set; }

		public DateTime PastTime { get; set; }

		public bool IsSelected { get; set; }

		public PelnoDor IconTextColor => SharedThemeManager.LightTheme.Element;

		public PelnoDor BorderColor => SharedThemeManager.LightTheme.Divider;

		public PelnoDor BackgroundColor => SharedThemeManager.LightTheme.BackgroundDialog;

		public PelnoDor SelectedIconTextColor => SharedThemeManager.LightTheme.Background;

		public PelnoDor SelectedBorderColor => SharedThemeManager.LightTheme.Background;

		public PelnoDor SelectedBackgroundColor => SharedThemeManager.LightTheme.Brand;
	}
}
