using Android.Content;
using Gandalf.ROS.Common;

namespace Gandalf.Droid.Areas.Personal.ROS
{
    public class DeviceBondedHandler : IDeviceBondedHandler
    {
        private readonly Context _context;

        public DeviceBondedHandler(Context context)
        {
            _context = context;
        }

        public void ShowDeviceBondedInfo()
        {
            // Opens the system Bluetooth settings screen by explicit component name; falls back
            // to the generic Bluetooth settings action when a device has no such activity.
            Intent intent = new Intent(Intent.ActionMain, null);
            intent.AddCategory(Intent.CategoryLauncher);
            ComponentName comp = new ComponentName("com.android.settings", "com.android.settings.bluetooth.BluetoothSettings");
            intent.SetComponent(comp);
            // NewTask is required because the context may not be an Activity.
            intent.SetFlags(ActivityFlags.NewTask);
            try
            {
                _context.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                Intent fallback = new Intent(Android.Provider.Settings.ActionBluetoothSettings);
                fallback.SetFlags(ActivityFlags.NewTask);
                _context.StartActivity(fallback);
            }
        }
    }
}
