/*
 * Defines a MAUI permission for handling phone calls whose required runtime permissions depend on
 * the OS version. Android 12 or above also needs reading phone numbers and phone state, while
 * older versions need only answering calls.
 */
using System.Collections.Generic;
using System.Linq;
using Gandalf.Classes;
using H.Mobile;
using Microsoft.Maui.ApplicationModel;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace Gandalf.Droid.Platform.Permissions
{
  public class PhoneCallPermissionsSdk31AndAbove : BasePlatformPermission, IPhoneCallPermissionsSdk31AndAbove
  {
    public override (string androidPermission, bool isRuntime)[] RequiredPermissions
    {
      get
      {
        // The version check runs on every read, so callers get the list for the running OS.
        if (H.Mobile.Platform.IsAndroid_12_OrAbove)
        {
          return new List<(string androidPermission, bool isRuntime)>
            {
            (Android.Manifest.Permission.AnswerPhoneCalls, true),
            (Android.Manifest.Permission.ReadPhoneNumbers, true),
            (Android.Manifest.Permission.ReadPhoneState, true),
            }.ToArray();
        }
        else
        {
          return new List<(string androidPermission, bool isRuntime)>
            {
            (Android.Manifest.Permission.AnswerPhoneCalls, true),
            }.ToArray();
        }
      }
    }
  }
}
