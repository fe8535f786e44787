// Stand-in for Google Maps (Android.Gms.Maps.MapFragment): a platform fragment that holds a map.
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Gms.Maps
{
    /// <summary>A platform fragment that holds a map; the map is handed to the callbacks once the fragment has it.</summary>
    [Register("com/google/android/gms/maps/MapFragment")]
    public class MapFragment : Android.App.Fragment
    {
        GoogleMap map;

        public MapFragment() { }

        public static MapFragment NewInstance() => new MapFragment();

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) =>
            new FrameLayoutHolder(inflater.Context);

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            map ??= new GoogleMap();
            var ready = map;
            new Handler(Looper.MainLooper).Post(() => callback.OnMapReady(ready));
        }

        sealed class FrameLayoutHolder : Android.Widget.FrameLayout
        {
            public FrameLayoutHolder(Context context) : base(context) { }
        }
    }

}
