/*
 * Defines the MAUI permission for Android's post-notifications runtime permission, used by the
 * notification permission manager's check and request calls.
 */
using Microsoft.Maui.ApplicationModel;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace Gandalf.Droid.Platform.Permissions
{
  public class PostNotifications : BasePlatformPermission
  {
    public override (string androidPermission, bool isRuntime)[] RequiredPermissions => new[]
    {
            (Android.Manifest.Permission.PostNotifications, true)
        };
  }
}
