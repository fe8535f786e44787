/*
 * Runs the full-screen portrait call screen for a live assistance session. It finds its views,
 * gets the call, VoIP, app-state and messenger services from the MvvmCross container, and binds
 * activity properties to LiveAssistanceViewModel, so most screen changes come in through binding
 * setters rather than direct calls. Video stream views from the view model are moved into local
 * and remote frame containers. An install panel slides in and out with a constraint transition, an
 * info label fades out after a three-second timer, and a pulsing ring marks unread chat. On
 * destroy it stops the bypass audio device, may ask the system to end an active VoIP call, and
 * hides the task from recents.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Transitions;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Gandalf.Converters;
using AndroidX.Fragment.App;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;
using Microsoft.Maui.ApplicationModel;
using Gandalf.Droid.Fragments.Support;
using Gandalf.Droid.Platform;
using Gandalf.Droid.Platform.OpenTokAudioDriver;
using Gandalf.Droid.Helper;
using Gandalf.Droid.Platform.Notifications;
using Gandalf.Managers;
using Gandalf.Managers.VoipManager;
using Gandalf.ViewModels.OpenTok;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model.Managers;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using String = Java.Lang.String;
using Gandalf.Droid.Helpers.Logging;
using static Gandalf.ViewModels.OpenTok.LiveAssistanceViewModel;
using System.ComponentModel;
using MvvmCross.ViewModels;
using Gandalf.Droid.StartupHandlers;
using Gandalf.Droid.Shared.ViewControls;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using Gandalf.Droid.Helpers.Notifications;
using Gandalf.Droid.Cross.Bindings;

namespace Gandalf.Droid
{
    /// <summary>
    /// SingleTask launch mode means a later launch reuses the running instance and arrives in
    /// OnNewIntent instead of creating a second call screen; the screen is locked to portrait.
    /// </summary>
    [Activity(Label = "LiveSupportActivity", LaunchMode = Android.Content.PM.LaunchMode.SingleTask, Theme = "@style/LightTheme.LiveSupport", ScreenOrientation  = Android.Content.PM.ScreenOrientation.Portrait)]

    public class LiveSupportActivity : GNBaseActivity<LiveAssistanceViewModel>
    {
        /// <summary>
        /// Created in OnCreate with a three-second period and restarted each time
        /// ControlDialogMessageView is set to true; its expiry fades the info label out.
        /// </summary>
        private CyveZo.App.Common.Timer _dialogMessageViewTimer; 
        private FrameLayout _localVideoContainer;
        private FrameLayout _remoteVideoContainer;
        /// <summary>
        /// Holds the last stream view set by binding; the setters below place it in the matching
        /// container, or empty the container when it is null.
        /// </summary>
        private View _localCameraStream;
        private View _remoteCameraStream;
        private View _centerHcpImageandProgressBarView;
        private static readonly ILogger? Logger = LogProvider.LogManager.GetLogger<LiveSupportActivity>();
        private ImageButton _chatBtn;
        private ImageButton _micBtn;
        private ImageButton _cameraBtn;
        private ImageButton _callEndBtn;
        private ImageView _chatButtonPulseAnimationRing;
        private ObjectAnimator _pulseAnimation;
        private ConstraintLayout _liveSupportActivityContainer;
        private ConstraintLayout _installingProgressBarContainer;
        private LabelControl _installingProgressStatusTextView;
        private ProgressBar _installingProgressBar;
        private LinearLayout _installingProgressBarResultContainer;
        private ImageControl _installingProgressBarResultImage;
        private LabelControl _installingProgressBarResultText;
        private ImageView _installingProgressBarLeftHearingInstrumentImage;
        private ImageView _installingProgressBarRightHearingInstrumentImage;
        private LabelControl _dialogInfoLabel;
        private LabelControl _centerStatusLabel;
        private LabelControl _errorMessageLabel;
        private ImageView _centerImageView;
        private ProgressBar _progressBar;
        private IDisposable _callEndedSubscription;
        private ICallManager _callManager;
        private IVoipManager _voipCallManager;
        private IAppStateManager _appStateManager;
        private IMvxMessenger _messenger;
        /// <summary>
        /// Backing field compared in the IsInstallInProgress setter, so only real changes start a
        /// slide. The delayed hide in SetInstallInProgress also reads it, to notice that a newer
        /// state has arrived.
        /// </summary>
        private bool _isInstallInProgress = false;
        private float _progressValue;
        private bool _controlMessageReadStatus = false;
        /// <summary>
        /// The interaction currently listened to; its subscription token is kept in
        /// _callEndedSubscription so it can be disposed when replaced.
        /// </summary>
        private IMvxInteraction _callEndedInteraction;
        private bool _controlDialogMessageView;

        /// <summary>
        /// Views are looked up and the animator and timer are built before SetupBindings runs last,
        /// because applying bindings calls setters right away that use those fields.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            Window.DecorView.SystemUiVisibility = (StatusBarVisibility)1280;
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.LiveSupportView);

            _localVideoContainer = FindViewById<FrameLayout>(Resource.Id.LiveSupport_LocalVideo);
            _remoteVideoContainer = FindViewById<FrameLayout>(Resource.Id.LiveSupport_RemoteVideo);
            _centerHcpImageandProgressBarView = FindViewById<RelativeLayout>(Resource.Id.LiveSupport_CenterView); 
            _chatBtn = FindViewById<ImageButton>(Resource.Id.LiveSupport_ChatMsgBtn);
            _micBtn = FindViewById<ImageButton>(Resource.Id.LiveSupport_MicBtn);
            _cameraBtn = FindViewById<ImageButton>(Resource.Id.LiveSupport_CameraBtn);
            _callEndBtn = FindViewById<ImageButton>(Resource.Id.LiveSupport_CallEndBtnSupport);
            _chatButtonPulseAnimationRing = FindViewById<ImageView>(Resource.Id.LiveSupport_ChatMsg_Pulse_Ring);
            _dialogInfoLabel = FindViewById<LabelControl>(Resource.Id.LiveSupport_InfoLabel);
            _centerStatusLabel = FindViewById<LabelControl>(Resource.Id.LiveSupport_CenterText);
            _errorMessageLabel = FindViewById<LabelControl>(Resource.Id.LiveSupport_ErrorMessageLabel);
            _centerImageView = FindViewById<ImageView>(Resource.Id.LiveSupport_CenterViewImage);
            _progressBar = FindViewById<ProgressBar>(Resource.Id.LiveSupport_CenterProgressBar);
            _liveSupportActivityContainer = FindViewById<ConstraintLayout>(Resource.Id.LiveSupport__container);
            _installingProgressBarContainer = FindViewById<ConstraintLayout>(Resource.Id.LiveSupport_InstallingProgressBarContainer);
            _installingProgressStatusTextView = FindViewById<LabelControl>(Resource.Id.LiveSupport_InstallingProgressBarProgress);
            _installingProgressBar = FindViewById<ProgressBar>(Resource.Id.LiveSupport_InstallingProgressBar);
            _installingProgressBarResultContainer = FindViewById<LinearLayout>(Resource.Id.LiveSupport_InstallingProgressBarResult);
            _installingProgressBarResultImage = FindViewById<ImageControl>(Resource.Id.LiveSupport_InstallingProgressBarResultImage);
            _installingProgressBarResultText = FindViewById<LabelControl>(Resource.Id.LiveSupport_InstallingProgressBarResultText);
            _installingProgressBarLeftHearingInstrumentImage = FindViewById<ImageView>(Resource.Id.LiveSupport_InstallingProgressBarLeftHearingInstrument);
            _installingProgressBarRightHearingInstrumentImage = FindViewById<ImageView>(Resource.Id.LiveSupport_InstallingProgressBarRightHearingInstrument);

            // Services are resolved before the event subscriptions below. UnsubscribeEvents
            // detaches these handlers when CallEndedInteraction fires.
            _voipCallManager = Mvx.IoCProvider.Resolve<IVoipManager>();
            _callManager = Mvx.IoCProvider.Resolve<ICallManager>();
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            _appStateManager = Mvx.IoCProvider.Resolve<IAppStateManager>();

            _appStateManager.AppStateConfirmed += OnAppStateConfirmed;
            _callManager.PropertyChanged += CallManager_PropertyChanged;
            ViewModel.EndVoipCall += EndVoipCall;

            // Three seconds is how long an info message stays fully visible after the latest
            // request to show it.
            _dialogMessageViewTimer = new CyveZo.App.Common.Timer(TimeSpan.FromSeconds(3));
            _dialogMessageViewTimer.timerExpired += DialogMessageViewTimer_TimerExpired;
            _callEndBtn.Click += CallEndBtn_OnClick;
            _cameraBtn.Click += CameraBtn_Click;
            _micBtn.Click += MicBtn_Click;
            _chatBtn.Click += ChatBtn_Click;
            // Must run before SetupBindings: the initial IsAllMessagesRead value of false reaches
            // ControlMessageReadStatus, which starts _pulseAnimation.
            SetAnimationProperties();
            // Keeps the screen on and lets the call screen appear over the lock screen and wake
            // the display.
            Window.AddFlags(WindowManagerFlags.KeepScreenOn | WindowManagerFlags.DismissKeyguard | WindowManagerFlags.ShowWhenLocked | WindowManagerFlags.TurnScreenOn);
            SetupBindings();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Passes the results to the MAUI permission helper so its pending permission requests
            // can complete, then to the base activity.
            Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Reacts only to focus changes. A focused app, or any missing VoIP permission, cancels the
        /// call notifications. Otherwise an ongoing-call notification is shown, but only while the
        /// VoIP manager reports a call in progress. With no call, nothing changes.
        /// </summary>
        private void OnAppStateConfirmed(object? sender, AppStateChangedEventArgs appState)
        {
            if (!appState.IsAppFocusedChanged)
                return;

            var ongoingCallNotificationPresenter = new VoipNotificationPresenter(_voipCallManager);

            if (appState.New.IsAppFocused || DroidVoipPermissionHelper.OneOrMorePermissionsAreMissing)
            {
                VoipNotificationPresenter.ForceCancelNotifications();
            }
            else if (_voipCallManager.IsInCall())
            {
                ongoingCallNotificationPresenter.ShowOngoingCallNotification();
            }
        }
        /// <summary>
        /// Bound to LiveAssistanceUI.InstallInProgress. Setting the same value twice does nothing;
        /// a change starts the panel slide in SetInstallInProgress.
        /// </summary>
        public bool IsInstallInProgress
        {
          get { return _isInstallInProgress; }
            set
            {
                if (_isInstallInProgress != value)
                {
                    _isInstallInProgress = value;
                    SetInstallInProgress(_isInstallInProgress);
                }
            }
        }
        /// <summary>
        /// Bound to IsAllMessagesRead. True hides the ring and cancels the pulse, false shows the
        /// ring and starts it. There is no equality check, so every binding update runs the
        /// matching branch.
        /// </summary>
        public bool ControlMessageReadStatus
        {
            get => _controlMessageReadStatus;
            set
            {
                if (value)
                {
                    StopChatButtonAnimations();
                }
                else
                {
                    StartChatButtonAnimation();

                }
                _controlMessageReadStatus = value;
            }
        }

        private async void SetInstallInProgress(bool isInProgress)
        {
            // When an install finishes, the panel waits two seconds before sliding away so the
            // result icon and text stay readable. If a new install has started meanwhile, the
            // delayed run stops without hiding the panel.
            if (!isInProgress) await Task.Delay(2000);
            if (isInProgress != _isInstallInProgress) return;

            // Clones the container's current constraints, changes only the install panel's
            // vertical anchors, and applies them back. The delayed transition started on the panel
            // animates that change over 300 ms with an accelerate-decelerate curve.
            using (var constraintSet = new ConstraintSet())
            {
                constraintSet.Clone(_liveSupportActivityContainer);

                var transition = new AutoTransition();
                transition.SetDuration(300);
                transition.SetInterpolator(new AccelerateDecelerateInterpolator());

                TransitionManager.BeginDelayedTransition(_installingProgressBarContainer, transition);

                // While installing, the panel's bottom is pinned to the parent's bottom, so it
                // rests at the bottom edge fully in view. Otherwise its top is attached to the
                // parent's bottom, which places the panel just below the visible screen.
                if (isInProgress)
                {
                    constraintSet.Clear(_installingProgressBarContainer.Id, ConstraintSet.Top);
                    constraintSet.Connect(_installingProgressBarContainer.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
                }
                else
                {
                    constraintSet.Clear(_installingProgressBarContainer.Id, ConstraintSet.Bottom);
                    constraintSet.Connect(_installingProgressBarContainer.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Bottom);
                }

                constraintSet.ApplyTo(_liveSupportActivityContainer);
            }
        }

        /// <summary>
        /// Bound to InstallProgressSliderValue as a fraction. It is scaled by 100 and truncated, so
        /// 0.457 becomes 45. The value is not clamped here.
        /// </summary>
        public float ProgressValue
        {
            get => _progressValue;
            set
            {
                _progressValue = value;
                _installingProgressBar.Progress = (int)(_progressValue * 100);
            }
        }

        /// <summary>
        /// Each cycle grows the ring to 1.4 times its size on both axes while fading it to
        /// transparent over 1800 ms. A repeat count of -1 repeats it indefinitely, and Restart
        /// snaps back to the start values before each new cycle.
        /// </summary>
        private void SetAnimationProperties()
        {
            _pulseAnimation = ObjectAnimator.OfPropertyValuesHolder(_chatButtonPulseAnimationRing,
                PropertyValuesHolder.OfFloat("scaleX", 1.4f),
                PropertyValuesHolder.OfFloat("scaleY", 1.4f),
                PropertyValuesHolder.OfFloat("alpha", 0f));
            _pulseAnimation.SetDuration(1800);
            _pulseAnimation.RepeatCount = -1;
            _pulseAnimation.RepeatMode = ValueAnimatorRepeatMode.Restart;
        }

        /// <summary>
        /// Button handlers hold no state of their own; each one runs the matching view model
        /// command.
        /// </summary>
        private void ChatBtn_Click(object? sender, EventArgs e)
        {
            ViewModel.LoadChatCommand.Execute();
        }

        private void MicBtn_Click(object? sender, EventArgs e)
        {
            ViewModel.MutedChangedCommand.Execute();
        }

        private void CameraBtn_Click(object? sender, EventArgs e)
        {
            ViewModel.VideoChangedCommand.Execute();
        }

        private void CallEndBtn_OnClick(object? sender, EventArgs e)
        {
            ShowClosingDialog();
        }

        /// <summary>
        /// Back navigation does not finish the activity directly; like the end-call button, it asks
        /// the view model to show the closing dialog.
        /// </summary>
        public override void OnBackPressed()
        {
            ShowClosingDialog();
        }

        private void ShowClosingDialog()
        {
            ViewModel.ShowClosingDialogCommand.Execute();
        }

        protected override void OnDestroy()
        {
            Logger.Trace("LiveSupportActivity ON_DESTROYED Called");
            // The audio device calls are wrapped so that a failure there is only logged and does
            // not stop the call-ending and recents steps below.
            try
            {
                BypassAudioDevice.Instance.StopCapturer();
                BypassAudioDevice.Instance.StopRenderer();
                BypassAudioDevice.Instance.DestroyCapturer();
                BypassAudioDevice.Instance.DestroyRenderer();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error when stopping Capturer and Renderer");
            }

            if (_voipCallManager.IsInCall())
            {
                Logger.Trace("LiveSupportActivity ON_DESTROYED Called, Ending LA Call forcefully.");
                // CallEndCallOnDestroy defaults to true. When it is set to false, an active call
                // is left running even though the screen is destroyed; the trace above is logged
                // either way.
                if (CallEndCallOnDestroy)
                {
                    _voipCallManager.RequestSystemToEndCall();
                }
            }

            // The task list is copied into a List. The first task is marked to be left out of
            // recents only when this activity is the root of its task.
            var activityManager = (ActivityManager)GetSystemService(ActivityService);
            if (activityManager != null)
            {
                var myTasks = new List<ActivityManager.AppTask>(activityManager.AppTasks);
                if (myTasks != null && myTasks.Count > 0 && this.IsTaskRoot)
                {
                    Logger.Trace("LiveSupportActivity Exclude Live Support Activity from recents.");
                    myTasks[0].SetExcludeFromRecents(true);
                }
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Because of SingleTask, relaunches end up here. A chat notification tap, or a tap on the
        /// call service while chat is open, closes and reopens the chat view. Any other intent just
        /// closes an open chat view, which returns the user to the call screen.
        /// </summary>
        protected override void OnNewIntent(Intent? intent)
        {
            base.OnNewIntent(intent);
            if (intent != null)
            {
                if ((LAChatNotificationClicked(intent) ||
                     ForegroundServivceClickedInChatView(intent)))
                {
                    ViewModel.CloseChatView();
                    ViewModel.LoadChatCommand.Execute();
                }
                else if (ViewModel.IsChatViewOpen)
                {
                    ViewModel.CloseChatView();
                }
            }
        }

        private bool LAChatNotificationClicked(Intent intent)
        {
            // Matches only when the extra is present and its string value equals the extra's own
            // key.
            return intent.HasExtra("LiveAssistanceChatlNotificationIntentExtra") && intent.GetStringExtra("LiveAssistanceChatlNotificationIntentExtra") == "LiveAssistanceChatlNotificationIntentExtra";
        }

        private bool ForegroundServivceClickedInChatView(Intent intent)
        {
            // Needs the chat view to be open already and an extra whose key is the package name
            // plus ".active_la_call"; the extra's value is not checked.
            return ViewModel.IsChatViewOpen && intent.HasExtra(Application.Context.PackageName + ".active_la_call");
        }


        /// <summary>
        /// Fades the label out and writes false back to the view model's IsShowInfoDialog, so the
        /// view model no longer reports the dialog as shown.
        /// </summary>
        private void DialogMessageViewTimer_TimerExpired(object? sender, EventArgs e)
        {
            AnimateDialogView(false);
            ViewModel.LiveAssistanceUI.IsShowInfoDialog = false;
        }
        
        /// <summary>
        /// Only alpha is animated, over 200 ms, so the label keeps its place in the layout while
        /// hidden.
        /// </summary>
        private void AnimateDialogView(bool show)
        {
            var alpha = show ? 1f : 0f;    
            _dialogInfoLabel.Animate().Alpha(alpha).SetInterpolator(new AccelerateDecelerateInterpolator()).SetDuration(200).Start();
        }
            
        /// <summary>
        /// Any earlier subscription is disposed before the new interaction is stored, so at most
        /// one interaction is listened to. When the interaction fires, Unsubscribe detaches this
        /// activity's event handlers. Setting null leaves no subscription.
        /// </summary>
        public IMvxInteraction CallEndedInteraction
        {
            get => _callEndedInteraction;
            set
            {
                _callEndedSubscription?.Dispose();
                _callEndedSubscription = null;

                _callEndedInteraction = value;
                _callEndedSubscription = _callEndedInteraction?.WeakSubscribe((sender, e) => Unsubscribe());
            }
        }

        private void Unsubscribe()
        {
            UnsubscribeObservers();
            UnsubscribeEvents();
        }

        private void UnsubscribeObservers()
        {
        }

        /// <summary>
        /// Removing a handler that is not attached is harmless in C#, so repeated calls are fine.
        /// The app-state manager has no null check and relies on OnCreate having resolved it.
        /// </summary>
        private void UnsubscribeEvents()
        {
            if (_callManager != null)
            {
                _callManager.PropertyChanged -= CallManager_PropertyChanged;
            }
            if (_dialogMessageViewTimer != null)
            {
                _dialogMessageViewTimer.timerExpired -= DialogMessageViewTimer_TimerExpired;
            }
            if (ViewModel != null)
            {
                ViewModel.EndVoipCall -= EndVoipCall;
            }
            _appStateManager.AppStateConfirmed -= OnAppStateConfirmed;
        }
        
        /// <summary>
        /// The watched name comes from an expression rather than a literal, so the comparison
        /// follows the property's name. When IsInCall turns false this only writes a trace; the
        /// screen is not changed here.
        /// </summary>
        private void CallManager_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            var watchingProperty = PropertyUtility.GetPropertyName(() => (sender as ICallManager).IsInCall);
            if (e.PropertyName == watchingProperty)
            {
                if (!(sender as ICallManager).IsInCall)
                {
                    Logger.Trace("Call is not active");
                }
            }
        }
        
        /// <summary>
        /// Raised by the view model; the end request goes through the VoIP manager to the system
        /// call layer rather than closing the activity.
        /// </summary>
        private void EndVoipCall(object? sender, EventArgs e)
        {
            Logger.Trace($"Start of EndVoipCall");
            _voipCallManager.RequestSystemToEndCall();
        }

        /// <summary>
        /// The ring is hidden first, then the animator is cancelled and any view animation on the
        /// ring is cleared, so no running frame can bring it back.
        /// </summary>
        private void StopChatButtonAnimations()
        {
            _chatButtonPulseAnimationRing.Visibility = ViewStates.Gone;
            _pulseAnimation?.Cancel();
            _chatButtonPulseAnimationRing.ClearAnimation();
        }
        
        private void StartChatButtonAnimation()
        {
            _chatButtonPulseAnimationRing.Visibility = ViewStates.Visible;
            _pulseAnimation.Start();
        }
        /// <summary>
        /// Filled by the one-way binding to the view model's CallID.
        /// </summary>
        public string CallID { get; set; }

        #region Bindings
        /// <summary>
        /// Most bindings feed activity properties whose setters do the UI work. Mic and camera
        /// Selected are two-way, so a change to Selected is written back to AudioDisabled or
        /// VideoDisabled. The chat button is selected while unread messages exist, through the
        /// negation converter.
        /// </summary>
        private void SetupBindings()
        {
            var bindingSet = this.CreateBindingSet<LiveSupportActivity, LiveAssistanceViewModel>();

            bindingSet.Bind().For(t => t.LocalCameraStream).To(vm => vm.LocalCameraStream);
            bindingSet.Bind().For(t => t.RemoteCameraStream).To(vm => vm.RemoteCameraStream);
            // The spinner area follows SpinnerIsActive through the MvvmCross visibility converter:
            // true makes it visible, false collapses it.
            bindingSet.Bind(_centerHcpImageandProgressBarView).For(v => v.Visibility).To(vm => vm.LiveAssistanceUI.SpinnerIsActive).WithConversion(new MvvmCross.Plugin.Visibility.MvxVisibilityValueConverter());
            bindingSet.Bind(_micBtn).For(s => s.Selected).To(vm => vm.AudioDisabled).TwoWay();
            bindingSet.Bind(_micBtn).For(v => v.BindTestIdentifier()).To(vm => vm.LiveAssistanceUI.AudioButton.UITestID);
            bindingSet.Bind(this).For(nameof(ControlDialogMessageView)).To(vm => vm.LiveAssistanceUI.IsShowInfoDialog);
            bindingSet.Bind(_dialogInfoLabel).To(vm => vm.LiveAssistanceUI.InfoDialogLabel);
            bindingSet.Bind(_dialogInfoLabel).For(v => v.BindTestIdentifier()).To(vm => vm.LiveAssistanceUI.InfoDialogLabel.UITestID);
            bindingSet.Bind(_cameraBtn).For(s => s.Selected).To(vm => vm.VideoDisabled).TwoWay();
            bindingSet.Bind(_cameraBtn).For(v => v.BindTestIdentifier()).To(vm => vm.LiveAssistanceUI.VideoButton.UITestID);
            bindingSet.Bind(_chatBtn).For(s => s.Selected).To(vm => vm.IsAllMessagesRead).WithConversion<NegationValueConverter>();
            bindingSet.Bind(_chatBtn).For(v => v.BindTestIdentifier()).To(vm => vm.LiveAssistanceUI.ChatButton.UITestID);
            bindingSet.Bind(this).For(nameof(ControlMessageReadStatus)).To(vm => vm.IsAllMessagesRead);
            bindingSet.Bind().For(v => v.IsInstallInProgress).To(vm => vm.LiveAssistanceUI.InstallInProgress);
            bindingSet.Bind().For(v => v.ProgressValue).To(vm => vm.LiveAssistanceUI.InstallProgressSliderValue);
            bindingSet.Bind(_installingProgressStatusTextView).To(vm => vm.LiveAssistanceUI.ProgressLabel);
            bindingSet.Bind(_installingProgressStatusTextView).For(v => v.BindVisible()).To(vm => vm.LiveAssistanceUI.InstallInProgress);
            bindingSet.Bind(_installingProgressBar).For(v => v.BindVisible()).To(vm => vm.LiveAssistanceUI.InstallInProgress);
            // While installing, the progress bar and label are visible and the result row is
            // hidden; once the install ends this reverses, so the result shows during the
            // two-second wait before the panel slides away.
            bindingSet.Bind(_installingProgressBarResultContainer).For(v => v.BindHidden()).To(vm => vm.LiveAssistanceUI.InstallInProgress);
            bindingSet.Bind(_installingProgressBarResultImage).To(vm => vm.LiveAssistanceUI.InstallResultIcon);
            bindingSet.Bind(_installingProgressBarResultText).To(vm => vm.LiveAssistanceUI.InstallResultLabel);
            bindingSet.Bind(_installingProgressBarLeftHearingInstrumentImage).For(v => v.BindVisible()).To(vm => vm.LiveAssistanceUI.LeftHiEnabled);
            bindingSet.Bind(_installingProgressBarRightHearingInstrumentImage).For(v => v.BindVisible()).To(vm => vm.LiveAssistanceUI.RightHiEnabled);
            bindingSet.Bind(this).For(x => x.CallID).To(vm => vm.CallID);
            bindingSet.Bind(_centerStatusLabel).To(vm => vm.LiveAssistanceUI.InfoTextLabel);
            bindingSet.Bind(_centerStatusLabel).For(v => v.BindTestIdentifier()).To(vm => vm.LiveAssistanceUI.InfoTextLabel.UITestID);
            bindingSet.Bind(_callEndBtn).For(v => v.BindTestIdentifier()).To(vm => vm.LiveAssistanceUI.EndCallButton.UITestID);
            bindingSet.Bind(_centerImageView).For(v => v.BindTestIdentifier()).To(vm => vm.LiveAssistanceUI.HCPIcon.UITestID);
            bindingSet.Bind(_progressBar).For(v => v.BindTestIdentifier()).To(vm => vm.LiveAssistanceUI.SpinnerIcon.UITestID);
            bindingSet.Bind(_errorMessageLabel).To(vm => vm.LiveAssistanceUI.ErrorMessageLabel);
            bindingSet.Bind(_errorMessageLabel).For(v => v.BindTestIdentifier()).To(vm => vm.LiveAssistanceUI.ErrorMessageLabel.UITestID);
            // One-way only: the activity listens for the call-ended interaction and never writes a
            // value back.
            bindingSet.Bind(this).For(view => view.CallEndedInteraction).To(vm => vm.CallEndedInteraction).OneWay();

            bindingSet.Apply();
        }

        /// <summary>
        /// A null stream view empties the container; any other view is moved into it.
        /// </summary>
        private void UpdateStreamerContainer(ViewGroup streamContainer, View streamView)
        {
            if (streamView != null)
                ActivateStreamContainer(streamContainer, streamView);
            else
                DeactivateStreamContainer(streamContainer);
        }

        /// <summary>
        /// The container is always cleared first, so it holds at most one stream view. An Android
        /// view can have only one parent, so the view is removed from its current parent before it
        /// is added to fill the container.
        /// </summary>
        private void ActivateStreamContainer(ViewGroup streamContainer, View streamView)
        {
            DeactivateStreamContainer(streamContainer);
            if (streamContainer == null || streamView == null)
                return;

            if (streamView.Parent != null)
                ((ViewGroup)streamView.Parent)?.RemoveView(streamView);

            var layoutParams = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            streamContainer.AddView(streamView, layoutParams);
        }

        /// <summary>
        /// Removes every child and resets the background to transparent; a null container is
        /// ignored.
        /// </summary>
        private void DeactivateStreamContainer(ViewGroup streamContainer)
        {
            if (streamContainer == null)
                return;

            streamContainer.RemoveAllViews();
            streamContainer.SetBackgroundColor(Color.Transparent);
        }

        public View LocalCameraStream
        {
            get => _localCameraStream;
            set
            {
                _localCameraStream = value;
                UpdateStreamerContainer(_localVideoContainer, _localCameraStream);
            }
        }

        /// <summary>
        /// Besides placing the remote view, the setter re-places the local view in its own
        /// container, so both containers are refreshed whenever the remote stream changes.
        /// </summary>
        public View RemoteCameraStream
        {
            get => _remoteCameraStream;
            set
            {
                _remoteCameraStream = value;
                UpdateStreamerContainer(_remoteVideoContainer, _remoteCameraStream);
                UpdateStreamerContainer(_localVideoContainer, _localCameraStream);
            }
        }
        /// <summary>
        /// True restarts the timer from zero, so the label stays for three seconds after the latest
        /// show request; false stops the timer and fades the label out. There is no equality check,
        /// so repeated values still restart or stop the timer.
        /// </summary>
        public bool ControlDialogMessageView
        {
            get => _controlDialogMessageView;
            set
            {
                if (value == true)
                {
                    _dialogMessageViewTimer?.StopTimer();
                    _dialogMessageViewTimer?.StartTimer();
                    AnimateDialogView(value);
                }
                else
                {
                    _dialogMessageViewTimer?.StopTimer();
                    AnimateDialogView(value);
                }
                _controlDialogMessageView = value;
            }
        }
        #endregion
        /// <summary>
        /// Read in OnDestroy to decide whether an active call is ended when the screen goes away.
        /// </summary>
        public bool CallEndCallOnDestroy { get; set; } = true;

    }
}
