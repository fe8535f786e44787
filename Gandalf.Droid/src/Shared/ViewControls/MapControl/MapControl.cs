/*
 * Hosts a Google Maps fragment with a normal/satellite toggle at the top and an address card that
 * slides up from below the bottom edge. Construction adds the children, commits the map fragment
 * into its container and asks for the map. The map is requested only once both location
 * permissions are held; otherwise the permissions are requested, and a change to
 * LocationPermissionsGranted tries again. When the map arrives, its built-in controls are turned
 * off and the virtual OnMapReady hook runs. Subclasses then move the camera and show or hide a
 * reverse-geocoded address.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Animation;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Locations;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Graphics;

namespace Gandalf.Droid.Shared.ViewControls.MapControl
{
    public class MapControl : ViewGroup
    {
        #region Data members
        protected MapFragment _mapFragment;
        protected GoogleMap _googleMap;
        protected GraphicsSegmentedControl _graphicsSegmentedControl;
        protected FrameLayout _mapFragmentContainer;
        protected TextView _locationAddress;
        protected FrameLayout _locationAddressContainer;

        protected const int DefaultZoomLevel = 16;

        private Geocoder _geoCoder;
        private GNOnMapReady _mapReadyCallback;
        /// <summary>
        /// True only while a GetMapAsync request is pending, which stops GetGoogleMaps from issuing
        /// a second request.
        /// </summary>
        private bool _mapLoaded;
        private int _topMargin;
        private int _leftRightMargin;
        private int _segmentedControlHeight;
        private int _addressContainerMarginLeftRight;
        private int _addressContainerPaddingTopBottom;
        private int _addressContainerMarginTopBottom;
        #endregion

        #region Constructors
        public MapControl(Context context) : base(context)
        {
            Initialize();
        }

        public MapControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public MapControl(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        /// <summary>
        /// All spacing is given in dp and converted to pixels once, here; the context must be an
        /// Activity, since SetupMapFragment and the permission request both cast it.
        /// </summary>
        private void Initialize()
        {
            _mapReadyCallback = new GNOnMapReady();
            _topMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 20f, Context.Resources.DisplayMetrics);
            _leftRightMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 25f, Context.Resources.DisplayMetrics);
            _segmentedControlHeight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 36F, Context.Resources.DisplayMetrics);
            _addressContainerMarginLeftRight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 40F, Context.Resources.DisplayMetrics);
            _addressContainerPaddingTopBottom = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 12f, Context.Resources.DisplayMetrics);
            _addressContainerMarginTopBottom = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 35f, Context.Resources.DisplayMetrics);

            _mapFragmentContainer = new FrameLayout(Context);
            // The fragment transaction targets the container by this id.
            _mapFragmentContainer.Id = Resource.Id.map_container;
            AddView(_mapFragmentContainer);
            SetupMapFragment();
            GetGoogleMaps();

            _graphicsSegmentedControl = new GraphicsSegmentedControl(Context);
            _graphicsSegmentedControl.LeftPressed += ShowNormalMapType;
            _graphicsSegmentedControl.RightPressed += ShowSatelliteMapType;
            AddView(_graphicsSegmentedControl);

            _locationAddress = new TextView(Context);
            _locationAddress.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            _locationAddress.Gravity = GravityFlags.Center;

            _locationAddressContainer = new FrameLayout(Context);
            _locationAddressContainer.AddView(_locationAddress);
            _locationAddressContainer.Background = ContextCompat.GetDrawable(Context, Resource.Drawable.rounded_rect_16dp_shape);
            // The fill and border colours are set in code on the drawable loaded from resources.
            var shape = _locationAddressContainer.Background as Android.Graphics.Drawables.GradientDrawable;
            shape.SetColor(SharedThemeManager.LightTheme.Background2.ToDroidColor());
            shape.SetStroke(Context.GetPxValue(1f), SharedThemeManager.LightTheme.Background3.ToDroidColor());
            _locationAddressContainer.Background = shape;
            _locationAddressContainer.SetForegroundGravity(GravityFlags.Center);
            // Elevation lifts the card above the map so that it casts a shadow.
            _locationAddressContainer.Elevation = TypedValue.ApplyDimension(ComplexUnitType.Dip, 2f, Context.Resources.DisplayMetrics);
            AddView(_locationAddressContainer);

            _geoCoder = new Geocoder(Context);
        }
        #endregion
        
        ~MapControl()
        {
            _graphicsSegmentedControl.LeftPressed -= ShowNormalMapType;
            _graphicsSegmentedControl.RightPressed -= ShowSatelliteMapType;
        }

        private void SetupMapFragment()
        {
            _mapFragment = new MapFragment();
            // Commit schedules the transaction rather than running it at once, so the fragment's
            // View can still be null during the first measure and layout passes.
            var transaction = ((Android.App.Activity)Context).FragmentManager.BeginTransaction();
            transaction.Replace(_mapFragmentContainer.Id, _mapFragment);
            transaction.Commit();
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            var height = MeasureSpec.GetSize(heightMeasureSpec);
            var width = MeasureSpec.GetSize(widthMeasureSpec);

            // The toggle may use the width less 25 dp on each side, and at most 36 dp of height.
            _graphicsSegmentedControl.Measure(MeasureSpec.MakeMeasureSpec(width - _leftRightMargin * 2, MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(_segmentedControlHeight, MeasureSpecMode.AtMost));
            _mapFragmentContainer.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
            // The fragment view is measured and laid out directly too, once it exists, so it fills
            // the control.
            _mapFragment.View?.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
            // The card is exactly the width less 120 dp, matching the 60 dp insets it gets on each
            // side in OnLayout: at 1080 px and density 3 it is 720 px wide, laid out from 180 to
            // 900.
            _locationAddressContainer.Measure(MeasureSpec.MakeMeasureSpec(width - (_addressContainerMarginLeftRight * 3), MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.AtMost));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            _graphicsSegmentedControl.Layout(_leftRightMargin, _topMargin, this.Width - _leftRightMargin, _graphicsSegmentedControl.MeasuredHeight + _topMargin);
            _mapFragmentContainer.Layout(0, 0, this.Width, this.Height);
            _mapFragment.View?.Layout(0, 0, this.Width, this.Height);
            // Laid out with its top at the control's bottom edge, so it sits just out of view
            // until ShowAddress animates its Y.
            _locationAddressContainer.Layout((int)(_addressContainerMarginLeftRight * 1.5f), this.Height, this.Width - (int)(_addressContainerMarginLeftRight * 1.5f), this.Height + _locationAddressContainer.MeasuredHeight);
            _locationAddressContainer.SetPadding(_addressContainerPaddingTopBottom, _addressContainerPaddingTopBottom, _addressContainerPaddingTopBottom, _addressContainerPaddingTopBottom);
        }

        #region Map Work

        private void GetGoogleMaps()
        {
            // Returns early when the map is already held, a request is pending, or permissions are
            // missing; the permission check also requests them when they're missing.
            if (_googleMap != null || _mapLoaded || !HasLocationPermissions())
            {
                return;
            }
            
            _mapReadyCallback.MapReady += (object sender, EventArgs args) =>
            {
                // Clears the pending flag, now that the request has answered.
                _mapLoaded = false;

                _googleMap = _mapReadyCallback.Map;

                // The map's built-in zoom, compass, my-location and toolbar controls are all
                // hidden.
                _googleMap.UiSettings.ZoomControlsEnabled = false;
                _googleMap.UiSettings.CompassEnabled = false;
                _googleMap.UiSettings.MyLocationButtonEnabled = false;
                _googleMap.UiSettings.MapToolbarEnabled = false;
                OnMapReady();
            };

            _mapLoaded = true;
            _mapFragment.GetMapAsync(_mapReadyCallback);
        }

        private bool locationPermissionsGranted;
        public bool LocationPermissionsGranted
        {
            get => locationPermissionsGranted;
            set
            {
                if (locationPermissionsGranted == value)
                    return;

                locationPermissionsGranted = value;

                // The new value itself isn't read; GetGoogleMaps rechecks the actual permissions.
                GetGoogleMaps();
            }
        }

        private bool HasLocationPermissions()
        {
            string[] permissionsNeeded = new[]
            {
                Android.Manifest.Permission.AccessFineLocation,
                Android.Manifest.Permission.AccessCoarseLocation
            };

            // Fine and coarse location must both be granted; one alone counts as not granted.
            bool hasAllPermissions = permissionsNeeded.All(p => ContextCompat.CheckSelfPermission(Context, p) == Android.Content.PM.Permission.Granted);

            if (!hasAllPermissions)
            {
                // The answer arrives asynchronously at the activity with request code 1, so this
                // call still returns false.
                ActivityCompat.RequestPermissions((Android.App.Activity)Context, permissionsNeeded, 1);
            }

            return hasAllPermissions;
        }

        /// <summary>
        /// Runs once the map is configured; the base implementation does nothing.
        /// </summary>
        protected virtual void OnMapReady()
        {
        }

        /// <summary>
        /// Requires the map to be ready, since _googleMap is used without a null check; MoveCamera
        /// jumps to the target without animation, at zoom 16.
        /// </summary>
        protected void UpdateMapsCameraPosition(LatLng location)
        {
            var builder = CameraPosition.InvokeBuilder();
            builder.Target(location);
            builder.Zoom(DefaultZoomLevel);

            var cameraUpdate = CameraUpdateFactory.NewCameraPosition(builder.Build());
            _googleMap.MoveCamera(cameraUpdate);
        }

        #endregion

        private void ShowNormalMapType(object sender, EventArgs e)
        {
            // Ignored before the map is ready, or when that type is already shown.
            if (_googleMap == null || _googleMap.MapType == GoogleMap.MapTypeNormal)
            {
                return;
            }

            _googleMap.MapType = GoogleMap.MapTypeNormal;
        }

        private void ShowSatelliteMapType(object sender, EventArgs e)
        {
            if (_googleMap == null || _googleMap.MapType == GoogleMap.MapTypeSatellite)
            {
                return;
            }

            _googleMap.MapType = GoogleMap.MapTypeSatellite;
        }
        
        
        protected async void ShowAddress(LatLng position, string timeStr)
        {
            var addressString = await GetAddressFromLocation(position);

            // Nothing is shown when no address was found or the lookup failed.
            if (string.IsNullOrWhiteSpace(addressString))
            {
                return;
            }
            // The text is the last-seen label, the time, a rule line with a blank line after it,
            // and then the address.
            addressString = global::Resources.Strings.FinderLocationLabelLastSeen + " " + timeStr + "\n_________________\n\n" + addressString;
            _locationAddress.Text = addressString;
            _locationAddressContainer.Measure(MeasureSpec.MakeMeasureSpec(this.Width - _addressContainerMarginLeftRight * 2, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(this.Height, MeasureSpecMode.AtMost));

            // Slides from the current Y to 12 dp plus 35 dp above the bottom: with height 1800,
            // card height 300 and density 3, the target is 1800 - 300 - 36 - 105 = 1359.
            var valueAnimator = ValueAnimator.OfInt((int)_locationAddressContainer.GetY(), this.Height - _locationAddressContainer.MeasuredHeight - _addressContainerPaddingTopBottom - _addressContainerMarginTopBottom);
            valueAnimator.SetDuration(200);
            valueAnimator.Update += (object sender, ValueAnimator.AnimatorUpdateEventArgs e) =>
            {
                _locationAddressContainer.SetY((float)e.Animation.AnimatedValue);
            };
            valueAnimator.SetInterpolator(new AccelerateDecelerateInterpolator());
            valueAnimator.Start();
        }

        protected void HideAddress()
        {
            // Slides back to the bottom edge, where the card is out of view, and clears the text
            // only once the slide ends, so the card doesn't go blank while still visible.
            var valueAnimator = ValueAnimator.OfInt((int)_locationAddressContainer.GetY(), this.Height);
            valueAnimator.SetDuration(200);
            valueAnimator.Update += (object sender, ValueAnimator.AnimatorUpdateEventArgs e) =>
            {
                _locationAddressContainer.SetY((float)e.Animation.AnimatedValue);
            };
            valueAnimator.AnimationEnd += (object sender, EventArgs e) =>
            {
                _locationAddress.Text = string.Empty;
            };
            valueAnimator.SetInterpolator(new AccelerateDecelerateInterpolator());
            valueAnimator.Start();
        }

        protected async Task<string> GetAddressFromLocation(LatLng position)
        {
            string addressString = string.Empty;
            try
            {
                // Asks for at most one result.
                var addressResults = await _geoCoder.GetFromLocationAsync(position.Latitude, position.Longitude, 1);

                if (addressResults == null || !addressResults.Any())
                {
                    // Returns null when there is no result; a thrown exception instead returns the
                    // text built so far.
                    return null;
                }

                var address = addressResults[0];

                // The first address line is used whenever MaxAddressLineIndex is 0 or above, so a
                // result with a single line at index 0 includes it.
                addressString = address.MaxAddressLineIndex >= 0 ? address.GetAddressLine(0) + ", " : string.Empty;

                if (!string.IsNullOrWhiteSpace(address.PostalCode))
                {
                    // For example, address line "1 Main St", postal code "12345" and locality
                    // "Town" give "1 Main St, 12345 Town".
                    addressString += address.PostalCode + " ";
                }

                if (!string.IsNullOrWhiteSpace(address.Locality))
                {
                    addressString += address.Locality;
                }
            }
            catch (Exception)
            {
            }

            // Any exception from the lookup is caught above, so this returns an empty string when
            // it threw before any part was added, otherwise the part built so far.
            return addressString;
        }
    }
}
