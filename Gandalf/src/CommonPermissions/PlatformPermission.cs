using Gandalf.Classes;
using Microsoft.Maui.ApplicationModel;

namespace Gandalf.CommonPermissions;

/// <inheritdoc />
public class PlatformPermission : IPlatformPermission
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PlatformPermission"/> class.
    /// </summary>
    public PlatformPermission()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PlatformPermission"/> class.
    /// </summary>
    /// <param name="permission"></param>
    /// <param name="status"></param>
    public PlatformPermission(GandalfPermissionEnums permission, PermissionStatus status)
    {
        // Both values are plain settable properties, so the parameterless constructor leaves them
        // at their enum defaults.
        Permission = permission;
        Status = status;
    }

    /// <inheritdoc />
    public GandalfPermissionEnums Permission { get; set; }

    /// <inheritdoc />
    public PermissionStatus Status { get; set; }
}
