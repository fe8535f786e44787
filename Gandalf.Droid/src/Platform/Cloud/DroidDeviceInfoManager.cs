using Gandalf.Managers;
using CyveZo.App.Cloud;

namespace Gandalf.Droid.Platform.Cloud;

/// <summary>
/// Builds the device info for cloud registration from the device's Android id.
/// </summary>
public class DroidDeviceInfoManager : IDeviceInfoManager
{
    public IDeviceInfo CreateDeviceInfo(string pnsHandle)
    {
        var context = Android.App.Application.Context;
        var deviceId = Android.Provider.Settings.Secure.GetString(context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
        return new AndroidDeviceInfo(deviceId, pnsHandle, context);
    }
}
