/*
 * Connects the app's VoIP audio routes to the Android Telecom connection held by
 * VoipCallConnectionService. RouteAudio maps Speaker and Earpiece onto the connection's speaker
 * and Bluetooth routes and records a tracking event. The handler attached in the constructor maps
 * the connection's route changes back to VoipAudioRouteChanged. Dispose detaches that handler.
 */
using System;
using Android.OS;
using Android.Telecom;
using Gandalf.Helpers;
using Gandalf.Managers.VoipManager;
using CyveZo.App.Common.Logging;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf.Events;

namespace Gandalf.Droid.Platform.VoIP
{
    public class DroidVoipAudioManager : IVoipAudioManager
    {
        #region Fields

        static readonly ILogger logger = LogProvider.LogManager.GetLogger<DroidVoipAudioManager>();
        readonly ITracker _tracker;

        /// <summary>
        /// True only when a streaming manager was given and all three checks pass: the phone
        /// supports streaming, the hearing system supports streaming, and the aids are bonded as
        /// ASHA. It is sent with each tracked route change.
        /// </summary>
        bool isASHASystem;
        #endregion Fields

        #region Constructor

        public DroidVoipAudioManager(ITracker tracker, IDirectStreamingManager directStreamingManager = null)
        {
            // Requires CurrentVoipCallConnection to exist when the manager is built. The handler
            // stays attached until Dispose.
            VoipCallConnectionService.CurrentVoipCallConnection.CallAudioStateChanged += OnCallAudioStateChanged;
            _tracker = tracker ?? throw new ArgumentNullException(nameof(tracker));

            if (directStreamingManager != null)
            {
                isASHASystem = directStreamingManager.IsMobileDeviceSupportingStreaming() && directStreamingManager.IsHearingSystemSupportingStreaming()
                                                                                          && directStreamingManager.IsHearingAidsBondedAsAsha();
            }
        }

        #endregion Constructor

        #region IVoipAudioManager

        public event EventHandler<VoipAudioRoute> VoipAudioRouteChanged;

        public void Dispose()
        {
            // Unsubscribes only while a connection is still present.
            if (VoipCallConnectionService.CurrentVoipCallConnection != null
                && VoipCallConnectionService.CurrentVoipCallConnection.CallAudioStateChanged != null)
            {
                VoipCallConnectionService.CurrentVoipCallConnection.CallAudioStateChanged -= OnCallAudioStateChanged;
            }
        }

        public void RouteAudio(VoipAudioRoute audioRoute)
        {
            logger.Debug("RouteAudio: {0}", [audioRoute.ToString()]);
            // On these Android versions RouteAudio only logs and returns, so no tracking event is
            // sent and the route is unchanged.
            if (H.Mobile.Platform.IsAndroid_7_0_OrBelow)
            {
                logger.Info("No audio routing in Android 7.1 and below.");
                return;
            }

            // The connection's current route is read before switching, so the event records both
            // the route being left and the one requested.
            _tracker.GetEvent<ILiveAssistanceEvent>().AudioRouteWasChanged(VoipCallConnectionService.CurrentVoipCallConnection.CallAudioState.Route.ToString(),
                                                                                     audioRoute.ToString(), isASHASystem);
            switch (audioRoute)
            {
                case VoipAudioRoute.Speaker:
                    VoipCallConnectionService.CurrentVoipCallConnection.SetAudioRoute(CallAudioRoute.Speaker);
                    break;
                case VoipAudioRoute.Earpiece:
                    // Earpiece maps to the Telecom Bluetooth route. This matches the reverse
                    // mapping in OnCallAudioStateChanged.
                    VoipCallConnectionService.CurrentVoipCallConnection.SetAudioRoute(CallAudioRoute.Bluetooth);
                    break;
                default:
                    // Any route value other than Speaker or Earpiece throws.
                    throw new NotImplementedException();
            }
        }

        void OnCallAudioStateChanged(object sender, CallAudioState e)
        {
            logger.Debug("OnCallAudioStateChanged: {0}", [e.Route]);
            // Only the Bluetooth and Speaker routes raise VoipAudioRouteChanged. Other Telecom
            // routes, such as earpiece or wired headset, are logged and ignored.
            switch (e.Route)
            {
                case CallAudioRoute.Bluetooth:
                    VoipAudioRouteChanged?.Invoke(this, VoipAudioRoute.Earpiece);
                    break;
                case CallAudioRoute.Speaker:
                    VoipAudioRouteChanged?.Invoke(this, VoipAudioRoute.Speaker);
                    break;
            }
        }

        #endregion IVoipAudioManager
    }
}
