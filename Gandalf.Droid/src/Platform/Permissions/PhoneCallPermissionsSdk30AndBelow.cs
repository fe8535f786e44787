/*
 * Defines a MAUI permission that asks only for the runtime permission to answer phone calls, with
 * the same list on every OS version.
 */
using System.Collections.Generic;
using System.Linq;
using Gandalf.Classes;
using Microsoft.Maui.ApplicationModel;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace Gandalf.Droid.Platform.Permissions
{
  public class PhoneCallPermissionsSdk30AndBelow : BasePlatformPermission, IPhoneCallPermissionsSdk30AndBelow
  {
    public override (string androidPermission, bool isRuntime)[] RequiredPermissions => new List<(string androidPermission, bool isRuntime)>
    {
      (Android.Manifest.Permission.AnswerPhoneCalls, true)
    }.ToArray();
  }
}
