/*
 * Full-screen incoming-call screen for live support that can appear over the lock screen and wake
 * the device. OnCreate wires the answer and end buttons to the VoIP manager and listens for the
 * device to stop ringing, which closes the view model through navigation and unhooks those
 * handlers. Rejection ends the call only when the VoIP manager's active call matches the current
 * call connection, and reports it to the cloud only if the call is not yet connected. Back presses
 * are ignored, so the screen leaves only through these paths.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Gandalf.Managers.VoipManager;
using Gandalf.Utilities;
using Gandalf.ViewModels.OpenTok;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Views;
using System;
using System.Threading;
using CyveZo.App.Common.Logging;
using CyveZo.XPlatform.CloudCommonData;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Platform.VoIP;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Shared.ViewControls;

namespace Gandalf.Droid.Areas.Personal.LiveSupport
{
    [Activity(Label = "LiveSupportCallActivity", Theme = "@style/LightTheme.LiveSupport")]
    public class LiveSupportCallActivity : GNBaseActivity<LiveAssistanceCallViewModel>
    {
        private readonly IMvxNavigationService NavigationService;
        /// <summary>
        /// Shared by every instance, so the navigation service is resolved from the IoC container
        /// only on the first construction.
        /// </summary>
        private static IMvxNavigationService _navigationService;
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<LiveSupportCallActivity>();
        
        private IVoipManager _voipCallManager;

        public LiveSupportCallActivity()
        {
            NavigationService = _navigationService ??= Mvx.IoCProvider.Resolve<IMvxNavigationService>();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Passes permission results to the MAUI platform helper before the base class, so
            // permission requests made through it can complete.
            Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Any failure during setup is logged and swallowed, leaving the activity open with
            // whatever was set up before the exception.
            try
            {
                base.OnCreate(savedInstanceState);

                SetContentView(Resource.Layout.fragment_livesupportcall);

                // These flags let the call screen show over the keyguard, turn the screen on and
                // keep it on while ringing.
                Window.AddFlags(WindowManagerFlags.Fullscreen |
                                WindowManagerFlags.KeepScreenOn |
                                WindowManagerFlags.DismissKeyguard | 
                                WindowManagerFlags.ShowWhenLocked |
                                WindowManagerFlags.TurnScreenOn);

                _voipCallManager = Mvx.IoCProvider.Resolve<IVoipManager>();

                var answerButton = FindViewById<ImageButton>(Resource.Id.answerButton);
                var endCallButton = FindViewById<ImageButton>(Resource.Id.endCallButton);

                answerButton.Click += CallAcceptedByUser;
                endCallButton.Click += CallRejectedByUser;

                // This subscription is paired with the unsubscribe in DismissCallScreen.
                _voipCallManager.DeviceStoppedRinging += DismissCallScreen;

                SetupBindings();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Caught expection in OnCreate");
            }
        }

        private void SetupBindings()
        {
            var titleView = FindViewById<LabelControl>(Resource.Id.incomingCallTitle);
            var nameView = FindViewById<LabelControl>(Resource.Id.incomingCallName);

            var set = this.CreateBindingSet<LiveSupportCallActivity, LiveAssistanceCallViewModel>();
            set.Bind(titleView).To(vm => vm.Title);
            set.Bind(titleView).For(v => v.BindTestIdentifier()).To(vm => vm.Title.UITestID);
            set.Bind(nameView).To(vm => vm.LabelFromName);
            set.Bind(nameView).For(v => v.BindTestIdentifier()).To(vm => vm.LabelFromName.UITestID);
            set.Apply();
        }

        /// <summary>
        /// Detaches the button handlers and itself before awaiting the close, so a repeated
        /// ringing-stopped event or a late tap does not act on a closing screen.
        /// </summary>
        private async void DismissCallScreen(object sender, EventArgs e)
        {
            logger.Info("DismissCallScreen");

            var answerButton = FindViewById<ImageButton>(Resource.Id.answerButton);
            var endCallButton = FindViewById<ImageButton>(Resource.Id.endCallButton);

            answerButton.Click -= CallAcceptedByUser;
            endCallButton.Click -= CallRejectedByUser;

            _voipCallManager.DeviceStoppedRinging -= DismissCallScreen;

            await NavigationService.Close(ViewModel, CancellationToken.None);
            logger.Info("DismissCallScreen - ViewModel was closed");
        }

        private void CallRejectedByUser(object sender, EventArgs e)
        {
            logger.Info("CallRejectedByUser");

            var cloudWrapper = Mvx.IoCProvider.Resolve<IVoipCloudWrapper>();
            var voipManager = Mvx.IoCProvider.Resolve<IVoipManager>();

            // If either service cannot be resolved, the tap does nothing.
            if (cloudWrapper == null || voipManager == null)
            {
                return;
            }

            if (!voipManager.IsInCall())
            {
                logger.Warn("CallRejectedByUser: ActiveCall is null (WARNING)");
                return;
            }
            else if (!voipManager.ActiveCall.CallID.Equals(VoipCallConnectionService.CurrentVoipCallConnection.CallUuid))
            {
                logger.Error("CallRejectedByUser: CallID does not match (ERROR)");
                return;
            }

            // A call that is not yet connected is being declined, so the rejection is reported
            // with userFailed before the system is asked to end it.
            if (!voipManager.IsConnected)
            {
                cloudWrapper.ReportCallRejectedAsync(voipManager.ActiveCall, TAAppRejectedReasonCode.userFailed);
            }
            _voipCallManager.RequestSystemToEndCall();

            KeyguardManager keyguardManager = (KeyguardManager)GetSystemService(KeyguardService);

            // When the device is locked, the task is sent to the back so the lock screen shows
            // again rather than this activity.
            if (keyguardManager.InKeyguardRestrictedInputMode())
            {
                MoveTaskToBack(true);
            }
        }

        private void CallAcceptedByUser(object sender, EventArgs e)
        {
            logger.Info("CallAcceptedByUser");

            // The result only affects logging; the screen does not change here on success or
            // failure.
            _voipCallManager.AnswerCall(_voipCallManager.ActiveCall, delegate (bool success)
            {
                if (success)
                {
                    logger.Info("CallAcceptedByUser Call Accepted Succesfully");
                }
                else
                {
                    logger.Info("CallAcceptedByUser Failed to accept call");
                }
            });
        }

        public override void OnBackPressed()
        {
            // Don't allow back.
        }
    }
}
