using Gandalf.Classes;
using Microsoft.Maui.ApplicationModel;

namespace Gandalf.CommonPermissions;

/// <inheritdoc />
public class IOSLocationPermission : PlatformPermission
{
    /// <summary>
    /// Initializes a new instance of the <see cref="IOSLocationPermission"/> class.
    /// </summary>
    public IOSLocationPermission()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="IOSLocationPermission"/> class.
    /// </summary>
    /// <param name="permission"></param>
    /// <param name="status"></param>
    /// <param name="accuracy"></param>
    public IOSLocationPermission(GandalfPermissionEnums permission, PermissionStatus status, LocationAccuracy accuracy)
        : base(permission, status)
    {
        // Accuracy is stored beside the permission and status that the base class holds.
        Accuracy = accuracy;
    }

    /// <summary>
    /// Get or sets the user's accuracy authorization
    /// </summary>
    public LocationAccuracy Accuracy { get; set; }
}
