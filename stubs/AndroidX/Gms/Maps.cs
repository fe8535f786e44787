// Stand-in for Google Maps (Android.Gms.Maps, Android.Gms.Maps.Model): a map that keeps its camera, type, markers and overlays; no tiles are drawn.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Gms.Maps.Model;

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback : IJavaObject
    {
        void OnMapReady(GoogleMap googleMap);
    }

    [Register("com/google/android/gms/maps/GoogleMap")]
    public sealed class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNone = 0;
        public const int MapTypeNormal = 1;
        public const int MapTypeSatellite = 2;
        public const int MapTypeTerrain = 3;
        public const int MapTypeHybrid = 4;

        readonly List<Marker> markers = new List<Marker>();
        readonly List<GroundOverlay> overlays = new List<GroundOverlay>();

        internal GoogleMap() { }

        public int MapType { get; set; } = MapTypeNormal;
        public UiSettings UiSettings { get; } = new UiSettings();
        public bool MyLocationEnabled { get; set; }
        public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2, 0, 0);
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        /// <summary>
        /// Nothing in this stub raises MarkerClick, MapClick or MyLocationChange, while the library
        /// raises them on taps and on location fixes.
        /// </summary>
        public event EventHandler<MarkerClickEventArgs> MarkerClick;
        public event EventHandler<MapClickEventArgs> MapClick;
        public event EventHandler<MyLocationChangeEventArgs> MyLocationChange;
        public event EventHandler CameraMove;

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(this, options);
            markers.Add(marker);
            return marker;
        }

        public GroundOverlay AddGroundOverlay(GroundOverlayOptions options)
        {
            var overlay = new GroundOverlay(this, options);
            overlays.Add(overlay);
            return overlay;
        }

        internal void Remove(Marker marker) => markers.Remove(marker);
        internal void Remove(GroundOverlay overlay) => overlays.Remove(overlay);

        public void MoveCamera(CameraUpdate update) => ApplyCamera(update);
        public void AnimateCamera(CameraUpdate update) => ApplyCamera(update);
        /// <summary>
        /// The camera jumps at once and OnFinish runs before this returns, with durationMs ignored
        /// and OnCancel never called; the library animates over time and calls back afterwards,
        /// calling OnCancel if the animation is interrupted.
        /// </summary>
        public void AnimateCamera(CameraUpdate update, int durationMs, ICancelableCallback callback)
        {
            ApplyCamera(update);
            callback?.OnFinish();
        }

        void ApplyCamera(CameraUpdate update)
        {
            CameraPosition = update.Apply(CameraPosition);
            CameraMove?.Invoke(this, EventArgs.Empty);
        }

        public interface ICancelableCallback : IJavaObject
        {
            void OnFinish();
            void OnCancel();
        }

        public class MarkerClickEventArgs : EventArgs
        {
            public MarkerClickEventArgs(bool handled, Marker marker) { Handled = handled; Marker = marker; }
            public bool Handled { get; set; }
            public Marker Marker { get; }
        }

        public class MapClickEventArgs : EventArgs
        {
            public MapClickEventArgs(LatLng point) { Point = point; }
            public LatLng Point { get; }
        }

        public class MyLocationChangeEventArgs : EventArgs
        {
            public MyLocationChangeEventArgs(Android.Locations.Location location) { Location = location; }
            public Android.Locations.Location Location { get; }
        }
    }

    [Register("com/google/android/gms/maps/UiSettings")]
    public sealed class UiSettings : Java.Lang.Object
    {
        public bool ZoomControlsEnabled { get; set; } = true;
        public bool CompassEnabled { get; set; } = true;
        public bool MyLocationButtonEnabled { get; set; } = true;
        public bool MapToolbarEnabled { get; set; } = true;
    }

    /// <summary>A change of camera, applied to the current position.</summary>
    [Register("com/google/android/gms/maps/CameraUpdate")]
    public sealed class CameraUpdate : Java.Lang.Object
    {
        readonly Func<CameraPosition, CameraPosition> apply;
        internal CameraUpdate(Func<CameraPosition, CameraPosition> apply) { this.apply = apply; }
        internal CameraPosition Apply(CameraPosition current) => apply(current);
    }

    [Register("com/google/android/gms/maps/CameraUpdateFactory")]
    public sealed class CameraUpdateFactory : Java.Lang.Object
    {
        public static CameraUpdate NewCameraPosition(CameraPosition position) => new CameraUpdate(_ => position);
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate(c => new CameraPosition(latLng, zoom, c.Tilt, c.Bearing));
    }
}

namespace Android.Gms.Maps.Model
{
    [Register("com/google/android/gms/maps/model/LatLng")]
    public sealed class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = Math.Max(-90, Math.Min(90, latitude));
            Longitude = longitude >= -180 && longitude < 180 ? longitude : ((longitude - 180) % 360 + 360) % 360 - 180;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public override bool Equals(object obj) => obj is LatLng other && other.Latitude == Latitude && other.Longitude == Longitude;
        public override int GetHashCode() => HashCode.Combine(Latitude, Longitude);
        public override string ToString() => "lat/lng: (" + Latitude + "," + Longitude + ")";
    }

    [Register("com/google/android/gms/maps/model/CameraPosition")]
    public sealed class CameraPosition : Java.Lang.Object
    {
        public CameraPosition(LatLng target, float zoom, float tilt, float bearing)
        {
            Target = target;
            Zoom = zoom;
            Tilt = tilt;
            Bearing = bearing;
        }

        public LatLng Target { get; }
        public float Zoom { get; }
        public float Tilt { get; }
        public float Bearing { get; }

        public static Builder InvokeBuilder() => new Builder();
        public static Builder InvokeBuilder(CameraPosition camera) => new Builder().Target(camera.Target).Zoom(camera.Zoom).Tilt(camera.Tilt).Bearing(camera.Bearing);

        public sealed class Builder : Java.Lang.Object
        {
            LatLng target = new LatLng(0, 0);
            float zoom;
            float tilt;
            float bearing;

            public Builder Target(LatLng location) { target = location; return this; }
            public Builder Zoom(float value) { zoom = value; return this; }
            public Builder Tilt(float value) { tilt = value; return this; }
            public Builder Bearing(float value) { bearing = value; return this; }
            public CameraPosition Build() => new CameraPosition(target, zoom, tilt, bearing);
        }
    }

    /// <summary>An image for a marker or overlay.</summary>
    [Register("com/google/android/gms/maps/model/BitmapDescriptor")]
    public sealed class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(Bitmap bitmap, int resourceId) { Bitmap = bitmap; ResourceId = resourceId; }
        public Bitmap Bitmap { get; }
        public int ResourceId { get; }
    }

    [Register("com/google/android/gms/maps/model/BitmapDescriptorFactory")]
    public sealed class BitmapDescriptorFactory : Java.Lang.Object
    {
        public static BitmapDescriptor FromBitmap(Bitmap image) => new BitmapDescriptor(image, 0);
    }

    [Register("com/google/android/gms/maps/model/MarkerOptions")]
    public sealed class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }
        public BitmapDescriptor Icon { get; private set; }
        public float AnchorU { get; private set; } = 0.5f;
        public float AnchorV { get; private set; } = 1f;

        public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
        public MarkerOptions SetIcon(BitmapDescriptor icon) { Icon = icon; return this; }
        public MarkerOptions Anchor(float u, float v) { AnchorU = u; AnchorV = v; return this; }
    }

    [Register("com/google/android/gms/maps/model/Marker")]
    public sealed class Marker : Java.Lang.Object
    {
        readonly GoogleMap map;

        internal Marker(GoogleMap map, MarkerOptions options)
        {
            this.map = map;
            Id = "m" + Guid.NewGuid().ToString("N");
            Position = options.Position;
            Icon = options.Icon;
        }

        public string Id { get; }
        public LatLng Position { get; set; }
        public BitmapDescriptor Icon { get; private set; }
        /// <summary>
        /// Visible defaults to false here, so a new marker starts hidden, and the options' anchor
        /// is not carried over; a marker added through the library is visible unless its options
        /// say otherwise.
        /// </summary>
        public bool Visible { get; set; }
        public float ZIndex { get; set; }
        public float Alpha { get; set; } = 1f;
        public Java.Lang.Object Tag { get; set; }

        public void SetIcon(BitmapDescriptor icon) { Icon = icon; }
        public void Remove() => map.Remove(this);
    }

    [Register("com/google/android/gms/maps/model/GroundOverlayOptions")]
    public sealed class GroundOverlayOptions : Java.Lang.Object
    {
        public LatLng Location { get; private set; }
        public float Width { get; private set; }
        public float Height { get; private set; }
        public BitmapDescriptor Image { get; private set; }

        /// <summary>
        /// Height is stored as -1 rather than computed, while the library derives the height from
        /// the image's aspect ratio when only a width is given.
        /// </summary>
        public GroundOverlayOptions Position(LatLng location, float width) { Location = location; Width = width; Height = -1; return this; }
        public GroundOverlayOptions InvokeImage(BitmapDescriptor image) { Image = image; return this; }
    }

    [Register("com/google/android/gms/maps/model/GroundOverlay")]
    public sealed class GroundOverlay : Java.Lang.Object
    {
        readonly GoogleMap map;

        internal GroundOverlay(GoogleMap map, GroundOverlayOptions options)
        {
            this.map = map;
            Id = "go" + Guid.NewGuid().ToString("N");
            Position = options.Location;
            Width = options.Width;
            Height = options.Height;
            Image = options.Image;
        }

        public string Id { get; }
        public LatLng Position { get; set; }
        public float Width { get; private set; }
        public float Height { get; private set; }
        public float ZIndex { get; set; }
        /// <summary>
        /// Visible defaults to false here, while a ground overlay added through the library is
        /// visible unless its options say otherwise.
        /// </summary>
        public bool Visible { get; set; }
        public float Transparency { get; set; }
        public BitmapDescriptor Image { get; private set; }

        /// <summary>
        /// Height is left as it was here, while the library recomputes it from the image's aspect
        /// ratio when only a width is set.
        /// </summary>
        public void SetDimensions(float width) { Width = width; }
        public void SetDimensions(float width, float height) { Width = width; Height = height; }
        public void SetImage(BitmapDescriptor image) { Image = image; }
        public void Remove() => map.Remove(this);
    }
}
