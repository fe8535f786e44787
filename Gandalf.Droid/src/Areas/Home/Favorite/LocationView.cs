/*
 * Shows a Google map for a favorite's location section and keeps it in step with a bound
 * SectionLocationViewModel. After inflation it caches its child views, asks the map fragment for
 * the map asynchronously, and binds either now or once a data context arrives. Bound setters such
 * as CurrentLocation, SetAnnotation, IsMapDimmed, MapSelectedState and ConnectionProblems each
 * redraw part of the view, and they can fire before the map exists. For that reason the map-ready
 * callback centres the camera and redraws again. Pulsing ground-overlay circles mark the location
 * when no pin is set, and an address box shows the reverse-geocoded location or raw coordinates.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Locations;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Shared.ViewControls.MapControl;
using Gandalf.Droid.Utils;
using Gandalf.ViewModels.Favorites;
using MvvmCross.Plugin.Visibility;
using Plugin.Geofence;
using CyveZo.App.Common.Logging;
using Android.Animation;
using Android.Graphics.Drawables;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.ViewControls.SegmentedControl;
using MvvmCross.Binding.BindingContext;
using Math = System.Math;

namespace Gandalf.Droid.Areas.Home.Favorite
{
    /// <summary>
    /// Registers the Java class name so layout XML can inflate this view under that name; the
    /// constructors do no setup of their own, and the view is wired up in OnFinishInflate.
    /// </summary>
    [Register("favorite.details.LocationView")]
    public class LocationView : GNRelativeLayout<SectionLocationViewModel>
    {
        /// <summary>
        /// Holds the negation of the bound GPSAvailableOverlay value; while true, GetGoogleMaps
        /// does nothing and the connection panel replaces the map content.
        /// </summary>
        private bool _connectionProblems;
        /// <summary>
        /// True between the GetMapAsync call and the map-ready callback, so repeated GetGoogleMaps
        /// calls don't request the map twice.
        /// </summary>
        private bool _gettingMap;
        /// <summary>
        /// Holds the negation of the value pushed into IsMapDimmed; the marker, circle and address
        /// logic all read it through the property.
        /// </summary>
        private bool _isMapDimmed;
        
        //Android primitives
        private ScrollView _scrollContentContainer;
        
        private ImageView _helperArrowImage;
        private TextView _helperText;
        private TextView _locationAddress;
        private FrameLayout _locationAddressContainer;
        private View _helperBg;
        
        private SegmentedControl _segmentedControl;
        
        /// <summary>
        /// Options for the three pulse circles are built once, on first use, from the location
        /// current at that moment; the overlays made from them are moved to the current location
        /// after every add.
        /// </summary>
        private GroundOverlayOptions _innerCircleOptions;
        private GroundOverlay _innerCircle;
        private GroundOverlayOptions _centralCircleOptions;
        private GroundOverlay _centralCircle;
        private GroundOverlayOptions _outerCircleOptions;
        private GroundOverlay _outerCircle;
        /// <summary>
        /// The marker is replaced on each annotation redraw, and the old one is removed first, so
        /// only one pin stays on the map.
        /// </summary>
        private MarkerOptions _markerOptions;
        private Marker _marker;

        private LabelControl _locationToggleLabel;
        
        private LabelControl _connectionHeader;
        private LinearLayout _connectionContainer;
        private LabelControl _connectionText;
        private ButtonControl _connectionSettingsButton;
        
        //maps and location primitives
        private GoogleMap _map;
        /// <summary>
        /// Last camera position seen by the CameraMove handler; it stays null until the camera
        /// first moves, and until then animation ticks fall back to DefaultZoom.
        /// </summary>
        private CameraPosition _currentPosition;
        private const int DefaultZoom = 16;
        /// <summary>
        /// Null here means no camera centring, no circles and no address; a null _setAnnotation
        /// means no pin, with circles shown instead.
        /// </summary>
        private GeofenceCircularRegion _currentLocation;
        private GeofenceCircularRegion _setAnnotation;
        private Switch _locationSwitch;
        private MapFragment _mapFragment;
        
        /// <summary>
        /// 0 selects the normal map type and 1 the satellite type; any other value is stored
        /// without effect.
        /// </summary>
        private int _mapSelectedState;
        /// <summary>
        /// Running pulse animators; they are non-null only between AddCircleToMap and
        /// RemoveCircleFromMap, which unhooks and disposes them.
        /// </summary>
        private ValueAnimator _outerAnimation;
        private ValueAnimator _innerAnimation;
        
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<LocationView>();
        
        public LocationView(Context context) : base(context)
        {
            Initialize();
        }

        public LocationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public LocationView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            // Child lookups must come first, because BindView and the setters it triggers
            // dereference these fields.
            GetChildViews();

            // With a data context already present, bind at once; otherwise DelayBind runs BindView
            // when the context arrives.
            if (DataContext != null)
            {
                BindView();
                return;
            }
            
            this.DelayBind(BindView);
        }

        /// <summary>
        /// Caches child views, styles the address box and, when the host is an Activity, finds the
        /// map fragment and starts fetching the map. This runs before binding, so
        /// _connectionProblems is still false and the fetch is not skipped.
        /// </summary>
        private void GetChildViews()
        {
            _scrollContentContainer = FindViewById<ScrollView>(Resource.Id.mapContentContainer);
            _locationToggleLabel = FindViewById<LabelControl>(Resource.Id.locationToggleLabel);
            _helperArrowImage = FindViewById<ImageView>(Resource.Id.helperArrowImage);
            _locationAddress = FindViewById<TextView>(Resource.Id.locationAddress);
            _locationAddressContainer = FindViewById<FrameLayout>(Resource.Id.locationAddressContainer);
            _locationSwitch = FindViewById<Switch>(Resource.Id.locationSwitch);
            _locationSwitch.TintDefaultColors();
            
            _helperText = FindViewById<TextView>(Resource.Id.helperText);
            _helperBg = FindViewById(Resource.Id.bg);
            _connectionHeader = FindViewById<LabelControl>(Resource.Id.mapsConnectionHeader);
            _connectionText = FindViewById<LabelControl>(Resource.Id.mapsConnectionText);
            _connectionSettingsButton = FindViewById<ButtonControl>(Resource.Id.mapsConnectionButton);
            _connectionContainer = FindViewById<LinearLayout>(Resource.Id.mapsConnectionContainer);
            _segmentedControl = FindViewById<SegmentedControl>(Resource.Id.changeMapTypeControl);
            
            // The layout's background must be a GradientDrawable; it is recoloured in place with a
            // 1 dp stroke rather than swapped for a new shape.
            var drawable = _locationAddressContainer.Background as GradientDrawable;
            drawable.SetColor(SharedThemeManager.LightTheme.Background2.ToDroidColor().ToArgb());
            drawable.SetStroke(Context.GetPxValue(1), SharedThemeManager.LightTheme.Background3.ToDroidColor().ToArgb());            
            _locationAddressContainer.Background = drawable;
            
            _locationAddress.SetTextStyle(SharedThemeManager.LightTheme.FontStyles.CaptionCentered);
            
            // The fragment is found through the Activity's fragment manager; with any other
            // Context, _mapFragment stays null and no map is requested here.
            if (Context is Activity activity)
            {
                _mapFragment = activity.FragmentManager.FindFragmentById<MapFragment>(Resource.Id.map);
                GetGoogleMaps();
            }
        }

        /// <summary>
        /// Connects view properties to the view model. Apply pushes the current values right away,
        /// so every setter it reaches has to cope with _map still being null.
        /// </summary>
        private void BindView()
        {
            // Guards against DelayBind calling back while DataContext is null; nothing is bound in
            // that case.
            if (DataContext == null)
                return;

            var set = this.CreateBindingSet<LocationView, SectionLocationViewModel>();
            
            set.Bind(this).For(x => x.CurrentLocation).To(vm => vm.FavoriteMapLocationViewModel.CurrentRegion);
            // DimmMap passes through MvxInvertedVisibilityValueConverter, and the IsMapDimmed
            // setter then negates the converted value once more.
            set.Bind(this).For(x => x.IsMapDimmed).To(vm => vm.FavoriteMapLocationViewModel.DimmMap)
                .WithConversion<MvxInvertedVisibilityValueConverter>();
            set.Bind(this).For(x => x.SetAnnotation).To(vm => vm.FavoriteMapLocationViewModel.MapTag);
            set.Bind(_locationToggleLabel).To(vm => vm.ToggleLocationLabel);
            // Two-way, so toggling the switch writes MapSwitchState back to the view model; the
            // switch is enabled only while GPSAvailableOverlay is true.
            set.Bind(_locationSwitch).For(x => x.Checked).To(vm => vm.FavoriteMapLocationViewModel.MapSwitchState).TwoWay();
            set.Bind(_locationSwitch).For(x => x.Enabled).To(vm => vm.FavoriteMapLocationViewModel.GPSAvailableOverlay);
            // The helper arrow, text and background become visible together, all driven by the
            // same DimmMap value.
            set.Bind(_helperArrowImage).For("Visible").To(vm => vm.FavoriteMapLocationViewModel.DimmMap)
                .WithConversion<MvxVisibilityValueConverter>();
            set.Bind(_helperText).For("Visible").To(vm => vm.FavoriteMapLocationViewModel.DimmMap)
                .WithConversion<MvxVisibilityValueConverter>();
            set.Bind(_helperBg).For("Visible").To(vm => vm.FavoriteMapLocationViewModel.DimmMap)
                .WithConversion<MvxVisibilityValueConverter>();
            
            set.Bind(_segmentedControl)
                .To(vm => vm.FavoriteMapLocationViewModel.LocationSegmentedViewModel);
            // Unlike the helper views, the segmented control's visibility binds DimmMap with no
            // converter.
            set.Bind(_segmentedControl).For("Visible")
                .To(vm => vm.FavoriteMapLocationViewModel.DimmMap);
            
            set.Bind(this).For(v => v.MapSelectedState).To(vm => vm.FavoriteMapLocationViewModel.SelectedSegment);
            
            //connection views
            set.Bind(_connectionHeader).To(vm => vm.FavoriteMapLocationViewModel.GPSAvailableOverlayTextHeader);
            set.Bind(_connectionText).To(vm => vm.FavoriteMapLocationViewModel.GPSAvailableOverlayText);
            set.Bind(_connectionSettingsButton).To(vm => vm.FavoriteMapLocationViewModel.GPSAvailableOverlaySettingsButton);
            // The ConnectionProblems setter negates this value, so a true GPSAvailableOverlay
            // shows the map and a false one shows the connection panel.
            set.Bind(this).For(x => x.ConnectionProblems).To(vm => vm.FavoriteMapLocationViewModel.GPSAvailableOverlay);
                
            set.Apply();
        }
       
        /// <summary>
        /// Switches the map type at once when the map exists; before the map is ready the value is
        /// only stored.
        /// </summary>
        public int MapSelectedState
        {
            get => _mapSelectedState;
            set
            {
                _mapSelectedState = value;
                if (_mapSelectedState == 0)
                {
                    ShowNormalMapType();
                }
                else if (_mapSelectedState == 1)
                {
                    ShowSatelliteMapType();
                    
                }
            }
        }

        /// <summary>
        /// Stores the inverse of the bound value, then immediately swaps between the connection
        /// panel and the map content.
        /// </summary>
        public bool ConnectionProblems
        {
            get => _connectionProblems;
            set
            {
                _connectionProblems = !value;
                ShowConnectionProblems();
            }
        }

        /// <summary>
        /// Stores the inverse of the incoming value, then redraws the circles or pin and the
        /// address box.
        /// </summary>
        public bool IsMapDimmed
        {
            get => _isMapDimmed;
            set
            {
                _isMapDimmed = !value;
                UpdateMapView();
            }
        }

        /// <summary>
        /// A null region is stored but leaves the camera, circles and address as they were; a
        /// non-null region centres the camera and then redraws.
        /// </summary>
        public GeofenceCircularRegion CurrentLocation
        {
            get => _currentLocation;
            set
            {
                _currentLocation = value;
                if (_currentLocation == null)
                    return;

                UpdateMapsCameraPosition();
                UpdateMapView();
            }
        }

        /// <summary>
        /// Any change redraws, including null: a region shows the pin and drops the circles, while
        /// null drops the pin.
        /// </summary>
        public GeofenceCircularRegion SetAnnotation
        {
            get => _setAnnotation;
            set
            {
                _setAnnotation = value;
                UpdateMarkerAndMyLocationVisibility();
            }
        }
        
        /// <summary>
        /// Re-enabling the view fetches the map again and the region on a worker thread. The region
        /// is awaited before the switch is initialised and the view redrawn.
        /// </summary>
        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                base.Enabled = value;
                if (value)
                {
                    // The refresh is not awaited; only a faulted task is observed, and its
                    // exception is logged.
                    RefreshMapFragments().ContinueWith(t => logger.Error(t.Exception, "Problems refreshing map."), TaskContinuationOptions.OnlyOnFaulted);
                }
            }
        }
        
        private async Task RefreshMapFragments()
        {
            GetGoogleMaps();
            // SetCurrentRegion runs on a pool thread; after the await, InitSwitch and the redraw
            // continue on the synchronization context captured when the refresh began.
            await Task.Run(async () => { await ViewModel.FavoriteMapLocationViewModel.SetCurrentRegion(); });
            ViewModel.FavoriteMapLocationViewModel.InitSwitch();
            UpdateMapView();
        }

        /// <summary>
        /// Requests the map at most once. While a request is pending or the map exists, it only
        /// re-centres the camera, and while _connectionProblems is set it returns without doing
        /// anything.
        /// </summary>
        private void GetGoogleMaps()
        {
            if (_connectionProblems)
            {
                return;
            }
            if (_map != null || _gettingMap)
            {
                UpdateMapsCameraPosition();
                return;
            }

            // The callback completes the setup that needs the map: it clears the pending flag,
            // turns off the built-in controls and tracks camera moves. It then repeats the
            // centring and redraw for state that bindings set earlier.
            var mapReadyCallback = new GNOnMapReady();
            mapReadyCallback.MapReady += (sender, args) =>
            {
                _gettingMap = false;
                _map = mapReadyCallback.Map;
                _map.UiSettings.ZoomControlsEnabled = false;
                _map.UiSettings.CompassEnabled = false;
                _map.UiSettings.MyLocationButtonEnabled = false;
                _map.UiSettings.MapToolbarEnabled = false;            
                
                // listen for camera move to get scale for annotation animation
                _map.CameraMove += CameraMoved;
                UpdateMapsCameraPosition();
                UpdateMapView();
            };
            
            // Set before the request so that any GetGoogleMaps call in the meantime takes the
            // early-return branch.
            _gettingMap = true;
            _mapFragment.GetMapAsync(mapReadyCallback);
        }

        /// <summary>
        /// Keeps the latest camera position, whose zoom the animators read so that circle sizes
        /// follow the map scale.
        /// </summary>
        private void CameraMoved(object sender, EventArgs e)
        {
            _currentPosition = (sender as GoogleMap)?.CameraPosition;
        }

        /// <summary>
        /// Moves the camera without animation to the current region at zoom 16; it returns without
        /// a region, and the move is skipped while the map is null.
        /// </summary>
        private void UpdateMapsCameraPosition()
        {
            if (CurrentLocation == null)
            {
                return;
            }

            var latLng = new LatLng(CurrentLocation.Latitude, CurrentLocation.Longitude);
            var builder = CameraPosition.InvokeBuilder();
            builder.Target(latLng);
            builder.Zoom(DefaultZoom);
            var cameraPosition = builder.Build();
            var cameraUpdate = CameraUpdateFactory.NewCameraPosition(cameraPosition);
            _map?.MoveCamera(cameraUpdate);
        }
        
        /// <summary>
        /// Redraws the overlays, then starts the address lookup; DoShowLocationAddrees is async
        /// void, so this returns before the geocoder answers and that method handles its own
        /// errors.
        /// </summary>
        private void UpdateMapView()
        {
            UpdateMarkerAndMyLocationVisibility();
            DoShowLocationAddrees();
        }

        /// <summary>
        /// A saved place (SetAnnotation) shows a pin and removes the pulsing location circles.
        /// Without one, the pin is removed and circles are drawn only when the map is not dimmed
        /// and a location exists. Each call with an annotation replaces the previous pin.
        /// </summary>
        private void UpdateMarkerAndMyLocationVisibility()
        {
            if (SetAnnotation == null)
            {
                _marker?.Remove();
                // AddCircleToMap clears earlier circles itself, so repeated redraws don't stack
                // overlays.
                if (!IsMapDimmed && CurrentLocation != null)
                {
                    AddCircleToMap();
                }
            }
            else
            {
                RemoveCircleFromMap();
                
                // Circles are cleared even without a map; the pin waits for the map-ready
                // callback, whose UpdateMapView calls this method again.
                if (_map == null)
                    return;

                _markerOptions = new MarkerOptions();
                _markerOptions.SetPosition(new LatLng(SetAnnotation.Latitude, SetAnnotation.Longitude));
                _markerOptions.SetIcon(GetGnMarker());
                _marker?.Remove();
                _marker = _map.AddMarker(_markerOptions);
            }
        }

        /// <summary>
        /// The pin icon is the pinMap drawable tinted with the theme's BrandAlternate colour,
        /// converted to a bitmap descriptor.
        /// </summary>
        private BitmapDescriptor GetGnMarker()
        {
            var d = TintHelper.TintBitMapFromDrawableRes(Resources, Resource.Drawable.pinMap, SharedThemeManager.LightTheme.BrandAlternate);
            return BitmapDescriptorFactory.FromBitmap(d);
        }

        /// <summary>
        /// Being async void, this can't be awaited by callers, so every exception is caught and
        /// logged here. Dimming hides the address box at once, and with no location the text is
        /// cleared while the box's visibility is left alone.
        /// </summary>
        private async void DoShowLocationAddrees()
        {
            if (IsMapDimmed)
                _locationAddressContainer.Visibility = ViewStates.Gone;
            
            try
            {
                if (IsMapDimmed || CurrentLocation == null)
                {
                    _locationAddress.Text = string.Empty;
                    return;
                }

                var geocoder = new Geocoder(Context);
                // Asks for at most one address for the current coordinates.
                var result = await geocoder.GetFromLocationAsync(CurrentLocation.Latitude, CurrentLocation.Longitude, 1);
                // No match leaves the previous text and box visibility unchanged.
                if (result == null || !result.Any())
                    return;
                
                _locationAddress.Text = GetAddressFromLocation(result);
                _locationAddressContainer.Visibility = ViewStates.Visible;
            }
            catch (Exception e)
            {
                // On failure the box still shows the coordinates as comma-separated numbers. The
                // location and dim state are checked again here because they may have changed
                // during the await.
                logger.Error(e, "Problems showing location address.");
                if (CurrentLocation != null && !IsMapDimmed)
                {
                    _locationAddress.Text = $"{CurrentLocation.Longitude},  {CurrentLocation.Latitude}";
                    _locationAddressContainer.Visibility = ViewStates.Visible;
                }
            }
        }
        
        /// <summary>
        /// Exactly one of the connection panel and the scrollable map content is visible after each
        /// call.
        /// </summary>
        private void ShowConnectionProblems()
        {
            if (_connectionProblems)
            {
                _connectionContainer.Visibility = ViewStates.Visible;
                _scrollContentContainer.Visibility = ViewStates.Gone;
            }
            else
            {
                _connectionContainer.Visibility = ViewStates.Gone;
                _scrollContentContainer.Visibility = ViewStates.Visible;
            }
        }
        
        /// <summary>
        /// The caller guarantees at least one result. The first address line is used only when
        /// MaxAddressLineIndex is 0 or above. The output looks like "line, postcode locality", and
        /// each part is skipped when blank.
        /// </summary>
        private string GetAddressFromLocation(System.Collections.Generic.IList<Address> result)
        {
            var address = result[0];
            // For example, line "A", postcode "P" and locality "C" give "A, P C"; with no postcode
            // and no locality the result is "A, ".
            var location = address.MaxAddressLineIndex >= 0 ? address.GetAddressLine(0) + ", " : string.Empty;
            if (!string.IsNullOrWhiteSpace(address.PostalCode))
            {
                location += $"{address.PostalCode} ";
            }
            if (!string.IsNullOrWhiteSpace(address.Locality))
            {
                location += $"{address.Locality}";
            }
            return location;
        }
        
        /// <summary>
        /// Returns without a map or when the type already matches, so the map type is only set when
        /// it actually changes.
        /// </summary>
        private void ShowNormalMapType()
        {
            if (_map == null || _map.MapType == GoogleMap.MapTypeNormal)
                return;
            
            _map.MapType = GoogleMap.MapTypeNormal;
        }
        
        /// <summary>
        /// Same guards as ShowNormalMapType, applied to the satellite type.
        /// </summary>
        private void ShowSatelliteMapType()
        {
            if (_map == null || _map.MapType == GoogleMap.MapTypeSatellite)
                return;
            
            _map.MapType = GoogleMap.MapTypeSatellite;
        }
        
        /// <summary>
        /// Draws three concentric overlays at the current location and starts their pulse
        /// animations. Callers must ensure CurrentLocation is not null, because the option builders
        /// and the LatLng below read it.
        /// </summary>
        private void AddCircleToMap()
        {
            // Clearing first disposes the old animators and overlays, so each call leaves at most
            // one set of circles.
            RemoveCircleFromMap();
            
            if (_map == null)
                return;
            
            _outerCircle= _map.AddGroundOverlay(GetOuterCircleOptions());
            _centralCircle= _map.AddGroundOverlay(GetCentralCircleOptions());
            _innerCircle = _map.AddGroundOverlay(GetInnerCircleOptions());
            
            // The cached options keep the first location they saw, so each overlay is moved to the
            // current one explicitly.
            var latLng = new LatLng(CurrentLocation.Latitude, CurrentLocation.Longitude);
            _outerCircle.Position = latLng;
            _centralCircle.Position = latLng;
            _innerCircle.Position = latLng;
            
            // Until the animators' first ticks, the overlays keep their option widths of 200, 40
            // and 28 metres.
            AnimateOuterCircle();
            AnimateInnerCircle();
        }

        /// <summary>
        /// Animators are unhooked before disposal so that no later tick resizes the overlays; each
        /// step skips a missing animator or overlay.
        /// </summary>
        private void RemoveCircleFromMap()
        {
            if (_innerAnimation != null)
            {
                _innerAnimation.Update -= InnerAnimationOnUpdate;
                _innerAnimation.Dispose();
                _innerAnimation = null;
            }
            
            if (_outerAnimation != null)
            {
                _outerAnimation.Update -= OuterAnimationOnUpdate;
                _outerAnimation.Dispose();
                _outerAnimation = null;
            }
            
            _innerCircle?.Remove();
            _centralCircle?.Remove();
            _outerCircle?.Remove();
        }

        /// <summary>
        /// A filled BrandAlternate circle: a 14 dp oval drawn into a bitmap and placed with a
        /// starting width of 28 metres; it is built once and then cached.
        /// </summary>
        private GroundOverlayOptions GetInnerCircleOptions()
        {
            if (_innerCircleOptions != null)
            {
                return _innerCircleOptions;
            }

            // ApplyDimension converts dp to pixels; for example, 14 dp at density 3.0 gives 42 px,
            // and the oval is that many pixels wide and high.
            var pixelRadius = (int) TypedValue.ApplyDimension(ComplexUnitType.Dip, 14, Context.Resources.DisplayMetrics);
            
            var circleShape = new GradientDrawable();
            circleShape.SetShape(ShapeType.Oval);
            circleShape.SetSize(pixelRadius, pixelRadius);
            circleShape.SetColor(SharedThemeManager.LightTheme.BrandAlternate.ToDroidColor().ToArgb());
            
            // The drawable's intrinsic size equals the SetSize value, so the bitmap fits the oval
            // exactly.
            var bitmap = Bitmap.CreateBitmap(circleShape.IntrinsicWidth, circleShape.IntrinsicHeight, Bitmap.Config.Argb8888);
            var canvas = new Canvas(bitmap);
            circleShape.SetBounds(0, 0, canvas.Width, canvas.Height);
            circleShape.Draw(canvas);

            _innerCircleOptions = new GroundOverlayOptions()
                .Position(new LatLng(CurrentLocation.Latitude, CurrentLocation.Longitude), 28)
                .InvokeImage(BitmapDescriptorFactory.FromBitmap(bitmap));
            return _innerCircleOptions;
        }

        /// <summary>
        /// Built like the inner circle but 20 dp, in the theme's Background colour and 40 metres
        /// wide to start; it is also cached after the first call.
        /// </summary>
        private GroundOverlayOptions GetCentralCircleOptions()
        {
            if (_centralCircleOptions != null)
            {
                return _centralCircleOptions;
            }

            var pixelRadius = (int) TypedValue.ApplyDimension(ComplexUnitType.Dip, 20, Context.Resources.DisplayMetrics);
            
            var circleShape = new GradientDrawable();
            circleShape.SetShape(ShapeType.Oval);
            circleShape.SetSize(pixelRadius, pixelRadius);
            circleShape.SetColor(SharedThemeManager.LightTheme.Background.ToDroidColor().ToArgb());
            
            var bitmap = Bitmap.CreateBitmap(circleShape.IntrinsicWidth, circleShape.IntrinsicHeight, Bitmap.Config.Argb8888);
            var canvas = new Canvas(bitmap);
            circleShape.SetBounds(0, 0, canvas.Width, canvas.Height);
            circleShape.Draw(canvas);

            _centralCircleOptions = new GroundOverlayOptions()
                .Position(new LatLng(CurrentLocation.Latitude, CurrentLocation.Longitude), 40)
                .InvokeImage(BitmapDescriptorFactory.FromBitmap(bitmap));
            return _centralCircleOptions;
        }

        private GroundOverlayOptions GetOuterCircleOptions()
        {
            if (_outerCircleOptions != null)
            {
                return _outerCircleOptions;
            }

            // The largest circle: 100 dp, BrandAlternate with a 5 px transparent stroke, and 200
            // metres wide until its animator starts resizing it.
            var pixelRadius = (int) TypedValue.ApplyDimension(ComplexUnitType.Dip, 100, Context.Resources.DisplayMetrics);
            
            var circleShape = new GradientDrawable();
            circleShape.SetShape(ShapeType.Oval);
            circleShape.SetSize(pixelRadius, pixelRadius);
            circleShape.SetColor(SharedThemeManager.LightTheme.BrandAlternate.ToDroidColor().ToArgb());
            circleShape.SetStroke(5, Color.Transparent);
            
            var bitmap = Bitmap.CreateBitmap(circleShape.IntrinsicWidth, circleShape.IntrinsicHeight, Bitmap.Config.Argb8888);
            var canvas = new Canvas(bitmap);
            circleShape.SetBounds(0, 0, canvas.Width, canvas.Height);
            circleShape.Draw(canvas);

            _outerCircleOptions = new GroundOverlayOptions()
                .Position(new LatLng(CurrentLocation.Latitude, CurrentLocation.Longitude), 200)
                .InvokeImage(BitmapDescriptorFactory.FromBitmap(bitmap));
            return _outerCircleOptions;
        }

        /// <summary>
        /// The keyframes 140, 140, 100 with reverse repeat hold the value at 140 for the first half
        /// of each 1.5 s pass, ease it to 100, then play back, so the inner circle pauses and then
        /// pulses.
        /// </summary>
        private void AnimateInnerCircle()
        {
            _innerAnimation = ValueAnimator.OfFloat(140, 140, 100);
            _innerAnimation.RepeatCount = ValueAnimator.Infinite;
            _innerAnimation.RepeatMode = ValueAnimatorRepeatMode.Reverse;
            _innerAnimation.SetDuration(1500);
            _innerAnimation.SetInterpolator(new Android.Views.Animations.AccelerateDecelerateInterpolator());
            _innerAnimation.Update += InnerAnimationOnUpdate;
            _innerAnimation.Start();
        }

        private void AnimateOuterCircle()
        {
            // Runs from 0 to 100 over 3 s and then restarts from 0, so the outer circle keeps
            // growing from nothing while it fades.
            _outerAnimation = ValueAnimator.OfFloat(0, 100);
            _outerAnimation.RepeatCount = ValueAnimator.Infinite;
            _outerAnimation.RepeatMode = ValueAnimatorRepeatMode.Restart;
            _outerAnimation.SetDuration(3000);
            _outerAnimation.SetInterpolator(new Android.Views.Animations.AccelerateDecelerateInterpolator());
            _outerAnimation.Update += OuterAnimationOnUpdate;
            _outerAnimation.Start();
        }
        
        private void InnerAnimationOnUpdate(object sender, ValueAnimator.AnimatorUpdateEventArgs e)
        {
            if (_innerCircle == null)
            {
                return;
            }

            // The animated value divided by 10 gives a size between 14 and 10 units. The central
            // circle is resized here at a fixed 20 units so that it also follows zoom changes.
            _innerCircle.SetDimensions(CalculateCircleRadiusMeterForMapCircle((float)_innerAnimation.AnimatedValue / 10, _innerCircle.Position.Latitude, _currentPosition?.Zoom ?? DefaultZoom));
            _centralCircle.SetDimensions(CalculateCircleRadiusMeterForMapCircle(20, _centralCircle.Position.Latitude, _currentPosition?.Zoom ?? DefaultZoom));
            // Transparency 1 - v/140 is 0 (opaque) at 140 and about 0.29 at 100.
            _innerCircle.Transparency = 1 - (float)_innerAnimation.AnimatedValue / 140;
        }
        
        private void OuterAnimationOnUpdate(object sender, ValueAnimator.AnimatorUpdateEventArgs e)
        {
            if (_outerCircle == null)
            {
                return;
            }
            
            // The size tracks the value directly, from 0 to 100 units; transparency v/100 goes
            // from fully opaque at 0 to fully transparent at 100.
            _outerCircle.SetDimensions(CalculateCircleRadiusMeterForMapCircle((float)_outerAnimation.AnimatedValue, _outerCircle.Position.Latitude, _currentPosition?.Zoom ?? DefaultZoom));
            _outerCircle.Transparency = (float)_outerAnimation.AnimatedValue / 100;
        }
        
        /// <summary>
        /// Converts a size in screen units to metres for SetDimensions: cos(latitude in radians)
        /// times 156000, halved per zoom level, times the size. At latitude 0 and zoom 16,
        /// 156000/65536 ≈ 2.38, so a size of 20 gives about 47.6 m; at latitude 60 the cosine of
        /// 0.5 halves that to about 23.8 m.
        /// </summary>
        private float CalculateCircleRadiusMeterForMapCircle(float targetRadiusDip, double circleCenterLatitude, float currentMapZoom)
        {
            //https://gis.stackexchange.com/questions/268250/calculating-circle-radius-in-android-google-maps-api-with-zoom-level-parameter
            // Mercator projection for earth is  156543.03 meters per pixel at zoom = 0
            return (float)(Math.Abs(Math.Cos(circleCenterLatitude * 0.01745329251994329576923690768489)) * 156000 / Math.Pow(2, currentMapZoom) * targetRadiusDip);
        }

        /// <summary>
        /// Stops the pulse animators and removes the overlays before the base class disposes the
        /// view.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            RemoveCircleFromMap();
            base.Dispose(disposing);
        }
    }
}
