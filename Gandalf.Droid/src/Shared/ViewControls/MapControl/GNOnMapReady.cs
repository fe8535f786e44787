/*
 * Bridges the Maps ready callback to a .NET event, storing the map before it raises MapReady.
 */
using System;
using Android.Gms.Maps;
using Java.Lang;

namespace Gandalf.Droid.Shared.ViewControls.MapControl
{
    public class GNOnMapReady : Java.Lang.Object, IOnMapReadyCallback
    {
        public event EventHandler MapReady;

        public GoogleMap Map { get; private set; }

        public void OnMapReady(GoogleMap googleMap)
        {
            Map = googleMap;
            MapReady?.Invoke(this, EventArgs.Empty);
        }
    }
}
