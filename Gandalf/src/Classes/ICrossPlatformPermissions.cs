/*
 * Defines the app's permission kinds and a service that checks or requests them by enum value. The
 * service reports location and general permission changes through events, opens the app settings
 * and exposes location accuracy. VoIP permissions are requested as a group through a callback
 * rather than a task.
 */
using System;
using System.Threading.Tasks;
using Gandalf.CommonPermissions;
using Microsoft.Maui.ApplicationModel;

namespace Gandalf.Classes;

/// <summary>
/// Callback form used by RequestPermissionsMandatoryForVoip to deliver one combined
/// PermissionStatus.
/// </summary>
public delegate void CrossPlatformPermissionsCallbackDelegate(PermissionStatus permissionStatus);
public enum GandalfPermissionEnums
{
    LocationAlways,
    LocationWhenInUse,
    Camera,
    Microphone,
    /// <summary>
    /// Call answering has two members, split between SDK 30 and below and SDK 31 and above,
    /// matching the two phone-call permission interfaces.
    /// </summary>
    AnswerPhoneCallSdk30AndBelow,
    AnswerPhoneCallSdk31AndAbove,
    FullScreenIntentPermission
}

public interface ICrossPlatformPermissions
{
    event EventHandler<PermissionsChangedEventArgs> OnLocationPermissionsChanged;
    event EventHandler<PermissionChangedEventArgs> OnPermissionChanged;
    void RequestPermissionsMandatoryForVoip(bool forceAll, CrossPlatformPermissionsCallbackDelegate completionHandler);
    Task<PermissionStatus> VoipPermissionStatusAsync();
    Task<PermissionStatus> CheckPermissionStatusAsync(GandalfPermissionEnums permissionType);
    Task<PermissionStatus> RequestPermissionAsync(GandalfPermissionEnums permissionType);
    bool OpenAppSettings();
    LocationAccuracy Accuracy { get; }
}
