// Stand-in for Microsoft.Maui Essentials: Microsoft.Maui.Devices.DeviceInfo, describing the device from Android's Build values (an emulator by default: a virtual device).
using System;
using Android.OS;

namespace Microsoft.Maui.Devices
{
    public enum DeviceType
    {
        Unknown = 0,
        Physical = 1,
        Virtual = 2,
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        DevicePlatform(string name) => this.name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public static DevicePlatform Unknown { get; } = new DevicePlatform("Unknown");

        /// <summary>
        /// Any name is taken here, even null or empty; MAUI's constructor throws on those.
        /// </summary>
        public static DevicePlatform Create(string platform) => new DevicePlatform(platform);

        public bool Equals(DevicePlatform other) => string.Equals(name ?? "", other.name ?? "", StringComparison.Ordinal);
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => (name ?? "").GetHashCode();
        public override string ToString() => name ?? "";
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public readonly struct DeviceIdiom : IEquatable<DeviceIdiom>
    {
        readonly string name;

        DeviceIdiom(string name) => this.name = name;

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");
        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");
        public static DeviceIdiom Unknown { get; } = new DeviceIdiom("Unknown");

        /// <summary>
        /// Any name is taken here, even null or empty; MAUI's constructor throws on those.
        /// </summary>
        public static DeviceIdiom Create(string idiom) => new DeviceIdiom(idiom);

        public bool Equals(DeviceIdiom other) => string.Equals(name ?? "", other.name ?? "", StringComparison.Ordinal);
        public override bool Equals(object obj) => obj is DeviceIdiom other && Equals(other);
        public override int GetHashCode() => (name ?? "").GetHashCode();
        public override string ToString() => name ?? "";
        public static bool operator ==(DeviceIdiom left, DeviceIdiom right) => left.Equals(right);
        public static bool operator !=(DeviceIdiom left, DeviceIdiom right) => !left.Equals(right);
    }

    public interface IDeviceInfo
    {
        string Model { get; }
        string Manufacturer { get; }
        string Name { get; }
        string VersionString { get; }
        Version Version { get; }
        DevicePlatform Platform { get; }
        DeviceIdiom Idiom { get; }
        DeviceType DeviceType { get; }
    }

    public static class DeviceInfo
    {
        public static IDeviceInfo Current { get; } = new AndroidDeviceInfo();

        public static string Model => Current.Model;
        public static string Manufacturer => Current.Manufacturer;
        public static string Name => Current.Name;
        public static string VersionString => Current.VersionString;
        public static Version Version => Current.Version;
        public static DevicePlatform Platform => Current.Platform;
        public static DeviceIdiom Idiom => Current.Idiom;
        public static DeviceType DeviceType => Current.DeviceType;

        /// <summary>Reads Android's Build values on every access, so a host that changes them is seen at once.</summary>
        sealed class AndroidDeviceInfo : IDeviceInfo
        {
            public string Model => Build.Model;
            public string Manufacturer => Build.Manufacturer;
            /// <summary>
            /// Build.Device here; MAUI reads the device name the user set in system settings and
            /// falls back to Build.Model.
            /// </summary>
            public string Name => Build.Device;
            public string VersionString => Build.VERSION.Release;

            /// <summary>"15" reads as 15.0, "8.1.0" as 8.1.0.</summary>
            public Version Version
            {
                get
                {
                    var release = Build.VERSION.Release ?? "";
                    if (int.TryParse(release, out var major)) return new Version(major, 0);
                    return System.Version.TryParse(release, out var version) ? version : new Version(0, 0);
                }
            }

            public DevicePlatform Platform => DevicePlatform.Android;
            /// <summary>
            /// Always Phone here, unlike MAUI, which tells phone, tablet, TV, watch and others
            /// apart from the screen and UI mode.
            /// </summary>
            public DeviceIdiom Idiom => DeviceIdiom.Phone;

            /// <summary>An emulator build (generic fingerprint, emulator hardware or sdk product) is a virtual device.</summary>
            public DeviceType DeviceType
            {
                get
                {
                    bool emulator = (Build.Fingerprint ?? "").StartsWith("generic", StringComparison.Ordinal)
                        || Build.Hardware is "ranchu" or "goldfish"
                        || (Build.Product ?? "").Contains("sdk", StringComparison.Ordinal);
                    return emulator ? DeviceType.Virtual : DeviceType.Physical;
                }
            }
        }
    }
}
