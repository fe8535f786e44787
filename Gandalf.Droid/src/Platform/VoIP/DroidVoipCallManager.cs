/*
 * Tracks a single VoIP call on Android and bridges it between the telecom system and the app's
 * view models. AnswerCall marks the call connected, cancels the ringing notification and navigates
 * to the live-assistance screen with the call's session data. RequestSystemToEndCall asks the
 * telecom service to end the call and then runs EndCallAsync. EndCallAsync clears ActiveCall,
 * destroys the current connection, raises UserInitiatedEndCall and waits on an AutoResetEvent.
 * That wait ends when SignalEndCallCanContinue is called or when EndCallTimeoutAsync fires, and
 * the manager then reports itself disconnected.
 */
using System;

using System.Threading;
using System.Threading.Tasks;

using System.ComponentModel;

using Android.App;
using Android.Media;
using Android.Content;

using Android.Telecom;

using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

using H.Mobile;

using Gandalf.Classes;
using Gandalf.Classes.Commands;
using Gandalf.Classes.Messaging;

using CyveZo.App.Model;

using Gandalf.Managers.VoipManager;

using Gandalf.ViewModels.EmailSkypeAssistance;

using Resources;
using Gandalf.ViewModels.OpenTok;

using Gandalf.Extensions;
using Gandalf.Platform.Extensions;

using CyveZo.App.Common.Extensions;
using CyveZo.App.Model.Managers;
using CyveZo.App.Common.Logging;
using Gandalf.Common;
using System.Collections.Generic;
using Android.OS;
using Gandalf.Droid.Platform.OpenTokAudioDriver;
using Gandalf.Droid.Platform.Notifications;

namespace Gandalf.Droid.Platform.VoIP
{
    public class DroidVoipCallManager : IVoipManager
    {

        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<DroidVoipCallManager>();

        private readonly IMvxNavigationService _navigationService;
        private readonly IMvxMessenger _messenger;

        public event EventHandler UserInitiatedEndCall;
        public event EventHandler DeviceStoppedRinging;

        public VoipCallInfo ActiveCall { get; set; }

        public Guid BasicInfoViewModelId { get; set; }

        public bool IsBound { get; set; }

        /// <summary>
        /// Looked up from the application context on every access, so each use gets a new reference
        /// that is null if the service is not a TelecomManager.
        /// </summary>
        TelecomManager _telecomManager => Application.Context.GetSystemService(Context.TelecomService) as TelecomManager;
        bool HasAnswerPhoneCallsPermission => !DroidVoipPermissionHelper.AnswerPhoneCallsPermissionIsMissing;

        bool _isConnecting;

        public bool IsConnecting
        {
            get
            {
                return _isConnecting;
            }
            set
            {
                _isConnecting = value;
                // The event fires on every assignment, even when the value is unchanged, and the
                // same holds for IsConnected.
                RaiseStartingConnectionChanged();
            }
        }

        bool _isConnected;

        public bool IsConnected
        {
            get
            {
                return _isConnected;
            }
            set
            {
                _isConnected = value;
                RaiseConnectedChanged();
            }
        }

        bool _isMicrophoneMuted;

        public bool IsMicrophoneMuted
        {
            get
            {
                return _isMicrophoneMuted;
            }
            set
            {
                _isMicrophoneMuted = value;

                // Raises PropertyChanged with null event args, so listeners get no property name
                // and must re-read the state.
                PropertyChanged?.Invoke(this, null);
            }
        }


        public DroidVoipCallManager(IMvxNavigationService navigationService, IMvxMessenger messenger)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _messenger = messenger ?? throw new ArgumentNullException(nameof(messenger));

            // Guid.Empty until a caller records an id, which CloseViewModelsIfOpen uses to look up
            // the basic info view model.
            BasicInfoViewModelId = default;
        }

        public bool IsInCall()
        {
            return ActiveCall != null;
        }

        public bool IsInCall(object callID)
        {
            // The cast runs only when a call with a CallID is active, and it throws if callID is
            // not a boxed Guid.
            return ActiveCall != null && ActiveCall.CallID != null 
                && ActiveCall.CallID.Equals((System.Guid)callID);
        }

        public bool IsInCall(string sessionId)
        {
            // A null sessionId matches only a payload whose SessionId is also null.
            return ActiveCall != null && ActiveCall.Payload != null 
                && ActiveCall.Payload.SessionId == sessionId;
        }

        public async Task EndCallAsync(ActiveCallbackDelegate completionHandler)
        {
            Logger.Trace(nameof(EndCallAsync));

            // With no active call the handler is still told true, so ending twice reports success
            // both times.
            if (!IsInCall())
            {
                Logger.Warn("EndCallAsync: ActiveCall == null (WARNING)");
                completionHandler?.Invoke(true);
                return;
            }

            // Cleared before teardown, so IsInCall is false from here and a repeated end request
            // stops at the guard above.
            ClearActiveCall();

            try
            {
                // Destroy and the notification cleanup sit inside the try, so a null or failing
                // connection is logged instead of stopping the rest of the end sequence.
                VoipCallConnectionService
                    .CurrentVoipCallConnection
                    .Destroy();

                DeviceStoppedRinging.Raise(EventArgs.Empty);
                VoipNotificationPresenter.ForceCancelNotifications();
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "RequestSystemToEndCall: Exception while ending call");
            }

            // A new event replaces the previous one for each end sequence. It is created before
            // the event is raised, so a handler calling SignalEndCallCanContinue sets this
            // instance.
            _continueEndCallSignal = new AutoResetEvent(false);
            UserInitiatedEndCall.Raise(EventArgs.Empty);

            Logger.Debug("EndCallAsync, Waiting for signal to continue ending the call");

            // Not awaited. It sets the signal at once when not connected, or after 5 seconds
            // otherwise, which bounds the wait below.
            _ = EndCallTimeoutAsync();

            // The blocking WaitOne runs on a thread-pool thread, so the calling thread is not
            // held.
            await Task.Run(() => _continueEndCallSignal.WaitOne());

            Logger.Debug("EndCallAsync, got signal to continue ending the call");

            IsConnected = false;
            PropertyChanged?.Invoke(this, null);
            completionHandler?.Invoke(true);
        }

        public void RequestSystemToEndCall()
        {
            Logger.Trace(nameof(RequestSystemToEndCall));

            if (!IsInCall())
            {
                Logger.Warn("RequestSystemToEndCall: ActiveCall == null (WARNING)");
                return;
            }

            try
            {
                RequestSystemToMuteMicrophone(false);

                // Without the permission the telecom calls are skipped, but the call is still
                // ended locally below.
                if (HasAnswerPhoneCallsPermission)
                {
                    // On Android 8.x the TelecomManager wrapper is disposed instead of EndCall
                    // being called.
                    if (H.Mobile.Platform.IsAndroid_8_X)
                    {
                        _telecomManager?.Dispose();
                    }
                    else
                    {
                        _telecomManager?.EndCall();
                    }

                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "RequestSystemToEndCall: Exception while ending call");
            }

            // Not awaited, and the returned task completes only after the end signal or the
            // timeout.
            _ = EndCallAsync(null);
        }

        public void RequestSystemToMuteMicrophone(bool muted)
        {
            Logger.Debug("RequestSystemToMuteMicrophone: muted = {0}", muted);

            if (!IsInCall())
            {
                Logger.Warn("RequestSystemToMuteMicrophone: ActiveCall == null (WARNING)");
                return;
            }

            try
            {
                var audioManager = Application.Context.GetSystemService(Context.AudioService) as AudioManager;
                // The audio mode is switched to in-call before the mute flag is applied.
                audioManager.Mode = Mode.InCall;

                audioManager.MicrophoneMute = muted;

            }
            catch (Exception exception)
            {
                Logger.Error(exception, nameof(RequestSystemToMuteMicrophone));
            }
        }

        public void AnswerCall(VoipCallInfo callInfo, ActiveCallbackDelegate completionHandler)
        {
            Logger.Info(nameof(AnswerCall));

            // Only an established call blocks answering, so while IsConnecting is true a second
            // answer proceeds.
            if (!IsConnecting && IsConnected)
            {
                Logger.Warn("Return: AnswerCall, Already Connected which means already in a call");
                completionHandler?.Invoke(false);
                return;
            }

            MvvmCross.Mvx.IoCProvider.Resolve<IConnectionManager>()
                .ResumeDiscovery();

            DeviceStoppedRinging.Raise(EventArgs.Empty);
            VoipNotificationPresenter.ForceCancelNotifications();

            // Setting IsConnecting true then false raises StartingConnectionChanged twice, then
            // ConnectedChanged once, with no work in between.
            IsConnecting = true;

            IsConnecting = false;
            IsConnected = true;

            // The handler is told success before navigation starts, and navigation finishes
            // asynchronously after this method returns.
            completionHandler?.Invoke(true);

            PresentLiveSupportActivity(callInfo);
        }

        public void ClearActiveCall()
        {
            ActiveCall = null;
        }

        private AutoResetEvent _continueEndCallSignal = new AutoResetEvent(false);

        private async Task EndCallTimeoutAsync()
        {
            Logger.Debug("EndCallTimeoutAsync, Waiting");

            // IsConnected is read once at the start, and a later change does not shorten the 5000
            // ms delay.
            if (IsConnected)
            {
                await Task.Delay(5000);
            }

            Logger.Debug("EndCallTimeoutAsync, Timeout");
            // If SignalEndCallCanContinue already released the wait, this leaves the old event
            // signalled, and the next EndCallAsync replaces it with a new one.
            _continueEndCallSignal.Set();
        }

        private async void PresentLiveSupportActivity(VoipCallInfo callInfo)
        {
            // Closes an earlier live-assistance or basic-info screen before navigating.
            CloseViewModelsIfOpen();

            // The call data is flattened to strings, and CallID uses the Guid's ToString form.
            var navigationParameters = new Dictionary<string, string>
            {
                { "SessionID", callInfo.Payload.SessionId },
                { "TokenID", callInfo.Payload.TokenId },
                { "ApiKey", callInfo.Payload.ApiKey },
                { "CallID", callInfo.CallID.ToString() },
                { "CallerName", callInfo.Payload.CallerName }
            };

            await _navigationService.Navigate<LiveAssistanceViewModel, Dictionary<string, string>>
                (navigationParameters);

            Logger.Info($"{nameof(PresentLiveSupportActivity)}: Navigated to LiveAssistanceViewModel");
        }

        public void RequestSystemToAnswerCall()
        {
            Logger.Trace(nameof(RequestSystemToAnswerCall));

            if (!HasAnswerPhoneCallsPermission)
            {
                Logger.Error("AnswerPhoneCallsPermission not granted");
                // Without the permission the call is not accepted, and the ringer is silenced
                // instead.
                _telecomManager?.SilenceRinger();
                return;
            }

            try
            {
                // If ActiveCall is null, the NullReferenceException is caught and logged below and
                // the call is not accepted.
                ActiveCall.Accepted = DateTime.Now;                

                _telecomManager.AcceptRingingCall();
                VoipCallConnectionService.CurrentVoipCallConnection.SetActive();
            }
            catch (Exception exception)
            {
                Logger.Error(exception, nameof(RequestSystemToAnswerCall));
            }
        }

        public void SetupOpenTokAudioDriver()
        {
            Logger.Debug($"{nameof(SetupOpenTokAudioDriver)}");
            try
            {
                // On first setup, a new BypassAudioDevice becomes both the SDK's audio device and
                // the shared instance. Later calls reinitialize that same instance's capturer and
                // renderer.
                if (Com.Opentok.Android.AudioDeviceManager.AudioDevice == null)
                {
                    Com.Opentok.Android.AudioDeviceManager.AudioDevice = BypassAudioDevice.Instance = new BypassAudioDevice(Application.Context, false);
                }
                else
                {
                    BypassAudioDevice.Instance.Initialize(Application.Context, false);
                    BypassAudioDevice.Instance.InitCapturer();
                    BypassAudioDevice.Instance.InitRenderer();
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception, $"{nameof(SetupOpenTokAudioDriver)} Exception");
            }
        }

        private void CloseViewModelsIfOpen()
        {
            // A live-assistance view model that has not reached its end view takes priority, and
            // the basic-info screen is then left untouched.
            if (LiveAssistanceViewModel != null && !LiveAssistanceViewModel.DidNavigateToEndView)
            {
                Logger.Error($"Closing {nameof(LiveAssistanceViewModel)}");
                LiveAssistanceViewModel.LiveSupportVMClose(true);
                return;
            }

            if (IsBound)
            {
                try
                {
                    // A KeyNotFoundException from this lookup is logged and otherwise ignored.
                    var stateManager = MvvmCross.Mvx.IoCProvider.GetSingleton<TAStateManager>();
                    var viewModel = stateManager[BasicInfoViewModelId].ViewModel;

                    if (viewModel is BasicInfoPageViewModel)
                    {
                        var basicInfoViewModel = viewModel as BasicInfoPageViewModel;

                        // Session-ended and general-error screens get CloseThis set to false
                        // before OnClose, and every other basic-info view model is simply closed.
                        if (basicInfoViewModel is SessionEndedViewModel)
                        {
                            (basicInfoViewModel as SessionEndedViewModel).CloseThis = false;
                            basicInfoViewModel.OnClose();
                        }
                        else if (basicInfoViewModel is GeneralErrorViewModel)
                        {
                            (basicInfoViewModel as GeneralErrorViewModel).CloseThis = false;
                            basicInfoViewModel.OnClose();
                        }
                        else
                        {
                            basicInfoViewModel.OnClose();
                        }
                    }
                }
                catch (KeyNotFoundException keyNotFoundException)
                {
                    Logger.Error(keyNotFoundException, nameof(CloseViewModelsIfOpen));
                }
            }
        }

        #region ActiveCallStateChange
        public event ActiveCallStateChangedDelegate StartingConnectionChanged;
        internal void RaiseStartingConnectionChanged()
        {
            StartingConnectionChanged?.Invoke();
        }

        public event ActiveCallStateChangedDelegate ConnectedChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        internal void RaiseConnectedChanged()
        {
            ConnectedChanged?.Invoke();
        }
        #endregion

        public LiveAssistanceViewModel LiveAssistanceViewModel { get; set; }

        /// <summary>
        /// Releases the wait in EndCallAsync. Call it only after UserInitiatedEndCall has been
        /// raised, because EndCallAsync replaces the event just before raising it.
        /// </summary>
        public void SignalEndCallCanContinue()
        {
            _continueEndCallSignal.Set();
        }
    }

}
