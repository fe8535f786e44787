/*
 * Broadcast receiver that passes every received intent, with its context, to a BLEDroidManager's
 * OnReceive. The JNI-handle constructor also takes the manager, so the forwarding target is set
 * whichever way the receiver is created.
 */
using Android.Bluetooth;
using Android.Content;
using Android.Runtime;
using CyveZo.App.BLE;
using CyveZo.App.Common.Logging;

namespace CyveZo.App.BLE.Droid
{
    internal class BluetoothStateListener : BroadcastReceiver
    {
        BLEDroidManager _destination;

        public BluetoothStateListener(BLEDroidManager destination, System.IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            _destination = destination;
        }

        public BluetoothStateListener(BLEDroidManager destination)
        {
            _destination = destination;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            _destination.OnReceive(context, intent);
        }
    }
}
