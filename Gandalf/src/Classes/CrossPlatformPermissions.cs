/*
 * Checks and requests runtime permissions for camera, microphone, location, answering phone calls
 * and full-screen intents. It uses MAUI Permissions or services resolved from the MvvmCross IoC
 * container, and reports changes through OnPermissionChanged. RequestPermissionAsync turns the
 * async-void worker into an awaitable task through a TaskCompletionSource. The worker returns
 * early when the permission is already granted and otherwise prompts on the main thread. The VoIP
 * flow chains callback-based requests: on Android it asks for the phone-call permission and
 * registers the phone account, then every platform asks for microphone, camera and full-screen
 * intent. It stops at the first status that is not granted unless forceAll is set.
 */
using Gandalf.Managers.VoipManager;
using H.Mobile;
using MvvmCross;
using Microsoft.Maui.ApplicationModel;
using CyveZo.App.Common.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.CommonPermissions;
using PermissionStatus = Microsoft.Maui.ApplicationModel.PermissionStatus;
using Platform = H.Mobile.Platform;

namespace Gandalf.Classes
{
    public class CrossPlatformPermissions : ICrossPlatformPermissions
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<CrossPlatformPermissions>();

        public virtual event EventHandler<PermissionsChangedEventArgs> OnLocationPermissionsChanged;
        public virtual event EventHandler<PermissionChangedEventArgs> OnPermissionChanged;

        /// <summary>
        /// Starts the request without awaiting its task, then polls the status every 50 ms until it
        /// is no longer Unknown. This is the path used for LocationAlways on iOS 14 and above.
        /// </summary>
        public async Task<PermissionStatus> RequestAsync_Fixed<TPermission>() where TPermission : Permissions.BasePermission, new()
        {
            Permissions.RequestAsync<TPermission>();
            PermissionStatus status;
            while ((status = await Permissions.CheckStatusAsync<TPermission>()) == PermissionStatus.Unknown)
            {
                await Task.Delay(50);
            }
            return status;
        }

        /// <summary>
        /// Returns before any prompt completes, because the request tasks are discarded here. The
        /// outcome arrives only through completionHandler. On Android the phone-call permission
        /// comes first; non-Android platforms go straight to the microphone chain.
        /// </summary>
        public void RequestPermissionsMandatoryForVoip(bool forceAll, CrossPlatformPermissionsCallbackDelegate completionHandler)
        {

            if (Platform.IsAndroid)
            {
                ////Request phone Call permission.
                RequestPermissionAsync(GandalfPermissionEnums.AnswerPhoneCallSdk31AndAbove, (answerPhoneCallPermissionStatus) =>
                {
                    //after phone call permission granted, register PhoneAccount (listen to incoming call via ConnectionService)
                    if (answerPhoneCallPermissionStatus == PermissionStatus.Granted)
                    {
                        // Registration runs only after the phone-call permission is granted. A
                        // false result ends the chain below with Unknown.
                        if (Mvx.IoCProvider.Resolve<IDroidVoipCallingPrepManager>().RegisterPhoneAccount())
                        {
                            RequestMicCameraAndFullScreenIntent(forceAll, completionHandler);
                        }
                        else
                        {
                            // If registration fails, completionHandler gets Unknown, as other
                            // errors here do.
                            Logger.Error("Error in Registering Phone Account. App will not be able to start LA calls.");
                            completionHandler?.Invoke(PermissionStatus.Unknown);
                        }
                    }
                    else
                    {
                        completionHandler?.Invoke(answerPhoneCallPermissionStatus);
                    }
                });
            }
            else
            {
                //Request Camera/Mic permission.
                RequestMicCameraAndFullScreenIntent(forceAll, completionHandler);
            }
        }

        /// <summary>
        /// Requests in order: microphone, then camera, then full-screen intent. Example: with
        /// forceAll false and the microphone denied, the handler gets Denied and the camera is
        /// never asked for. With forceAll true, microphone denied, camera granted and full screen
        /// granted, the handler gets Granted, because only the last step's status is passed on.
        /// </summary>
        private void RequestMicCameraAndFullScreenIntent(bool forceAll, CrossPlatformPermissionsCallbackDelegate completionHandler)
        {
            //Request Camera Mic  permission first.
            RequestPermissionAsync(GandalfPermissionEnums.Microphone, (microphonePermissionStatus) =>
            {
                if (microphonePermissionStatus == PermissionStatus.Granted || forceAll)
                {
                    //Request Camera permission after microphone permission.
                    RequestPermissionAsync(GandalfPermissionEnums.Camera, (cameraPermissionStatus) =>
                    {

                        if (cameraPermissionStatus == PermissionStatus.Granted || forceAll)
                        {
                            //Request Full Screen Intent Permission, only applicable for Android.
                            RequestPermissionAsync(GandalfPermissionEnums.FullScreenIntentPermission, (fullScreenStatus) =>
                            {
                                // When the chain reaches this step, the handler receives only the
                                // full-screen status, not a combined one.
                                completionHandler?.Invoke(fullScreenStatus);
                            });
                        }
                        else
                        {
                            completionHandler?.Invoke(cameraPermissionStatus);
                        }
                    });
                }
                else
                {
                    completionHandler?.Invoke(microphonePermissionStatus);
                }
            });
        }

        /// <summary>
        /// Checks without prompting, in order: on Android, phone call then full-screen intent; then
        /// microphone and camera on all platforms. The first Denied returns Denied, and other
        /// statuses such as Unknown fall through to the next check. Example: microphone Granted and
        /// camera Restricted gives Restricted.
        /// </summary>
        public async Task<PermissionStatus> VoipPermissionStatusAsync()
        {
            if (Platform.IsAndroid)
            {
                //If phone call permission is denied, no point in checking on mic and camera permission.
                if (await CheckPermissionStatusAsync(GandalfPermissionEnums.AnswerPhoneCallSdk31AndAbove) == PermissionStatus.Denied)
                {
                    return PermissionStatus.Denied;
                }

                PermissionStatus fullScreenIntentPermission = await CheckPermissionStatusAsync(GandalfPermissionEnums.FullScreenIntentPermission);
                Logger.Trace("fullScreenIntentPermission = {0}", fullScreenIntentPermission);
                if (fullScreenIntentPermission == PermissionStatus.Denied)
                {
                    return PermissionStatus.Denied;
                }
            }

            PermissionStatus microphonePermissionStatus = await CheckPermissionStatusAsync(GandalfPermissionEnums.Microphone);
            Logger.Trace("microphonePermissionStatus = {0}", microphonePermissionStatus);
            if (microphonePermissionStatus == PermissionStatus.Denied)
            {
                return PermissionStatus.Denied;
            }

            PermissionStatus cameraPermissionStatus = await CheckPermissionStatusAsync(GandalfPermissionEnums.Camera);
            Logger.Trace("cameraPermissionStatus = {0}", cameraPermissionStatus);
            return cameraPermissionStatus;
        }

        /// <summary>
        /// Maps each enum value to a status check. The phone-call values use IoC services on
        /// Android and MAUI Phone elsewhere, and the full-screen intent always uses the IoC
        /// service. Only exceptions thrown while obtaining the task are caught here and turned into
        /// Unknown; a task that faults later is passed through unchanged.
        /// </summary>
        public virtual Task<PermissionStatus> CheckPermissionStatusAsync(GandalfPermissionEnums permissionType)
        {
            try
            {
                switch (permissionType)
                {
                    case GandalfPermissionEnums.Camera:
                        return Permissions.CheckStatusAsync<Permissions.Camera>();
                    case GandalfPermissionEnums.Microphone:
                        return Permissions.CheckStatusAsync<Permissions.Microphone>();
                    case GandalfPermissionEnums.LocationAlways:
                        return Permissions.CheckStatusAsync<Permissions.LocationAlways>();
                    case GandalfPermissionEnums.LocationWhenInUse:
                        return Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                    case GandalfPermissionEnums.AnswerPhoneCallSdk30AndBelow:
                        if (Platform.IsAndroid)
                        {
                            return Mvx.IoCProvider.Resolve<IPhoneCallPermissionsSdk30AndBelow>().CheckStatusAsync();
                        }
                        else
                        {
                            return Permissions.CheckStatusAsync<Permissions.Phone>();
                        }
                    case GandalfPermissionEnums.AnswerPhoneCallSdk31AndAbove:
                        if (Platform.IsAndroid)
                        {
                            return Mvx.IoCProvider.Resolve<IPhoneCallPermissionsSdk31AndAbove>().CheckStatusAsync();
                        }
                        else
                        {
                            return Permissions.CheckStatusAsync<Permissions.Phone>();
                        }
                    case GandalfPermissionEnums.FullScreenIntentPermission:
                        return Mvx.IoCProvider.Resolve<IFullScreenIntentPermission>().CheckStatus();
                    default:
                        // Unmapped values end up in the catch below and yield Unknown.
                        throw new ArgumentException("Unknown enum value", nameof(permissionType));
                }

            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error occured in {0}", nameof(CheckPermissionStatusAsync));
            }

            return Task.FromResult(PermissionStatus.Unknown);
        }

        /// <summary>
        /// Bridges the callback-free worker to an awaitable result. The worker completes the source
        /// on every normal path.
        /// </summary>
        public async Task<PermissionStatus> RequestPermissionAsync(GandalfPermissionEnums permissionType)
        {
            var tcs = new TaskCompletionSource<PermissionStatus>();
            DoRequestPermissionStatus(permissionType, tcs);
            return await tcs.Task;
        }

        /// <summary>
        /// Being async void, this method can't pass exceptions to its caller, so the outer catch
        /// completes the source with Unknown.
        /// </summary>
        private async void DoRequestPermissionStatus(GandalfPermissionEnums permissionType, TaskCompletionSource<PermissionStatus> taskCompletionSource)
        {
            try
            {
                Logger.Trace("DoRequestPermissionStatus for {0}", permissionType);
                // An already granted permission completes at once, with no prompt and no
                // OnPermissionChanged from this method.
                var status = await CheckPermissionStatusAsync(permissionType);
                if (status == PermissionStatus.Granted)
                {
                    Logger.Trace("Already granted");
                    taskCompletionSource.SetResult(status);
                    return;
                }

                // MAUI permission requests must be made on the main thread, so the prompt switch
                // runs there.
                await Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    // Stays Unknown if the switch throws. It also stays Unknown on the Android 14+
                    // full-screen branch, which awaits the dialog without assigning a status.
                    PermissionStatus result = PermissionStatus.Unknown;

                    Logger.Trace("Requesting permission for {0}", permissionType);
                    try
                    {
                        switch (permissionType)
                        {
                            case GandalfPermissionEnums.Camera:
                                result = await Permissions.RequestAsync<Permissions.Camera>();
                                break;
                            case GandalfPermissionEnums.Microphone:
                                result = await Permissions.RequestAsync<Permissions.Microphone>();
                                break;
                            case GandalfPermissionEnums.LocationAlways:
                                if (Platform.IsIOS_14_OrAbove)
                                {
                                    // On iOS 14 and above, LocationAlways goes through the polling
                                    // variant above, which waits until the status leaves Unknown.
                                    result = await RequestAsync_Fixed<Permissions.LocationAlways>();
                                    break;
                                }
                                result = await Permissions.RequestAsync<Permissions.LocationAlways>();
                                break;
                            case GandalfPermissionEnums.LocationWhenInUse:
                                result = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                                break;
                            case GandalfPermissionEnums.AnswerPhoneCallSdk30AndBelow:
                                if (Platform.IsAndroid)
                                {
                                    result = await Mvx.IoCProvider.Resolve<IPhoneCallPermissionsSdk30AndBelow>().RequestAsync();
                                }
                                else
                                {
                                    result = await Permissions.RequestAsync<Permissions.Phone>();
                                }

                                break;
                            case GandalfPermissionEnums.FullScreenIntentPermission:
                                if (Platform.IsAndroid_14_OrAbove)
                                {
                                    await Mvx.IoCProvider.Resolve<IFullScreenIntentPermission>().RequestWithDialog();
                                }
                                else
                                {
                                    // Below Android 14 there is nothing to request, so full-screen
                                    // intent counts as granted.
                                    result = PermissionStatus.Granted;
                                }
                                
                                break;
                            case GandalfPermissionEnums.AnswerPhoneCallSdk31AndAbove:
                                if (Platform.IsAndroid)
                                {
                                    result = await Mvx.IoCProvider.Resolve<IPhoneCallPermissionsSdk31AndAbove>().RequestAsync();
                                }
                                else
                                {
                                    result = await Permissions.RequestAsync<Permissions.Phone>();
                                }

                                break;
                            default:
                                {
                                    taskCompletionSource.SetResult(PermissionStatus.Unknown);
                                    throw new ArgumentException("Unknown enum value", nameof(permissionType));
                                }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error occured in RequestPermissionAsync");
                    }

                    Logger.Info("RequestPermissionAsync got result: " + result.ToString());

                    // The awaiting caller is completed before subscribers are notified of the same
                    // status.
                    taskCompletionSource.SetResult(result);

                    var permission = new PlatformPermission(permissionType, result);

                    OnPermissionChanged?.Invoke(this, new PermissionChangedEventArgs(permission));

                    return result;
                });
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error occured in RequestPermissionAsync");
                taskCompletionSource.SetResult(PermissionStatus.Unknown);
            }
        }

        /// <summary>
        /// Returns true when the settings screen was opened without an exception, and false after
        /// logging one.
        /// </summary>
        public bool OpenAppSettings()
        {
            try
            {
                AppInfo.ShowSettingsUI();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error occured in {0}", nameof(OpenAppSettings));
            }
            return false;
        }

        /// <summary>
        /// Callback form used by the VoIP chain. It awaits the worker, then calls the handler, then
        /// raises OnPermissionChanged. When a prompt was shown, the worker has already raised an
        /// event for the same request.
        /// </summary>
        private async Task RequestPermissionAsync(GandalfPermissionEnums permissionType, CrossPlatformPermissionsCallbackDelegate completionHandler)
        {
            PermissionStatus status = await RequestPermissionAsync(permissionType);

            completionHandler?.Invoke(status);

            var permission = new PlatformPermission(permissionType, status);

            OnPermissionChanged?.Invoke(this, new PermissionChangedEventArgs(permission));
        }

        /// <summary>
        /// Raises the aggregate location event first, then one OnPermissionChanged per entry.
        /// ToDictionary throws ArgumentException if two entries share a Permission.
        /// </summary>
        protected void LocationPermissionsChanged(List<IPlatformPermission> permissions)
        {
            var eventArgs = new PermissionsChangedEventArgs(permissions.ToDictionary(x => x.Permission, x => x.Status));
            OnLocationPermissionsChanged?.Invoke(this, eventArgs);
            permissions.ForEach(permission => OnPermissionChanged?.Invoke(this, new PermissionChangedEventArgs(permission)));
        }

        /// <summary>
        /// Lets subclasses report a single status change through the same event as the request
        /// path.
        /// </summary>
        protected void RaisePermissionChanged(GandalfPermissionEnums permission, PermissionStatus status)
        {
            var platformPermission = new PlatformPermission(permission, status);
            OnPermissionChanged?.Invoke(this, new PermissionChangedEventArgs(platformPermission));
        }

        /// <summary>
        /// Subclasses override this. The base always reports Unknown.
        /// </summary>
        public virtual LocationAccuracy Accuracy => LocationAccuracy.Unknown;
    }
}
