// Stand-in for Android: the system services Context.GetSystemService hands out.
using System;

namespace Android.Content
{
    static class SystemServices
    {
        /// <summary>
        /// The alarm and clipboard names fall through to null here, whereas Android returns an
        /// AlarmManager and a ClipboardManager for them.
        /// </summary>
        internal static Java.Lang.Object Create(string name, Context context) => name switch
        {
            Context.WindowService => Android.Views.WindowManager.Instance,
            Context.BluetoothService => new Android.Bluetooth.BluetoothManager(),
            Context.NotificationService => Android.App.NotificationManager.Instance,
            Context.InputMethodService => Android.Views.InputMethods.InputMethodManager.Instance,
            Context.ConnectivityService => Android.Net.ConnectivityManager.Instance,
            Context.VibratorService => Android.OS.Vibrator.Instance,
            Context.LocationService => new Android.Locations.LocationManager(),
            Context.PowerService => new Android.OS.PowerManager(),
            "wifi" => new Android.Net.Wifi.WifiManager(),
            Context.TelecomService => Android.Telecom.TelecomManager.Instance,
            Context.ActivityService => new Android.App.ActivityManager(),
            Context.KeyguardService => new Android.App.KeyguardManager(),
            Context.AudioService => new Android.Media.AudioManager(),
            Context.TelephonyService => new Android.Telephony.TelephonyManager(),
            _ => null,
        };
    }
}
