// Stand-in for Microsoft.Maui Essentials: Microsoft.Maui.ApplicationModel.Permissions, answering from a permission state the host or a test sets (granted by default), shared with the Android stand-in's.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Devices;

namespace Microsoft.Maui.ApplicationModel
{
    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3,
        Restricted = 4,
        Limited = 5,
    }

    public static class Permissions
    {
        static readonly object gate = new object();
        static readonly Dictionary<string, PermissionStatus> states = new Dictionary<string, PermissionStatus>();
        static readonly HashSet<string> deniedOnRequest = new HashSet<string>();

        /// <summary>Status of every Android permission that the host has not set here nor denied on Android's side.</summary>
        public static PermissionStatus DefaultStatus { get; set; } = PermissionStatus.Granted;

        /// <summary>Host/test: sets the status of one Android permission (e.g. "android.permission.CAMERA"); a request answers with it.</summary>
        /// <remarks>Android's own permission answers (<see cref="Android.App.ActivityThread.DeniedPermissions"/>) follow it.</remarks>
        public static void SetStatus(string androidPermission, PermissionStatus status)
        {
            lock (gate)
            {
                states[androidPermission] = status;
                if (status == PermissionStatus.Granted) Android.App.ActivityThread.DeniedPermissions.Remove(androidPermission);
                else Android.App.ActivityThread.DeniedPermissions.Add(androidPermission);
            }
        }

        /// <summary>Host/test: sets the status of every Android permission that <typeparamref name="TPermission"/> needs (for LocationAlways that includes the in-use location permissions; set "android.permission.ACCESS_BACKGROUND_LOCATION" alone to deny only the background grant).</summary>
        public static void SetStatus<TPermission>(PermissionStatus status) where TPermission : BasePlatformPermission, new()
        {
            foreach (var (androidPermission, _) in new TPermission().RequiredPermissions)
                SetStatus(androidPermission, status);
        }

        /// <summary>Host/test: forgets every status set, so all answer <see cref="DefaultStatus"/> again.</summary>
        public static void Reset()
        {
            lock (gate)
            {
                foreach (var p in states.Keys) Android.App.ActivityThread.DeniedPermissions.Remove(p);
                states.Clear();
                deniedOnRequest.Clear();
            }
        }

        public static PermissionStatus GetStatus(string androidPermission)
        {
            lock (gate)
            {
                if (states.TryGetValue(androidPermission, out var status)) return status;
                return Android.App.ActivityThread.DeniedPermissions.Contains(androidPermission) ? PermissionStatus.Denied : DefaultStatus;
            }
        }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().RequestAsync();

        public static bool ShouldShowRationale<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().ShouldShowRationale();

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();
            public abstract Task<PermissionStatus> RequestAsync();
            public abstract void EnsureDeclared();
            public abstract bool ShouldShowRationale();
        }

        /// <summary>A permission made of Android runtime permissions: granted when all of them are.</summary>
        public class BasePlatformPermission : BasePermission
        {
            public virtual (string androidPermission, bool isRuntime)[] RequiredPermissions => Array.Empty<(string, bool)>();

            IEnumerable<string> RuntimePermissions => RequiredPermissions.Where(p => p.isRuntime).Select(p => p.androidPermission);

            public override Task<PermissionStatus> CheckStatusAsync()
            {
                var status = PermissionStatus.Granted;
                foreach (var p in RuntimePermissions)
                {
                    var s = GetStatus(p);
                    if (s != PermissionStatus.Granted) { status = s; break; }
                }
                return Task.FromResult(status);
            }

            /// <summary>The user answers with the state set for each permission; a denial is remembered for <see cref="ShouldShowRationale"/>.</summary>
            public override async Task<PermissionStatus> RequestAsync()
            {
                var status = await CheckStatusAsync();
                lock (gate)
                {
                    foreach (var p in RuntimePermissions)
                    {
                        if (GetStatus(p) == PermissionStatus.Denied) deniedOnRequest.Add(p);
                        else deniedOnRequest.Remove(p);
                    }
                }
                return status;
            }

            public override void EnsureDeclared() { }

            public override bool ShouldShowRationale()
            {
                lock (gate) return RuntimePermissions.Any(deniedOnRequest.Contains);
            }
        }

        public class Camera : BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions => new[] { ("android.permission.CAMERA", true) };
        }

        public class Microphone : BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions => new[] { ("android.permission.RECORD_AUDIO", true) };
        }

        public class Phone : BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions => new[]
            {
                ("android.permission.READ_PHONE_STATE", true),
                ("android.permission.CALL_PHONE", true),
            };
        }

        public class LocationWhenInUse : BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions => new[]
            {
                ("android.permission.ACCESS_COARSE_LOCATION", true),
                ("android.permission.ACCESS_FINE_LOCATION", true),
            };
        }

        /// <summary>From Android 10 on, location in the background is a permission of its own.</summary>
        public class LocationAlways : BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions
            {
                get
                {
                    var permissions = new List<(string androidPermission, bool isRuntime)>
                    {
                        ("android.permission.ACCESS_COARSE_LOCATION", true),
                        ("android.permission.ACCESS_FINE_LOCATION", true),
                    };
                    if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version.Major >= 10)
                        permissions.Add(("android.permission.ACCESS_BACKGROUND_LOCATION", true));
                    return permissions.ToArray();
                }
            }
        }
    }
}
