using System;
using System.Linq;
using Android.App;
using Android.Media;
using Android.Widget;
using CloudStandIn;
using Gandalf.Managers.VoipManager;
using Gandalf.ViewModels;
using Gandalf.ViewModels.OpenTok;
using MvvmCross;
using MvvmCross.Views;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class LiveCallTests
    {
        /// <summary>
        /// Outside demo mode, with the instruments paired and the phone registered with the cloud, a
        /// hearing care professional calls through the cloud: the call notification rings, the user
        /// answers it, mutes the microphone, chats and hangs up, back on the main screen; a second
        /// call is declined from its notification and the cloud records the refusal.
        /// </summary>
        [Fact]
        public void ACallFromTheCloudIsAnsweredMutedChattedInAndHungUpAndASecondIsDeclined()
        {
            using var paired = new PairedDemoInstruments();
            var voip = Mvx.IoCProvider.Resolve<IVoipManager>();
            var cloud = CloudBackend.Connect(new Uri("https://localhost/"));
            var persistence = Mvx.IoCProvider.Resolve<Persistence.IPersistenceManager>();
            string phone = null;
            Assert.True(RunningApp.PumpUntil(() => (phone = persistence.GetUserSettingAsString("settings.cloud.mobileDeviceId")) != null && cloud.FindDevice(phone)?.PNSHandle != null));

            // The first call rings and is answered from its notification.
            var first = cloud.StartLiveSession(phone, "Dr. Ada");
            Ringing().Actions.First(a => a.Title == Resources.Strings.AssistLiveCallNotificationActionAccept).ActionIntent.Send();
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.LiveSupportActivity && cloud.GetLiveSession(first.SessionId).PatientStatus == "AcceptedAudioVideo"));
            var call = ActivityThread.Activities.Last();
            Assert.Equal(first.SessionId, voip.ActiveCall.Payload.SessionId);
            Assert.DoesNotContain(NotificationManager.FromContext(call).ActiveNotifications, n => n.Actions.Count == 2);
            // Connected: the user's own camera picture shows.
            Assert.True(RunningApp.PumpUntil(() => View<FrameLayout>(call, "LiveSupport_LocalVideo").ChildCount == 1));

            // Muted: the button shows it and the microphone is off.
            var mic = View<ImageButton>(call, "LiveSupport_MicBtn");
            Screen.Tap(mic);
            Assert.True(mic.Selected);
            Assert.True(((AudioManager)call.GetSystemService(Android.Content.Context.AudioService)).MicrophoneMute);

            // A chat message typed and sent shows in the chat and is held in the call's history.
            Screen.Tap(View<ImageButton>(call, "LiveSupport_ChatMsgBtn"));
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.Areas.Personal.LiveSupport.LiveSupportChatActivity));
            var chat = ActivityThread.Activities.Last();
            View<EditText>(chat, "et_messageInput").Text = "My left one whistles";
            Screen.Tap(View<Android.Views.View>(chat, "btn_sendMessage"));
            Assert.Equal(1, View<Android.Views.ViewGroup>(chat, "chatMessagesRecyclerView").ChildCount);
            Assert.Equal("My left one whistles", ((ChatViewModel)((IMvxView)chat).ViewModel).ChatMessages.Single().Message);
            chat.OnBackPressed();
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() == call));

            // Hung up after the confirmation: the session-ended page, then the main screen.
            Screen.Tap(View<ImageButton>(call, "LiveSupport_CallEndBtnSupport"));
            Assert.True(RunningApp.PumpUntil(() => Shown<DialogViewModel>(call) != null));
            Screen.Tap(Screen.Dialog().View, Shown<DialogViewModel>(call).Buttons.Single(b => b.Label.Text.UITestID == "LiveAssistanceMessageHangUp"));
            Assert.True(RunningApp.PumpUntil(() => Shown<SessionEndedViewModel>(call) != null));
            Assert.False(voip.IsInCall());
            Assert.False(((AudioManager)call.GetSystemService(Android.Content.Context.AudioService)).MicrophoneMute);
            Screen.Tap(call.Window.DecorView, Shown<SessionEndedViewModel>(call).FooterViewModel.ButtonList.Single());
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity));

            // The second call is declined: it stops ringing and the cloud holds the refusal.
            var second = cloud.StartLiveSession(phone, "Dr. Ada");
            Ringing().Actions.First(a => a.Title == Resources.Strings.AssistLiveCallNotificationActionDecline).ActionIntent.Send();
            Assert.True(RunningApp.PumpUntil(() => cloud.GetLiveSession(second.SessionId).IsEnded));
            Assert.Equal(("Rejected", "TAAppRejectedReasonCodeDeclined"), (cloud.GetLiveSession(second.SessionId).PatientStatus, cloud.GetLiveSession(second.SessionId).RejectedReason));
            Assert.DoesNotContain(NotificationManager.FromContext(call).ActiveNotifications, n => n.Actions.Count == 2);
            Assert.False(voip.IsInCall());
            Assert.IsType<Gandalf.Droid.MainActivity>(ActivityThread.Activities.Last());
        }

        /// <summary>The incoming-call notification, with its answer and decline actions.</summary>
        private static Notification Ringing()
        {
            Notification ringing = null;
            Assert.True(RunningApp.PumpUntil(() => (ringing = NotificationManager.FromContext(Application.Context).ActiveNotifications
                .FirstOrDefault(n => n.Title == Resources.Strings.AssistLiveCallNotificationTitle && n.Actions.Count == 2)) != null));
            return ringing;
        }

        private static T View<T>(Activity activity, string id) where T : Android.Views.View =>
            activity.FindViewById<T>(activity.Resources.GetIdentifier(id, "id", activity.PackageName));

        private static T Shown<T>(Activity activity) where T : class =>
            ((AndroidX.Fragment.App.FragmentActivity)activity).SupportFragmentManager.Fragments.OfType<IMvxView>().Select(f => f.ViewModel).OfType<T>().LastOrDefault();
    }
}
