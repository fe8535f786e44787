// Stand-in for Android: Android.OS (Bundle, Parcelable, Build).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.OS
{
    public interface IParcelable : IJavaObject { }

    public class Bundle : Java.Lang.Object, IParcelable
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle() { }
        public Bundle(Bundle other) { if (other != null) foreach (var kv in other.values) values[kv.Key] = kv.Value; }
        public Bundle(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int Size() => values.Count;
        public bool IsEmpty => values.Count == 0;
        public ICollection<string> KeySet() => values.Keys;
        public bool ContainsKey(string key) => values.ContainsKey(key);
        public void Remove(string key) => values.Remove(key);
        public void Clear() => values.Clear();
        public void PutAll(Bundle other) { foreach (var kv in other.values) values[kv.Key] = kv.Value; }
        /// <summary>
        /// Numbers and booleans give null here, since only Java objects and strings are returned;
        /// Android's get returns them boxed.
        /// </summary>
        public Java.Lang.Object Get(string key) => values.TryGetValue(key, out var v) ? v as Java.Lang.Object ?? (v is string s ? (Java.Lang.Object)s : null) : null;

        T Read<T>(string key, T fallback) => values.TryGetValue(key, out var v) && v is T t ? t : fallback;

        public void PutString(string key, string value) => values[key] = value;
        public void PutInt(string key, int value) => values[key] = value;
        public void PutLong(string key, long value) => values[key] = value;
        public void PutBoolean(string key, bool value) => values[key] = value;
        public void PutDouble(string key, double value) => values[key] = value;
        public void PutFloat(string key, float value) => values[key] = value;
        public void PutParcelable(string key, IParcelable value) => values[key] = value;
        public void PutBundle(string key, Bundle value) => values[key] = value;
        public void PutStringArrayList(string key, IList<string> value) => values[key] = value;
        public void PutSerializable(string key, Java.IO.ISerializable value) => values[key] = value;

        public string GetString(string key) => Read<string>(key, null);
        public string GetString(string key, string defaultValue) => Read(key, defaultValue);
        public int GetInt(string key) => Read(key, 0);
        public int GetInt(string key, int defaultValue) => Read(key, defaultValue);
        public long GetLong(string key) => Read(key, 0L);
        public long GetLong(string key, long defaultValue) => Read(key, defaultValue);
        public bool GetBoolean(string key) => Read(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Read(key, defaultValue);
        public double GetDouble(string key) => Read(key, 0d);
        public float GetFloat(string key) => Read(key, 0f);
        public Java.Lang.Object GetParcelable(string key) => Read<IParcelable>(key, null) as Java.Lang.Object;
        public Bundle GetBundle(string key) => Read<Bundle>(key, null);
        public IList<string> GetStringArrayList(string key) => Read<IList<string>>(key, null);
        public Java.IO.ISerializable GetSerializable(string key) => Read<Java.IO.ISerializable>(key, null);
    }

    public enum BuildVersionCodes
    {
        Base = 1, Kitkat = 19, Lollipop = 21, LollipopMr1 = 22, M = 23, N = 24, NMr1 = 25, O = 26, OMr1 = 27, P = 28, Q = 29, R = 30, S = 31, SV2 = 32, Tiramisu = 33, UpsideDownCake = 34, VanillaIceCream = 35
    }

    public static class Build
    {
        /// <summary>
        /// Device fields default to an emulator's values and can be set, unlike Android's read-only
        /// build fields.
        /// </summary>
        public static string Manufacturer { get; set; } = "Google";
        public static string Model { get; set; } = "sdk_gphone64_x86_64";
        public static string Brand { get; set; } = "google";
        public static string Device { get; set; } = "emu64x";
        public static string Product { get; set; } = "sdk_gphone64_x86_64";
        public static string Fingerprint { get; set; } = "generic";
        public static string Hardware { get; set; } = "ranchu";
        public static string Id { get; set; } = "UE1A.230829.036";
        public static string RadioVersion => "";

        public static class VERSION
        {
            /// <summary>
            /// Settable here, unlike Android, where the SDK level is fixed by the running device.
            /// </summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.VanillaIceCream;
            public static string Release { get; set; } = "15";
            public static string Sdk => ((int)SdkInt).ToString();
            public static string Codename { get; set; } = "REL";
        }
    }
}
