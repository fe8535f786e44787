// Stand-in for Android: the system services Context.GetSystemService hands out.
using System;

namespace Android.Content
{
    static class SystemServices
    {
        internal static Java.Lang.Object Create(string name, Context context) => name switch
        {
            Context.WindowService => Android.Views.WindowManager.Instance,
            Context.BluetoothService => new Android.Bluetooth.BluetoothManager(),
            Context.TelephonyService => new Android.Telephony.TelephonyManager(),
            _ => null,
        };
    }
}
