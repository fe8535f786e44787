/*
 * Pairs an app permission kind with its MAUI PermissionStatus; both are settable.
 */
using Gandalf.Classes;
using Microsoft.Maui.ApplicationModel;

namespace Gandalf.CommonPermissions;

public interface IPlatformPermission
{
    GandalfPermissionEnums Permission { get; set; }
    
    PermissionStatus Status { get; set; }
}
