/*
 * Runs one live-assistance video call from the moment it is accepted until an end screen is shown.
 * Prepare reads the session ids from the navigation parameters and starts a background chain:
 * report acceptance to the cloud, connect the video session, wire the remote fitting state machine
 * and chat receiver, then check VoIP permissions before answering the system call. Handlers for
 * the voip manager, video call manager, audio manager and state machine keep audio routing, camera
 * streams, chat history and progress UI in step. Every exit path ends in
 * TearDownProxyConnectionAsync, which detaches handlers, ends the session and, guarded by
 * _closing, navigates to an end view only once.
 */
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Plugin.Messenger;
using Gandalf.Classes;
using Gandalf.Extensions;
using Gandalf.Managers;
using Gandalf.Managers.VoipManager;
using Gandalf.ViewModels.Base;
using CyveZo.App.BLE;
using CyveZo.App.Cloud;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.Managers;
using Gandalf.OpenTok.Classes;
using Gandalf.OpenTok.RemoteDevice;
using Gandalf.OpenTok.SignalProtocol;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Events;
using CyveZo.App.Tracking.External;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;
using Gandalf.OpenTok.Refactoring;


using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Gandalf.Helpers;
using Resource = Resources.Strings;

namespace Gandalf.ViewModels.OpenTok
{
    /// <summary>
    /// The navigation parameter is a string dictionary read by Prepare. The constructor already
    /// subscribes to voip manager and app state events and registers the instance on the voip
    /// manager, so each instance belongs to a single call from construction until teardown.
    /// </summary>
    public class LiveAssistanceViewModel : BaseViewModel<Dictionary<string, string>>
    {
        /// <summary>
        /// Holds sent and received chat messages in arrival order and is handed by reference to the
        /// chat view each time it opens. Teardown detaches both chat handlers before clearing the
        /// list and setting it to null.
        /// </summary>
        private List<ChatMessage> _chatMessagesHistory = new List<ChatMessage>();

        /// <summary>
        /// Raised only by the hang-up button of the closing dialog.
        /// </summary>
        public event EventHandler EndVoipCall;

        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<LiveAssistanceViewModel>();

        /// <summary>
        /// Kept even while video is disabled; only the LocalCameraStream getter hides it.
        /// </summary>
        private object _localCameraStream;
        private object _remoteCameraStream;

        /// <summary>
        /// Set once by ShowEndViewAsync so that, of the many paths that call teardown, only the
        /// first navigates to an end view.
        /// </summary>
        private bool _closing;
        /// <summary>
        /// Becomes true only after the video session reports a connection; HandleLoadChatCommand
        /// refuses to open chat before that.
        /// </summary>
        private bool _didConnect;
        /// <summary>
        /// Key of the chat view model's entry in the state manager, which CloseChatView uses to
        /// find the view model it must close.
        /// </summary>
        private Guid _chatViewModelId;
        /// <summary>
        /// Lets teardown and the state machine handler close the "are you sure" dialog only while
        /// it is shown; both dialog buttons clear it.
        /// </summary>
        private bool _closingDialogIsVisible;

        readonly ITracker _tracker;
        private IVideoCallManager _videoCallManager;
        private readonly ICrossPlatformPermissions _crossPlatformPermissions;
        private readonly IVoipManager _voipManager;
        private readonly IVoipCloudWrapper _voipCloudWrapper;
        private readonly ILocalNotification _localNotification;
        protected readonly IAppStateManager _appStateManager;

        readonly MvxInteraction _callEndedInteraction = new MvxInteraction();

        private readonly TAStateManager _stateManager;
        private readonly IHearingModel _hearingModel;
        private readonly INetworkMonitor _networkMonitor;
        private readonly Persistence.IPersistenceManager _persistenceManager;
        private RemoteFittingFlowStateMachine _remoteFittingFlowStateMachine;

        /// <summary>
        /// Last audio status reported for the remote subscriber; RouteAudio copies it into the next
        /// field so a later unmute can trigger one more reroute.
        /// </summary>
        private AudioStatus _hcpAudioStatus;
        private AudioStatus _hcpAudioStatusWhenAudioWasRouted;
        private IVoipAudioManager _voipAudioManager;
        /// <summary>
        /// Computed once in the constructor and stays false when no direct streaming manager is
        /// injected, which turns off the Android audio workaround.
        /// </summary>
        private bool _isASHASystem;

        /// <summary>
        /// Cancelled only by the hang-up button; its token is passed to Prepare's Task.Run and to
        /// the StartVideoCall chain, so work not yet started is skipped after a hang-up.
        /// </summary>
        private CancellationTokenSource _startCallCancellationTokenSource;
        private CancellationToken _startCallCancellationToken;

        /// <summary>
        /// Set by LiveSupportVMClose(true) so a pending or retried navigation to the end view stops
        /// instead of pushing a view after this one was closed.
        /// </summary>
        private bool _abortNavigateToEndViewAsync;

        /// <summary>
        /// Replaced with a fresh unsignalled event on every WaitUntilAppStateChanges call; the app
        /// state handler at the end of the class sets it.
        /// </summary>
        AutoResetEvent _appStateChangedSignal = new AutoResetEvent(false);

        public string SessionID => _sessionId;
        public string TokenID => _tokenId;
        public string ApiKey => _apiKey;
        public string CallID => _callId;
        /// <summary>
        /// Set only after one of the end views has been navigated to without an exception.
        /// </summary>
        public bool DidNavigateToEndView { get; internal set; }
        public bool IsChatViewOpen { get; set; }

        private string _sessionId;
        private string _tokenId;
        private string _apiKey;
        private string _callId;
        /// <summary>
        /// Read from the "FakeIsInCall" parameter; CheckPermissionsMandatoryForVoip treats it like
        /// a real active call when deciding whether to ask for permissions now.
        /// </summary>
        private bool _fakeIsInCall;
        private string _callerName;
        private VoipCallInfo _callInfo;

        private IMessageReceiver ChatMessageReceiver { get; set; }
        /// <summary>
        /// Reset each time a remote stream is created and set after the first non-HI route change
        /// on an Android ASHA system, so the reroute to HI happens once per remote stream.
        /// </summary>
        private bool _isASHAWorkAroundDone;

        public IMvxInteraction CallEndedInteraction => _callEndedInteraction;

        private LiveAssistanceUIViewModel _liveAssistanceUI;

        /// <summary>
        /// Handlers change properties inside this child view model and then raise a change for the
        /// whole property, so bindings refresh after each batch of changes.
        /// </summary>
        public LiveAssistanceUIViewModel LiveAssistanceUI
        {
            get => _liveAssistanceUI;
            set => SetProperty(ref _liveAssistanceUI, value);
        }

        /// <summary>
        /// Returns null while VideoDisabled is true, so the binding shows no local preview; the
        /// VideoDisabled setter raises a change for this property so the getter is read again.
        /// </summary>
        public object LocalCameraStream
        {
            get
            {
                if (VideoDisabled)
                {
                    return null;
                }

                return this._localCameraStream;
            }
            set
            {
                logger.Trace("LocalCameraStream is {0}", value);
                SetProperty(ref _localCameraStream, value);
            }
        }

        public object RemoteCameraStream
        {
            get { return this._remoteCameraStream; }
            set
            {
                logger.Trace("RemoteCameraStream is {0}", value);
                SetProperty(ref _remoteCameraStream, value);
            }
        }

        private bool _audioDisabled;

        /// <summary>
        /// Every set, even to the same value, pushes both publish flags to the video call manager
        /// together with the current VideoDisabled. Example: AudioDisabled true with VideoDisabled
        /// false gives HIUserStatus(false, true), so audio publishing stops and video publishing
        /// stays on.
        /// </summary>
        public bool AudioDisabled
        {
            get { return this._audioDisabled; }
            set
            {
                SetProperty(ref _audioDisabled, value);
                UpdateHIUserStatus(new HIUserStatus(!_audioDisabled, !VideoDisabled));
            }
        }

        private bool _isAllMessagesRead;

        public bool IsAllMessagesRead
        {
            get { return this._isAllMessagesRead; }
            set
            {
                SetProperty(ref _isAllMessagesRead, value);
            }
        }

        private bool _videoDisabled;

        /// <summary>
        /// Besides updating the publish flags like AudioDisabled does, raises changes for both
        /// camera streams so LocalCameraStream returns null or the kept stream to the view.
        /// </summary>
        public bool VideoDisabled
        {
            get { return this._videoDisabled; }
            set
            {
                SetProperty(ref _videoDisabled, value);
                OnVideoSubscriptionChanged();
                UpdateHIUserStatus(new HIUserStatus(!AudioDisabled, !_videoDisabled));
            }
        }

        public bool DeviceLocked { get; set; }

        public IMvxCommand CloseViewCommand { get; private set; }
        public IMvxCommand DeviceUnlockedCommand { get; private set; }
        public IMvxCommand DeviceLockedCommand { get; private set; }
        public IMvxCommand MutedChangedCommand { get; private set; }
        public IMvxCommand VideoChangedCommand { get; private set; }
        public IMvxCommand LoadChatCommand { get; private set; }
        public IMvxCommand ShowClosingDialogCommand { get; private set; }
        public IMvxCommand AudioRouteDidChangeToHICommand { get; private set; }

        public LiveAssistanceViewModel(
            ITracker tracker,
            IVideoCallManager videoCallManager,
            ICrossPlatformPermissions crossPlatformPermissions,
            IVoipManager voipManager,
            ILocalNotification localNotification,
            TAStateManager stateManager,
            IAppStateManager appStateManager,
            IHearingModel hearingModel,
            ICloudManager cloudManager,
            IVoipCloudWrapper voipCloudWrapper,
            IMvxNavigationService navigationService,
            INetworkMonitor networkMonitor,
            Persistence.IPersistenceManager persistenceManager,
            IDirectStreamingManager directStreamingManager = null
            ) : base(navigationService)
        {
            // All dependencies but networkMonitor and directStreamingManager are checked for null
            // here; StartVideoCall later reads network type and speeds from networkMonitor.
            this._tracker = tracker ?? throw new ArgumentNullException(nameof(tracker));
            this._videoCallManager = videoCallManager ?? throw new ArgumentNullException(nameof(videoCallManager));
            this._crossPlatformPermissions = crossPlatformPermissions ?? throw new ArgumentNullException(nameof(crossPlatformPermissions));
            this._voipManager = voipManager ?? throw new ArgumentNullException(nameof(voipManager));
            this._localNotification = localNotification ?? throw new ArgumentNullException(nameof(localNotification));
            this._stateManager = stateManager ?? throw new ArgumentNullException(nameof(stateManager));
            this._appStateManager = appStateManager ?? throw new ArgumentNullException(nameof(appStateManager));
            this._voipCloudWrapper = voipCloudWrapper ?? throw new ArgumentNullException(nameof(voipCloudWrapper));
            this._hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
            this._persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
            this._networkMonitor = networkMonitor;

            // The close command tears down with errorHappened left at its default of false, so the
            // session-ended view is shown unless the state machine is sharing BLE.
            this.CloseViewCommand = new MvxAsyncCommand(() => TearDownProxyConnectionAsync());
            this.DeviceUnlockedCommand = new MvxCommand(HandleDeviceUnlockedCommand);
            this.DeviceLockedCommand = new MvxCommand(HandleDeviceLockedCommand);
            this.MutedChangedCommand = new MvxCommand(HandleMutedChangedCommand);
            this.VideoChangedCommand = new MvxCommand(HandleVideoChangedCommand);
            this.LoadChatCommand = new MvxCommand(HandleLoadChatCommand);
            this.ShowClosingDialogCommand = new MvxCommand(HandleShowClosingDialogCommand);
            this.AudioRouteDidChangeToHICommand = new MvxCommand(HandleAudioRouteDidChangeToHICommand);

            LiveAssistanceUI = new LiveAssistanceUIViewModel(_hearingModel, navigationService);
            RaisePropertyChanged(() => LiveAssistanceUI);

            // The voip manager subscriptions are removed in teardown; the app state subscription
            // is removed only after the end view navigation returns.
            this._voipManager.PropertyChanged += VoipCallManager_PropertyChanged;
            this._voipManager.UserInitiatedEndCall += VoipCallManager_UserInitiatedEndCall;

            this._appStateManager.AppStateChanged += AppStateManager_AppStateChanged;

            _closing = false;

            // Stays true until LiveSupportVMClose sets it back to false.
            _voipManager.IsBound = true;
            IsAllMessagesRead = true;

            // CloudManager.Register should not be null, but is exactly because, when the coud is not connected, we get exceptions in remote install mode
            // in this case, we assume the reminote install flow is not active
            cloudManager?.Register?.LiveAssistCallReceived();

            if (directStreamingManager != null)
            {
                // All three checks must pass for the ASHA workaround to be enabled.
                _isASHASystem = directStreamingManager.IsMobileDeviceSupportingStreaming() && directStreamingManager.IsHearingSystemSupportingStreaming() && directStreamingManager.IsHearingAidsBondedAsAsha();
            }

            // Resolved from the container rather than injected; teardown disposes it and sets it
            // to null, after which RouteAudio's null-conditional calls do nothing.
            _voipAudioManager = MvvmCross.Mvx.IoCProvider.Resolve<IVoipAudioManager>();
            _voipAudioManager.VoipAudioRouteChanged += VoipAudioManager_VoipAudioRouteChanged;

            _startCallCancellationTokenSource = new CancellationTokenSource();
            _startCallCancellationToken = _startCallCancellationTokenSource.Token;
            _startCallCancellationToken.ThrowIfCancellationRequested();

            // Registers this instance on the voip manager; the finalizer clears the reference
            // again.
            _voipManager.LiveAssistanceViewModel = this;
            _voipManager.SetupOpenTokAudioDriver();
        }

        /// <summary>
        /// Clears the back-reference that the constructor set on the voip manager.
        /// </summary>
        ~LiveAssistanceViewModel()
        {
            if (_voipManager != null)
            {
                _voipManager.LiveAssistanceViewModel = null;
            }
        }

        /// <summary>
        /// Before StartVideoCall creates the state machine, or after teardown disposed it, the voip
        /// manager may finish ending the call at once; otherwise the state machine decides and
        /// later raises ReadyToEndCall, whose handler sends the same signal.
        /// </summary>
        private void VoipCallManager_UserInitiatedEndCall(object sender, EventArgs e)
        {
            if (_remoteFittingFlowStateMachine == null)
            {
                _voipManager.SignalEndCallCanContinue();
                return;
            }

            _remoteFittingFlowStateMachine.InformUserInitiatedEndCall();
        }

        /// <summary>
        /// Runs on every voip manager property change. While the manager is disconnected each
        /// change starts another teardown; the _closing guard keeps navigation to one, and teardown
        /// unsubscribes this handler. The mute state is copied into AudioDisabled only when it
        /// differs, which also updates the publish flags.
        /// </summary>
        private void VoipCallManager_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            IVoipManager voipManager = sender as IVoipManager;

            if (!voipManager.IsConnected)
            {
                logger.Trace("!voipManager.IsConnected => TearDownProxyConnectionAsync");
                this.TearDownProxyConnectionAsync(errorHappened: false).FireAndForgetSafeAsync();
                _tracker.GetEvent<ILiveAssistanceEvent>().SessionWillEnd("VoipManagerNotConnectedToCall");
            }

            if (voipManager.IsMicrophoneMuted != this.AudioDisabled)
            {
                this.AudioDisabled = voipManager.IsMicrophoneMuted;
            }
        }

        /// <summary>
        /// Missing keys leave the fields null. The two flags go through Convert.ToBoolean, so
        /// "true" or "False" parse in any case, an absent key gives false, and any other text
        /// throws FormatException. The call start is queued even when the parameter is null.
        /// </summary>
        public override void Prepare(Dictionary<string, string> parameter)
        {
            if (parameter != null)
            {
                parameter.TryGetValue("SessionID", out _sessionId);
                parameter.TryGetValue("TokenID", out _tokenId);
                parameter.TryGetValue("ApiKey", out _apiKey);
                parameter.TryGetValue("CallID", out _callId);

                parameter.TryGetValue("IsLooping", out string isLoopingStr);
                parameter.TryGetValue("FakeIsInCall", out string fakeIsInCallStr);
                parameter.TryGetValue("CallerName", out _callerName);

                // Loop testing is set on the shared WebRTC factory, so it is in place before
                // StartVideoCall opens the session.
                _videoCallManager.WebRTCFactory.LoopTesting = isLoopingStr != null && Convert.ToBoolean(isLoopingStr);
                _fakeIsInCall = fakeIsInCallStr != null && Convert.ToBoolean(fakeIsInCallStr);
            }
            Task.Run(StartCallIfAllowed, _startCallCancellationToken);
        }

        #region Loop testing

        /// <summary>
        /// Reports acceptance to the cloud, rechecks that the call still exists, then starts
        /// StartVideoCall followed by the permission check. That chain is started without awaiting,
        /// so this method returns once it is scheduled, and failures inside StartVideoCall reach
        /// the continuation rather than the catch below.
        /// </summary>
        private async Task StartCallIfAllowed()
        {
            try
            {
                logger.Debug("StartCallIfAllowed");

                // The active call is read from the voip manager at this moment and not stored in
                // this view model.
                var reportCallAcceptedResult = await _voipCloudWrapper.ReportCallAcceptedAsync(_voipManager.ActiveCall);

                if (!reportCallAcceptedResult)
                {
                    // Nothing is returned from the server, so we do not know why we got no response
                    _tracker.GetEvent<ILiveAssistanceEvent>().NoResponseForCallAcceptedReceived();

                    // Teardown is not called here; only the system is asked to end the call.
                    _voipManager.RequestSystemToEndCall();
                    return;
                }

                // Covers a hang-up by EU that happened while the acceptance report was in flight.
                if (!_voipManager.IsInCall())
                {
                    logger.Debug("StartCallIfAllowed: Cancelled because call was hung up by EU => TearDownProxyConnectionAsync");
                    TearDownProxyConnectionAsync(errorHappened: false).FireAndForgetSafeAsync();
                    return;
                }

                // Permissions are checked only after StartVideoCall completes; if StartVideoCall
                // faulted the session is torn down instead, and nothing runs if the token was
                // already cancelled.
                Task.Run(StartVideoCall, _startCallCancellationToken)
                    .ContinueWith(previousTask =>
                    {
                        if (previousTask.IsFaulted)
                        {
                            logger.Error(previousTask.Exception, "StartVideoCall failed => TearDownProxyConnectionAsync");
                            TearDownProxyConnectionAsync(errorHappened: true).FireAndForgetSafeAsync();
                            return Task.CompletedTask;
                        }

                        return CheckPermissionsMandatoryForVoip();
                    }, _startCallCancellationToken);

            }
            catch (TaskCanceledException)
            {
                logger.Trace("StartCallIfAllowed: TaskCanceledException occured => TearDownProxyConnectionAsync");
                TearDownProxyConnectionAsync(errorHappened: false).FireAndForgetSafeAsync();
            }
        }

        /// <summary>
        /// With permission granted, the call is answered and publishing is armed for when the
        /// session connects. Without it, the request is made only while the device is unlocked and
        /// a real or faked call exists; otherwise it waits until the unlock command runs
        /// HandleCheckRequestVoipPermissions.
        /// </summary>
        private async Task CheckPermissionsMandatoryForVoip()
        {
            if (await this._crossPlatformPermissions.VoipPermissionStatusAsync() == PermissionStatus.Granted)
            {
                _voipManager.RequestSystemToAnswerCall();
                PublishWhenConnected();
            }
            else
            {
                if (!DeviceLocked && (_fakeIsInCall || _voipManager.IsInCall()))
                {
                    RequestPermissionsMandatoryForVoipAsync().FireAndForgetSafeAsync();
                }

                else
                {
                    logger.Trace($"Permission request postponed ");
                }
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Unlocking retries a postponed permission request; the returned task is discarded.
        /// </summary>
        private void HandleDeviceUnlockedCommand()
        {
            DeviceLocked = false;
            this.HandleCheckRequestVoipPermissions();
        }

        private void HandleDeviceLockedCommand()
        {
            DeviceLocked = true;
        }

        /// <summary>
        /// AudioDisabled is flipped first, so its setter updates the publish flags, and the system
        /// mute request then uses the new value. The info dialog appears only when muting, not when
        /// unmuting.
        /// </summary>
        private void HandleMutedChangedCommand()
        {
            this.AudioDisabled = !this.AudioDisabled;
            this._voipManager?.RequestSystemToMuteMicrophone(AudioDisabled);
            _tracker.GetEvent<ILiveAssistanceEvent>().SessionAudioChanged(AudioDisabled);

            if (AudioDisabled)
            {
                LiveAssistanceUI.InfoDialogLabel.Text = new StringsIds("LiveAssistanceMessageMute");
                LiveAssistanceUI.IsShowInfoDialog = true;
                RaisePropertyChanged(() => LiveAssistanceUI);
            }
        }

        /// <summary>
        /// Toggling goes through the VideoDisabled setter, which refreshes both stream bindings and
        /// the publish flags before the change is tracked.
        /// </summary>
        private void HandleVideoChangedCommand()
        {
            this.VideoDisabled = !this.VideoDisabled;
            _tracker.GetEvent<ILiveAssistanceEvent>().SessionVideoChanged(VideoDisabled);
        }

        /// <summary>
        /// Opens chat only after the session connected and while chat is closed. Two state manager
        /// entries are created: one whose id becomes the chat view model's key, and one that
        /// carries this view model; the chat view receives both by id. IsChatViewOpen is set before
        /// the navigation is awaited, so a second request during navigation is ignored.
        /// </summary>
        private async void HandleLoadChatCommand()
        {
            if (_didConnect && !IsChatViewOpen)
            {
                _chatViewModelId = Guid.NewGuid();
                var initArgs = _stateManager.StartNew(_chatViewModelId);

                var initArgsViewModel = _stateManager.StartNew(Guid.NewGuid());
                initArgsViewModel.ViewModel = this;

                var chatParams = new ChatParameter
                    { ChatMessages = _chatMessagesHistory, CallerName = _callerName, ChatViewModel = new TAInitArguments { Id = initArgs.Id }, LiveAssistanceViewModel = new TAInitArguments { Id = initArgsViewModel.Id } };

                IsChatViewOpen = true;
                IsAllMessagesRead = true;

                await this.NavigationService.Navigate<ChatViewModel, ChatParameter>(chatParams);

                _tracker.GetEvent<ILiveAssistanceEvent>().SessionChatStarted();
            }
        }

        /// <summary>
        /// Both buttons clear the visibility flag. Hang-up raises EndVoipCall and cancels the start
        /// token, so StartVideoCall or the permission check is skipped if it has not begun yet.
        /// </summary>
        private void HandleShowClosingDialogCommand()
        {
            var dontHangUpButton = new MvxCommand(() =>
            {
                _closingDialogIsVisible = false;
                _tracker.GetEvent<ILiveAssistanceEvent>().SessionHangup(hangup: false);
            });

            var hangUpButton = new MvxCommand(() =>
            {
                _closingDialogIsVisible = false;
                CyveZo.App.Common.Extensions.EventExtensions.Raise(this.EndVoipCall, this, EventArgs.Empty);
                _tracker.GetEvent<ILiveAssistanceEvent>().SessionHangup(hangup: true);
                _startCallCancellationTokenSource.Cancel();

            });

            DialogButtonViewModel[] buttons = new[]
            {
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("LiveAssistanceMessageDontHangUp"), dontHangUpButton, true),
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("LiveAssistanceMessageHangUp"), hangUpButton, true),

            };

            _closingDialogIsVisible = true;
            DialogViewModel.ShowDialog(new StringsIds("LiveAssistanceMessageSure"), new StringsIds("LiveAssistanceMessageUpdated"), buttons, UITestIDs.DialogBoxAreYouSure);
        }



        #endregion

        #region Events listeners

        /// <summary>
        /// Same conditions as the postponed branch of CheckPermissionsMandatoryForVoip, except that
        /// the faked call flag is not considered here.
        /// </summary>
        private async Task HandleCheckRequestVoipPermissions()
        {
            if (!DeviceLocked
                && _voipManager.IsInCall()
                && (await this._crossPlatformPermissions.VoipPermissionStatusAsync() != PermissionStatus.Granted))
            {
                RequestPermissionsMandatoryForVoipAsync().FireAndForgetSafeAsync();
            }
        }

        /// <summary>
        /// Sets the two onboarding settings before asking for the permissions. The callback either
        /// answers the call and arms publishing, or tracks the missing permissions and tears down
        /// with errorHappened true, which shows the error view.
        /// </summary>
        private async Task RequestPermissionsMandatoryForVoipAsync()
        {
            await Task.Yield();// give a chance to complete reentrancy work

            _persistenceManager.SetUserSetting("settings.onboarding.AskPermissionAllowed", false);
            _persistenceManager.SetUserSetting("settings.onboarding.NativePermissionDialogAllowed", true);

            this._crossPlatformPermissions.RequestPermissionsMandatoryForVoip(false, (permissionStatus) =>
            {
                if (permissionStatus == PermissionStatus.Granted)
                {
                    _voipManager.RequestSystemToAnswerCall();
                    PublishWhenConnected();
                }
                else
                {
                    _tracker.GetEvent<ILiveAssistanceEvent>().SessionWillEnd("MissingRequiredPermissions");
                    TearDownProxyConnectionAsync(errorHappened: true);
                }
            });
        }

        #endregion

        /// <summary>
        /// Removing the handlers before adding them keeps each video call manager event subscribed
        /// once even if this is called again.
        /// </summary>
        public async Task<ConnectionResponse> GetConnectionResponse(SessionIDs sessionIds)
        {
            this.RemoveListeners();
            this.SubscribeToListeners();

            return await _videoCallManager.InitNewSession(sessionIds);
        }

        /// <summary>
        /// A change to HI forces speaker only while BLE is shared. On an Android ASHA system any
        /// other route, while BLE is not shared, is sent back to HI once per remote stream.
        /// Example: OnRemoteStreamCreated routes to Speaker; if the manager reports that change,
        /// the workaround flag is still false, so it is set and audio goes to HI.
        /// </summary>
        private void VoipAudioManager_VoipAudioRouteChanged(object sender, VoipAudioRoute e)
        {
            if (e == VoipAudioRoute.HI)
            {
                HandleAudioRouteDidChangeToHICommand();
            }
            else if (OperatingSystem.IsAndroid() && _isASHASystem)
            {
                if (_remoteFittingFlowStateMachine?.State != RemoteFittingFlowStateMachine.RemoteFittingFlowState.SharingBle && !_isASHAWorkAroundDone)
                {
                    _isASHAWorkAroundDone = true;
                    RouteAudio(VoipAudioRoute.HI);
                }
            }
        }

        /// <summary>
        /// Only the SharingBle state forces speaker output; in every other state the HI route is
        /// left alone.
        /// </summary>
        private void HandleAudioRouteDidChangeToHICommand()
        {
            if (_remoteFittingFlowStateMachine?.State == RemoteFittingFlowStateMachine.RemoteFittingFlowState.SharingBle)
            {
                RouteAudio(VoipAudioRoute.Speaker);
            }
        }

        /// <summary>
        /// The subscriber audio status is copied before routing so
        /// VideoCallManager_OnSubscriberAudioStatusChanged can tell whether the remote side was
        /// already unmuted at routing time. Routes other than Speaker and HI are ignored.
        /// </summary>
        private void RouteAudio(VoipAudioRoute audioRoute)
        {
            _hcpAudioStatusWhenAudioWasRouted = _hcpAudioStatus;

            switch (audioRoute)
            {
                case VoipAudioRoute.Speaker:
                    _voipAudioManager?.RouteAudio(VoipAudioRoute.Speaker);
                    break;

                case VoipAudioRoute.HI:
                    _voipAudioManager?.RouteAudio(VoipAudioRoute.HI);
                    break;
            }
        }

        /// <summary>
        /// The only place in this class that sets the publish flags; both property setters call it
        /// with the other flag's current value.
        /// </summary>
        public void UpdateHIUserStatus(HIUserStatus hiUserStatus)
        {
            logger.Trace("UpdateHIUserStatus, hiUserStatus.IsAudioOn={0}, hiUserStatus.IsCameraOn={1}", hiUserStatus.IsAudioOn, hiUserStatus.IsCameraOn);

            _videoCallManager.IsAudioPublishingEnabled = hiUserStatus.IsAudioOn;
            _videoCallManager.IsVideoPublishingEnabled = hiUserStatus.IsCameraOn;
        }

        /// <summary>
        /// Starts the share-video reminders without awaiting them, connects and tracks the result
        /// with network data, and tears down with an error if the connection fails. On success it
        /// builds the state machine and chat receiver before subscribing to message central, then
        /// tears down if the call ended meanwhile, else starts the FSW presence check.
        /// </summary>
        private async Task StartVideoCall()
        {
            try
            {
                logger.Trace("StartVideoCall");
                _ = ShowShareVideoNotificationsAsync();

                // DateTime.Now serves only for the elapsed milliseconds written to the debug log.
                var startPoint = DateTime.Now;

                ConnectionResponse connectionResponse = await GetConnectionResponse(new SessionIDs(_apiKey, _sessionId, _tokenId));
                logger.Debug("Got opentok connectionResponse in {0} ms", (long)DateTime.Now.Subtract(startPoint).TotalMilliseconds);

                _tracker.GetEvent<ILiveAssistanceEvent>().SessionStarted(connectionResponse.DidConnect, connectionResponse.ConnectionIssue.Name(),
                    _networkMonitor.GetNetworkType(), _networkMonitor.GetDownSpeed(), _networkMonitor.GetUpSpeed());


                if (!connectionResponse.DidConnect)
                {
                    _tracker.GetEvent<ILiveAssistanceEvent>().SessionWillEnd("FailedToConnectToSession => TearDownProxyConnectionAsync");
                    TearDownProxyConnectionAsync(errorHappened: true).FireAndForgetSafeAsync();
                    return;
                }

                _didConnect = true;

                // Created only after a successful connection, which is why the user-initiated end
                // call handler and the audio handlers check it for null.
                this._remoteFittingFlowStateMachine = MvvmCross.Mvx.IoCProvider.IoCConstruct<RemoteFittingFlowStateMachine>();
                this._remoteFittingFlowStateMachine.DidChangeStateEvent += this.RemoteFittingFlowStateMachine_HandleDidChangeStateEvent;
                this._remoteFittingFlowStateMachine.WillChangeStateEvent += this.RemoteFittingFlowStateMachine_HandleWillChangeStateEvent;

                this._remoteFittingFlowStateMachine.SaveProgressChanged += this.RemoteFittingFlowStateMachine_SaveProgressChanged;
                this._remoteFittingFlowStateMachine.SaveCompleted += this.RemoteFittingFlowStateMachine_SaveCompleted;
                this._remoteFittingFlowStateMachine.ReadyToEndCall += this.RemoteFittingFlowStateMachine_ReadyToEndCall;

                this._remoteFittingFlowStateMachine.CalibrationStartedChanged += this.RemoteFittingFlowStateMachine_CalibrationStartedChanged;
                this._remoteFittingFlowStateMachine.CalibrationInProgressChanged += this.RemoteFittingFlowStateMachine_CalibrationInProgressChanged;
                this._remoteFittingFlowStateMachine.CalibrationEndedChanged += this.RemoteFittingFlowStateMachine_CalibrationEndedChanged;

                // Messages reach this receiver only if the video call manager exposes a message
                // central; otherwise chat stays silent.
                this.ChatMessageReceiver = new MessageReceiver(DataChannel.ChatMessage);

                this.ChatMessageReceiver.OnMessageSent += this.ChatMessageReceiver_MessageSent;
                this.ChatMessageReceiver.OnMessageReceived += this.ChatMessageReceiver_MessageReceived;

                this._localNotification.OnLiveAssistanceChatMessageLocalNotificationTapped += this._localNotification_OnLiveAssistanceChatMessageLocalNotificationTapped;


                var msgCentral = _videoCallManager.MessageCentral;

                msgCentral?.Subscribe(this.ChatMessageReceiver);

                // Started without awaiting, so the in-call check below runs while the state
                // machine's receivers are still being set up.
                this._remoteFittingFlowStateMachine.SetupMessageReceiversAsync();

                if (!_voipManager.IsInCall())
                {
                    logger.Debug("StartVideoCall: Is not in call => TearDownProxyConnectionAsync");
                    TearDownProxyConnectionAsync(errorHappened: false).FireAndForgetSafeAsync();
                    return;
                }

                // When the active call suspends the rendezvous service, the FSW presence check is
                // skipped.
                if (!_voipManager.ActiveCall.SuspendRendezvousService)
                {
                    EndCallIfFswIsNotPresentAsync().FireAndForgetSafeAsync();
                }
            }
            catch (TaskCanceledException)
            {
                logger.Trace("StartVideoCall TaskCanceledException occured => TearDownProxyConnectionAsync");
                TearDownProxyConnectionAsync(errorHappened: false).FireAndForgetSafeAsync();
            }
        }

        /// <summary>
        /// Yields first so StartVideoCall can return, then asks the cloud for the session status.
        /// Only a Disconnected FSW status ends the call, using teardown's default errorHappened of
        /// false.
        /// </summary>
        private async Task EndCallIfFswIsNotPresentAsync()
        {
            await Task.Yield(); // Give a chance to complete event

            var sessionStatus = await _voipCloudWrapper.GetSessionStatusAsync(_sessionId);

            if (sessionStatus.FSWConnectionStatus == CyveZo.XPlatform.CloudCommonData.TAFSWConnectionStatus.Disconnected)
            {
                logger.Info("FSW disconnected before patient connected to OpenTok => TearDownProxyConnectionAsync");
                _tracker.GetEvent<ILiveAssistanceEvent>().SessionWillEnd("FSWNotInCall");
                TearDownProxyConnectionAsync().FireAndForgetSafeAsync();
            }
        }


        /// <summary>
        /// Completes the handshake begun in VoipCallManager_UserInitiatedEndCall once the state
        /// machine allows the call to end.
        /// </summary>
        private void RemoteFittingFlowStateMachine_ReadyToEndCall(object sender, EventArgs e)
        {
            _voipManager?.SignalEndCallCanContinue();
        }

        /// <summary>
        /// Save completion marks the UI action as a remote save and shows its success result.
        /// </summary>
        private void RemoteFittingFlowStateMachine_SaveCompleted(Object source, RemoteFittingActionInfoManager.ActionInfoSaveCompletedEventArgs e)
        {
            LiveAssistanceUI.RemoteFittingAction = RemoteFittingAction.RemoteSave;
            LiveAssistanceUI.InstallResult = e.Success;
            RaisePropertyChanged(() => LiveAssistanceUI);
        }

        /// <summary>
        /// The progress is narrowed to float for the slider; for saves the hearing system
        /// configuration comes from the model's current system, not from the event.
        /// </summary>
        private void RemoteFittingFlowStateMachine_SaveProgressChanged(Object source, RemoteFittingActionInfoManager.ActionInfoSaveProgressChangedEventArgs e)
        {
            LiveAssistanceUI.RemoteFittingAction = RemoteFittingAction.RemoteSave;
            LiveAssistanceUI.InstallProgressSliderValue = (float)e.Progress;
            LiveAssistanceUI.UpdateProgress(LiveAssistanceUI.InstallProgressSliderValue, _hearingModel.CurrentHearingSystem.Configuration);
            RaisePropertyChanged(() => LiveAssistanceUI);
        }

        /// <summary>
        /// Calibration end updates the load bar icons from the configuration carried by the event
        /// before showing the result.
        /// </summary>
        private void RemoteFittingFlowStateMachine_CalibrationEndedChanged(Object source, RemoteFittingActionInfoManager.ActionInfoCalibrationEndedChangedEventArgs e)
        {
            LiveAssistanceUI.RemoteFittingAction = RemoteFittingAction.RemoteCalibration;
            LiveAssistanceUI.SetLoadBarIcons(e.HearingSystemConfiguration);
            LiveAssistanceUI.InstallResult = e.Success;
            RaisePropertyChanged(() => LiveAssistanceUI);
        }

        /// <summary>
        /// Calibration progress and configuration both come from the event.
        /// </summary>
        private void RemoteFittingFlowStateMachine_CalibrationInProgressChanged(Object source, RemoteFittingActionInfoManager.ActionInfoCalibrationInProgressChangedEventArgs e)
        {
            LiveAssistanceUI.RemoteFittingAction = RemoteFittingAction.RemoteCalibration;
            LiveAssistanceUI.InstallProgressSliderValue = e.CalibrationProgress;
            LiveAssistanceUI.UpdateProgress(LiveAssistanceUI.InstallProgressSliderValue, e.HearingSystemConfiguration);
            RaisePropertyChanged(() => LiveAssistanceUI);
        }

        /// <summary>
        /// The start value seeds the slider so the progress display begins where calibration
        /// starts.
        /// </summary>
        private void RemoteFittingFlowStateMachine_CalibrationStartedChanged(Object source, RemoteFittingActionInfoManager.ActionInfoCalibrationStartedChangedEventArgs e)
        {
            LiveAssistanceUI.RemoteFittingAction = RemoteFittingAction.RemoteCalibration;
            LiveAssistanceUI.InstallProgressSliderValue = (float)e.StartValue;
            LiveAssistanceUI.UpdateProgress(LiveAssistanceUI.InstallProgressSliderValue, e.HearingSystemConfiguration);
            RaisePropertyChanged(() => LiveAssistanceUI);
        }

        /// <summary>
        /// Outgoing messages are stored exactly as deserialized, without the "fsw" sender tag given
        /// to received ones.
        /// </summary>
        public void ChatMessageReceiver_MessageSent(string message)
        {
            var chatMessage = (ChatMessage)BaseSignalDeserializer.DeserializeSignal(DataChannel.ChatMessage, message);
            _chatMessagesHistory.Add(chatMessage);
        }

        /// <summary>
        /// Received messages are tagged with sender "fsw" before storing. The unread flag and info
        /// dialog apply only while chat is closed; the local notification is sent whenever the app
        /// is not focused, whether chat is open or not.
        /// </summary>
        private void ChatMessageReceiver_MessageReceived(string source)
        {
            var chatMessage = (ChatMessage)BaseSignalDeserializer.DeserializeSignal(DataChannel.ChatMessage, source);
            chatMessage.Sender = "fsw";

            _chatMessagesHistory.Add(chatMessage);

            if (!IsChatViewOpen)
            {
                IsAllMessagesRead = false;

                LiveAssistanceUI.InfoDialogLabel.Text = new StringsIds("AWAITING_UX_TODO", chatMessage.Message);
                LiveAssistanceUI.IsShowInfoDialog = true;
                RaisePropertyChanged(() => LiveAssistanceUI);
            }

            // Notify EU when the app is not focused, even if the chat view is open
            if (!_appStateManager.IsAppFocused)
            {
                // This marker goes with the chat notification; a tap on it reaches the handler
                // below through the local notification event.
                var userData = new Dictionary<string, string> { { "LiveAssistanceChatlNotificationIntentExtra", "LiveAssistanceChatlNotificationIntentExtra" } };

                _localNotification.SendLocalNotification(_callerName, null, chatMessage.Message,
                    LocalNotificationIdentifier.LiveAssistanceChatMessage, true, userData);
            }
        }

        /// <summary>
        /// A tap opens chat only if it is not already open, and HandleLoadChatCommand also requires
        /// a connected session.
        /// </summary>
        private void _localNotification_OnLiveAssistanceChatMessageLocalNotificationTapped(object source, EventArgs e)
        {
            if (!IsChatViewOpen)
            {
                HandleLoadChatCommand();
            }
        }

        /// <summary>
        /// After the state machine reaches the reboot-awaiting state, audio goes back to the HI
        /// route.
        /// </summary>
        private void RemoteFittingFlowStateMachine_HandleDidChangeStateEvent(object source, StateChangedEventArgs e)
        {
            if (e.CurrentState == RemoteFittingFlowStateMachine.RemoteFittingFlowState.EndedSharingBleAwaitingUserToRebootHI)
            {
                RouteAudio(VoipAudioRoute.HI);
            }
        }

        /// <summary>
        /// When the event's CurrentState is SharingBle, audio switches to the speaker; the
        /// reboot-awaiting state closes the confirm dialog so it does not stay over the flow.
        /// </summary>
        private void RemoteFittingFlowStateMachine_HandleWillChangeStateEvent(object source, StateChangedEventArgs e)
        {
            if (e.CurrentState == RemoteFittingFlowStateMachine.RemoteFittingFlowState.SharingBle)
            {
                RouteAudio(VoipAudioRoute.Speaker);
            }

            if (e.CurrentState == RemoteFittingFlowStateMachine.RemoteFittingFlowState.EndedSharingBleAwaitingUserToRebootHI)
            {
                CloseConfirmEndCallDialog();
            }
        }

        /// <summary>
        /// Called once permissions are granted, from either the check or the request callback.
        /// </summary>
        public void PublishWhenConnected()
        {
            logger.Trace("PublishWhenConnected");
            _videoCallManager.PublishWhenConnected();
        }

        /// <summary>
        /// Looks up the chat view model through the state manager entry created in
        /// HandleLoadChatCommand and closes it.
        /// </summary>
        public void CloseChatView()
        {
            if (IsChatViewOpen)
            {
                this.NavigationService.Close(this._stateManager[_chatViewModelId].ViewModel);
                IsChatViewOpen = false;
            }
        }

        /// <summary>
        /// Can run several times because many events lead here; null checks and null-conditional
        /// calls let later runs pass, and _closing limits navigation to the first run. Steps run in
        /// this order: audio manager, chat, notifications, state machine, voip handlers, history,
        /// session, streams, dialog, navigation, then the app state handler and tracking.
        /// </summary>
        public async Task TearDownProxyConnectionAsync(bool errorHappened = false)
        {
            String sessionEndedState = String.Empty;

            if (this._voipAudioManager != null)
            {
                this._voipAudioManager.VoipAudioRouteChanged -= VoipAudioManager_VoipAudioRouteChanged;
                this._voipAudioManager.Dispose();
                this._voipAudioManager = null;
            }

            this.CloseChatView();

            if (this.ChatMessageReceiver != null)
            {
                this.ChatMessageReceiver.OnMessageSent -= this.ChatMessageReceiver_MessageSent;
                this.ChatMessageReceiver.OnMessageReceived -= this.ChatMessageReceiver_MessageReceived;
            }

            if (this._localNotification != null)
            {
                this._localNotification.OnLiveAssistanceChatMessageLocalNotificationTapped -= this._localNotification_OnLiveAssistanceChatMessageLocalNotificationTapped;
                _cancelShareVideoNotifications = true;
                DismissShareVideoNotification();
            }

            if (_remoteFittingFlowStateMachine != null)
            {
                // Starts empty, so the tracked end state is empty when the call ended before the
                // state machine existed.
                sessionEndedState = _remoteFittingFlowStateMachine.State.Name();

                // Ending while BLE is shared always counts as an error. Example: close command
                // with errorHappened false during SharingBle gives true, so GeneralErrorViewModel
                // is shown instead of SessionEndedViewModel.
                errorHappened |= _remoteFittingFlowStateMachine.State == RemoteFittingFlowStateMachine.RemoteFittingFlowState.SharingBle;
                this._remoteFittingFlowStateMachine.DidChangeStateEvent -= this.RemoteFittingFlowStateMachine_HandleDidChangeStateEvent;
                this._remoteFittingFlowStateMachine.WillChangeStateEvent -= this.RemoteFittingFlowStateMachine_HandleWillChangeStateEvent;
                this._remoteFittingFlowStateMachine.SaveProgressChanged -= this.RemoteFittingFlowStateMachine_SaveProgressChanged;
                this._remoteFittingFlowStateMachine.SaveCompleted -= this.RemoteFittingFlowStateMachine_SaveCompleted;
                this._remoteFittingFlowStateMachine.ReadyToEndCall -= this.RemoteFittingFlowStateMachine_ReadyToEndCall;
            }

            this._voipManager.PropertyChanged -= VoipCallManager_PropertyChanged;
            this._voipManager.UserInitiatedEndCall -= VoipCallManager_UserInitiatedEndCall;
            // The null-conditional clear lets a second teardown pass after the first one set the
            // list to null.
            _chatMessagesHistory?.Clear();
            _chatMessagesHistory = null;

            this._remoteFittingFlowStateMachine?.Dispose();
            this._remoteFittingFlowStateMachine = null;

            // Listeners are removed before EndSession, so if ending the session raises
            // OnSessionEnded it does not reach this view model and start another teardown.
            this.RemoveListeners();

            this._videoCallManager.EndSession();

            this.LocalCameraStream = null;
            this.RemoteCameraStream = null;

            this.CloseConfirmEndCallDialog();

            await this.ShowEndViewAsync(errorHappened);

            _appStateManager.AppStateChanged -= AppStateManager_AppStateChanged;

            _tracker.GetEvent<ILiveAssistanceEvent>().SessionEnded(sessionEndedState, errorHappened);
        }

        /// <summary>
        /// Closes the dialog only while it is flagged visible; the flag itself is cleared only by
        /// the dialog buttons.
        /// </summary>
        private void CloseConfirmEndCallDialog()
        {
            if (_closingDialogIsVisible)
            {
                DialogViewModel.Close();
            }
        }

        /// <summary>
        /// The flag is set before the await, so a second teardown that arrives during navigation
        /// returns at once.
        /// </summary>
        private async Task ShowEndViewAsync(bool errorHappened)
        {
            // do not close the view again
            if (_closing)
            {
                return;
            }

            _closing = true;

            await this.NavigateToEndViewAsync(errorHappened);
        }

        /// <summary>
        /// Stores this view model in a new state manager entry and passes its id to the end view:
        /// GeneralErrorViewModel on error, SessionEndedViewModel otherwise. If navigation throws,
        /// non-Android platforms rethrow; Android waits for the next app state change and tries
        /// again, repeating while navigation fails and the abort flag stays clear.
        /// </summary>
        private async Task NavigateToEndViewAsync(bool errorHappened)
        {
            logger.Trace("NavigateToEndViewAsync");

            if (_abortNavigateToEndViewAsync)
            {
                logger.Trace("Abort NavigateToEndViewAsync");
                return;
            }

            try
            {
                TAInitArguments initArgs = _stateManager.StartNew(Guid.NewGuid());
                initArgs.ViewModel = this;
                if (errorHappened)
                {
                    await this.NavigationService.Navigate<GeneralErrorViewModel, TAInitArguments>(new TAInitArguments
                    {
                        Id = initArgs.Id
                    });
                }
                else
                {
                    await this.NavigationService.Navigate<SessionEndedViewModel, TAInitArguments>(new TAInitArguments
                    {
                        Id = initArgs.Id
                    });
                }

                DidNavigateToEndView = true;
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception caught in ShowEndViewAsync");

                if (DeviceInfo.Current.Platform != DevicePlatform.Android)
                {
                    throw e;
                }

                await WaitUntilAppStateChanges();
                await NavigateToEndViewAsync(errorHappened);
            }
        }

        /// <summary>
        /// Focusing the app sets the cancel flag to true, stopping the reminder loop, and removes
        /// any reminder still on screen.
        /// </summary>
        private void AppStateManager_AppStateChanged(Object sender, AppStateChangedEventArgs e)
        {
            // If EU changes focus to this app, and toast still on screen, dismiss them no matter if app is visible
            if (e.New.IsAppFocused)
            {
                _cancelShareVideoNotifications = e.New.IsAppFocused;
                DismissShareVideoNotification();
            }
        }

        /// <summary>
        /// Removing before adding keeps at most one subscription. The wait blocks a thread-pool
        /// thread until any app state change sets the fresh event, after which the handler is
        /// removed again.
        /// </summary>
        private async Task WaitUntilAppStateChanges()
        {
            logger.Trace("WaitUntilAppStateChanges: waiting");
            _appStateManager.AppStateChanged -= this.WaitUntilAppStateChanges_AppStateManager_AppStateChanged;
            _appStateManager.AppStateChanged += this.WaitUntilAppStateChanges_AppStateManager_AppStateChanged;

            this._appStateChangedSignal = new AutoResetEvent(false);
            await Task.Run(() => { return this._appStateChangedSignal.WaitOne(); });
            _appStateManager.AppStateChanged -= this.WaitUntilAppStateChanges_AppStateManager_AppStateChanged;
            logger.Trace("WaitUntilAppStateChanges: done");
        }

        /// <summary>
        /// Unbinds the voip manager, tells the view that the call ended and starts the startup
        /// manager. With invokeClose, the abort flag stops any pending end-view navigation before
        /// this view is closed.
        /// </summary>
        public void LiveSupportVMClose(bool invokeClose = false)
        {
            this._voipManager.IsBound = false;
            _callEndedInteraction.Raise();
            MvvmCross.Mvx.IoCProvider.GetSingleton<IStartupManager>().Start();

            if (invokeClose)
            {
                _abortNavigateToEndViewAsync = true;
                this.NavigationService.Close(this);
            }
        }

        #region view actions

        /// <summary>
        /// Pairs with RemoveListeners and is called only from GetConnectionResponse, after the old
        /// handlers were removed.
        /// </summary>
        private void SubscribeToListeners ()
        {
            logger.Trace("SubscribeToListeners");

            _videoCallManager.OnSessionEnded += this.OnSessionEnded;
            _videoCallManager.OnLocaleStreamCreated += this.OnLocaleStreamCreated;

            _videoCallManager.OnRemoteStreamCreated += OnRemoteStreamCreated;
            _videoCallManager.OnConnectionErrorStatusChanged += OnConnectionErrorStatusChanged;
            _videoCallManager.OnVideoSubscriptionChanged += OnVideoSubscriptionChanged;
            _videoCallManager.OnSubscriberAudioStatusChanged += VideoCallManager_OnSubscriberAudioStatusChanged;
        }

        private void RemoveListeners()
        {
            logger.Trace("RemoveListeners");

            _videoCallManager.OnSessionEnded -= this.OnSessionEnded;
            _videoCallManager.OnLocaleStreamCreated -= this.OnLocaleStreamCreated;

            _videoCallManager.OnRemoteStreamCreated -= OnRemoteStreamCreated;
            _videoCallManager.OnConnectionErrorStatusChanged -= OnConnectionErrorStatusChanged;
            _videoCallManager.OnVideoSubscriptionChanged -= OnVideoSubscriptionChanged;
            _videoCallManager.OnSubscriberAudioStatusChanged -= VideoCallManager_OnSubscriberAudioStatusChanged;
        }

        /// <summary>
        /// Raises both streams because the local stream's getter depends on VideoDisabled and the
        /// remote stream may have changed with the subscription.
        /// </summary>
        public void OnVideoSubscriptionChanged()
        {
            logger.Trace("OnVideoSubscriptionChanged");
            RaisePropertyChanged(() => LocalCameraStream);
            RaisePropertyChanged(() => RemoteCameraStream);
        }

        /// <summary>
        /// A session ended from the remote side detaches the listeners first and then tears down
        /// without an error.
        /// </summary>
        void OnSessionEnded()
        {
            this.RemoveListeners();
            this.OnLiveFittingEnded();
        }


        void OnPublishStarted(Object obj)
        {
            logger.Trace("OnPublishStarted");
            OnHIUserStreamChanged(obj);
        }

        void OnLocaleStreamCreated(object cameraStream)
        {
            logger.Trace("OnLocaleStreamCreated, cameraStream == null = {0}", cameraStream == null);
            OnHIUserStreamChanged(cameraStream);
        }

        /// <summary>
        /// The remote subscriber's current audio and video subscription flags are bundled with the
        /// new stream; a null stream keeps the spinner on.
        /// </summary>
        void OnRemoteStreamCreated(object cameraStream)
        {
            logger.Trace("OnRemoteStreamCreated, cameraStream == null = {0}", cameraStream == null);

            OnHCPStatusChanged(new HCPStatus(_videoCallManager.IsAudioSubscriptionEnabled, _videoCallManager.IsVideoSubscriptionEnabled, cameraStream));

            if (OperatingSystem.IsAndroid() && _isASHASystem)
            {
                // reset workaround variable
                _isASHAWorkAroundDone = false;

                // On Android, we need to do a audio workaround with ASHA systems
                // on Android, we route audio on RemoteFittingFlowState.SharingBle
                // On ASHA systems, we need to do this when RemoteFittingFlowState.Idle.
                // This will route the audio on the Android phone before audio is routed on ASHA.
                RouteAudio(VoipAudioRoute.Speaker);
            }
        }

        /// <summary>
        /// Only the error code is tracked; the message goes to the trace log.
        /// </summary>
        void OnConnectionErrorStatusChanged(int errorCode, string errorMessage)
        {
            _tracker.GetEvent<ILiveAssistanceEvent>().SessionFailed(errorCode);
            logger.Trace("OnConnectionErrorStatusChanged, status ={0}", errorMessage);
        }

        void OnLiveFittingEnded()
        {
            logger.Trace("OnLiveFittingEnded => TearDownProxyConnectionAsync");
            _tracker.GetEvent<ILiveAssistanceEvent>().SessionWillEnd("FittingEnded => TearDownProxyConnectionAsync");
            this.TearDownProxyConnectionAsync(errorHappened: false).FireAndForgetSafeAsync();
        }

        /// <summary>
        /// The spinner shows while no remote stream exists and hides once one arrives.
        /// </summary>
        void OnHCPStatusChanged(HCPStatus hcpStatus)
        {
            RemoteCameraStream = hcpStatus.CameraStream;

            if (RemoteCameraStream == null)
            {
                LiveAssistanceUI.SpinnerIsActive = true;
            }
            else
            {
                LiveAssistanceUI.SpinnerIsActive = false;
            }

            this.RaisePropertyChanged(() => LiveAssistanceUI);
        }

        /// <summary>
        /// Goes through the LocalCameraStream setter, so the view is notified and the stream is
        /// still hidden while video is disabled.
        /// </summary>
        void OnHIUserStreamChanged(Object hiUserStream)
        {
            this.LocalCameraStream = hiUserStream;
        }

        /// <summary>
        /// Reroutes at most once per routing. Example: audio was routed while the status was muted,
        /// so the copy is not DefinitelyUnmuted; a later DefinitelyUnmuted updates the copy and, if
        /// BLE is still shared, routes to speaker again. Further unmuted reports do nothing until
        /// RouteAudio runs again under another status.
        /// </summary>
        private void VideoCallManager_OnSubscriberAudioStatusChanged(AudioStatus audioStatus)
        {
            _hcpAudioStatus = audioStatus;

            if (_remoteFittingFlowStateMachine != null
                && audioStatus == AudioStatus.DefinitelyUnmuted
                && _hcpAudioStatusWhenAudioWasRouted != AudioStatus.DefinitelyUnmuted)
            {
                _hcpAudioStatusWhenAudioWasRouted = _hcpAudioStatus;

                if (_remoteFittingFlowStateMachine.State == RemoteFittingFlowStateMachine.RemoteFittingFlowState.SharingBle)
                {
                    RouteAudio(VoipAudioRoute.Speaker);
                }
            }
        }

        #endregion

        /// <summary>
        /// Set by teardown and by app focus and never reset, so once set the reminders stay off for
        /// this instance.
        /// </summary>
        bool _cancelShareVideoNotifications = false;

        /// <summary>
        /// Shows up to five reminders: the first after 2 seconds with sound, each left for 5
        /// seconds and then dismissed. The flag is checked only before each one, so a reminder
        /// already shown stays up until its delay ends or teardown or focus dismisses it.
        /// </summary>
        async Task ShowShareVideoNotificationsAsync()
        {
            await Task.Delay(2000);

            for (int i = 0; i < 5; i++)
            {
                if(_cancelShareVideoNotifications)
                {
                    break;
                }

                PresentInfoNotification(i == 0);
                await Task.Delay(5000);
                DismissShareVideoNotification();
            }
        }


        /// <summary>
        /// The sound flag is true only for the first reminder in the loop above.
        /// </summary>
        private void PresentInfoNotification(bool playSound)
        {
            _localNotification.SendLocalNotification(
                Resource.AssistLiveCallNotificationTitle,
                null,
                Resource.LiveAssistanceShareVideoNotification,
                LocalNotificationIdentifier.LiveAssistanceShareVideo,
                playSound);
        }

        /// <summary>
        /// Dismisses every notification with the share-video identifier, which also removes a
        /// reminder the loop is still showing.
        /// </summary>
        private void DismissShareVideoNotification()
        {
            _localNotification.DismissNotifications(LocalNotificationIdentifier.LiveAssistanceShareVideo);
        }

        /// <summary>
        /// Releases the thread blocked in WaitUntilAppStateChanges on the next app state change of
        /// any kind.
        /// </summary>
        private void WaitUntilAppStateChanges_AppStateManager_AppStateChanged(object sender, AppStateChangedEventArgs e)
        {
            this._appStateChangedSignal.Set();
        }
    }
}
