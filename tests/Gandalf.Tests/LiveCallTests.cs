using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Bluetooth.LE;
using Android.Views;
using Android.Media;
using Android.Widget;
using CloudStandIn;
using Com.Opentok.Android;
using CyveZo.App.BLE.Droid;
using CyveZo.App.Model;
using CyveZo.XPlatform.RemoteCommunication.Domain;
using CyveZo.XPlatform.RemoteCommunication.GNR;
using Gandalf.OpenTok.SignalProtocol;
using Gandalf.Managers.VoipManager;
using Gandalf.ViewModels;
using Gandalf.ViewModels.OpenTok;
using MvvmCross;
using MvvmCross.Views;
using Microsoft.Maui.ApplicationModel;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class LiveCallTests
    {
        /// <summary>
        /// Outside demo mode, with the instruments paired and the phone registered with the cloud, a
        /// hearing care professional calls through the cloud: the call notification rings, the user
        /// answers on the call screen, mutes the microphone, chats and hangs up, back on the main screen;
        /// a second call is declined on the call screen and the cloud records the refusal.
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

            // With tele-audiology on, consent given and the microphone and notifications refused, the checklist asks on opening and
            // again once the app has its focus back; declined, a touch on its microphone row asks again, the dialog's icon shown.
            var settings = cloud.Settings;
            settings.TeleAudiologyEnabled = true;
            cloud.Settings = settings;
            ConsentTests.GiveConsent();
            Permissions.SetStatus<Permissions.Microphone>(PermissionStatus.Denied);
            NotificationManager.Enabled = false;
            Screen.TapPersonalMenuItem("LiveAssistanceFeatureNameHeader");
            var checklist = HomeScreen.Opens<Gandalf.Droid.Areas.Personal.LiveSupport.LiveSupportCheckListActivity>();
            for (var asked = true; asked; asked = Screen.Dialog() != null)
            {
                HomeScreen.TapDialogButton(0);
                Android.OS.Looper.PumpMainLoop(TimeSpan.FromSeconds(2));
            }
            Screen.Tap(View<Android.Views.View>(checklist, "microphone_header"));
            HomeScreen.DialogShown();
            Assert.True(Screen.Dialog().View.FindViewById(Droid.Resource.Id.Icon).Height > 0);
            Permissions.SetStatus<Permissions.Microphone>(PermissionStatus.Granted);
            HomeScreen.TapDialogButton(0);
            // A drag up the checklist brings its last row, the full-screen alerts', on screen; a touch on it asks for them.
            Assert.True(RunningApp.PumpUntil(() => Screen.Dialog() == null));
            var tapArea = View<Android.Views.View>(checklist, "click_full_screen_intent_permission");
            var list = (ScrollView)tapArea.Parent.Parent.Parent;
            HomeScreen.Swipe(list, list.Width / 2f, 0.9f * list.Height, 0, -0.8f * list.Height);
            Screen.InWindow(tapArea, tapArea.Width / 2f, tapArea.Height / 2f);
            HomeScreen.Touch(tapArea, tapArea.Width / 2f, tapArea.Height / 2f);
            Assert.True(RunningApp.PumpUntil(() => Screen.DialogTitle() == "LiveAssistanceNotificationTitle"), Screen.DialogTitle());
            HomeScreen.TapDialogButton(0);
            NotificationManager.Enabled = true;
            settings.TeleAudiologyEnabled = false;
            cloud.Settings = settings;
            checklist.OnBackPressed();

            // The first call rings and is answered on the call screen.
            var first = cloud.StartLiveSession(phone, "Dr. Ada");
            TapOnCallScreen(Droid.Resource.Id.answerButton);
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
            // The page covers the ended call: touches where its microphone and hang-up buttons lay reach neither.
            var muted = mic.Selected;
            foreach (var under in new[] { mic, View<ImageButton>(call, "LiveSupport_CallEndBtnSupport") })
                HomeScreen.Touch(under, under.Width / 2f, under.Height / 2f);
            Android.OS.Looper.PumpMainLoop(TimeSpan.FromSeconds(1));
            Assert.Equal(muted, mic.Selected);
            Assert.Null(Shown<DialogViewModel>(call));
            Assert.False(((AudioManager)call.GetSystemService(Android.Content.Context.AudioService)).MicrophoneMute);
            Screen.Tap(call.Window.DecorView, Shown<SessionEndedViewModel>(call).FooterViewModel.ButtonList.Single());
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity));

            // The second call is declined: it stops ringing and the cloud holds the refusal.
            var second = cloud.StartLiveSession(phone, "Dr. Ada");
            TapOnCallScreen(Droid.Resource.Id.endCallButton);
            Assert.True(RunningApp.PumpUntil(() => cloud.GetLiveSession(second.SessionId).IsEnded));
            Assert.Equal(("Rejected", "userFailed"), (cloud.GetLiveSession(second.SessionId).PatientStatus, cloud.GetLiveSession(second.SessionId).RejectedReason));
            Assert.DoesNotContain(NotificationManager.FromContext(call).ActiveNotifications, n => n.Actions.Count == 2);
            Assert.False(voip.IsInCall());
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity), ActivityThread.Activities.Last().ToString());
        }

        /// <summary>
        /// A call answered and hung up before the professional's picture came, then a second call answered in the same run:
        /// it connects and shows the user's own picture.
        /// </summary>
        [Fact]
        public void ASecondAnsweredCallShowsTheOwnPicture()
        {
            using var paired = new PairedDemoInstruments();
            var (cloud, phone) = Registered();
            for (var i = 0; i < 2; i++)
                HangUp(Answer(cloud, cloud.StartLiveSession(phone, "Dr. Ada")));
        }

        /// <summary>
        /// The professional joins the answered call: their picture shows, they chat with the user, shake hands, take over
        /// the Bluetooth of both instruments (scan, connect, discover, write), save, take it back (the user is asked to restart
        /// the instruments), and the user hangs up with the instruments connected again.
        /// </summary>
        [Fact]
        public void TheProfessionalSeesChatsAndFitsBothInstrumentsOverTheCall()
        {
            using var paired = new PairedDemoInstruments();
            var (cloud, phone) = Registered();
            var live = Mvx.IoCProvider.Resolve<IHearingModel>().LiveHearingSystem;
            var instruments = live.GetPairedHearingInstruments().OfType<HearingInstrument>().ToList();
            var addresses = instruments.Select(hi => BLEDroidDeviceAddressConverter.GuidToAddress(Guid.Parse(hi.UUID))).ToList();
            const string service = "6e400001-b5a3-f393-e0a9-e50e24dcca9e";
            addresses.ForEach(a => BluetoothLeScanner.PutInstrumentOnAir(a, service, "6e400002-b5a3-f393-e0a9-e50e24dcca9e"));
            var record = cloud.StartLiveSession(phone, "Dr. Ada");
            var call = Answer(cloud, record);
            var pro = Participant.Join(record.ApiKey, record.SessionId, "Dr. Ada");
            Assert.True(RunningApp.PumpUntil(() => View<FrameLayout>(call, "LiveSupport_RemoteVideo").ChildCount == 1
                && View<Android.Views.View>(call, "LiveSupport_CenterView").Visibility != ViewStates.Visible));
            Assert.Equal(1, View<FrameLayout>(call, "LiveSupport_LocalVideo").ChildCount);

            // Chat: the professional's message shows as the banner and in the chat; the user's reply reaches them.
            Send(pro, DataChannel.ChatMessage, new ChatMessage("fsw", "Hello, Ada here").ToJson());
            Assert.True(RunningApp.PumpUntil(() => Views.Texts(View<Android.Views.View>(call, "LiveSupport_InfoLabel")).Contains("Hello, Ada here")));
            Screen.Tap(View<ImageButton>(call, "LiveSupport_ChatMsgBtn"));
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.Areas.Personal.LiveSupport.LiveSupportChatActivity));
            var chat = ActivityThread.Activities.Last();
            Assert.True(RunningApp.PumpUntil(() => View<Android.Views.ViewGroup>(chat, "chatMessagesRecyclerView").ChildCount == 1));
            View<EditText>(chat, "et_messageInput").Text = "Hello";
            Screen.Tap(View<Android.Views.View>(chat, "btn_sendMessage"));
            Assert.Equal(2, View<Android.Views.ViewGroup>(chat, "chatMessagesRecyclerView").ChildCount);
            Assert.True(RunningApp.PumpUntil(() => Received(pro, DataChannel.ChatMessage).Any(m => m.Contains("\"Hello\""))));
            // The professional's messages past the list's end come into view; then, left alone, the list does not lay itself out again.
            var rows = View<AndroidX.RecyclerView.Widget.RecyclerView>(chat, "chatMessagesRecyclerView");
            for (var i = 0; i < 48; i++)
                Send(pro, DataChannel.ChatMessage, new ChatMessage("fsw", "Still whistling? " + i).ToJson());
            Assert.True(RunningApp.PumpUntil(() => rows.ChildCount == 50 && rows.GetChildAt(49).Top >= 0 && rows.GetChildAt(49).Bottom <= rows.Height));
            Assert.True(rows.GetChildAt(0).Top < 0);
            var layouts = 0;
            rows.LayoutChange += (s, e) => layouts++;
            Android.OS.Looper.PumpMainLoop(TimeSpan.FromSeconds(1));
            Assert.InRange(layouts, 0, 3);
            chat.OnBackPressed();
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() == call));

            // The handshake is answered; the Bluetooth is handed over.
            Send(pro, DataChannel.HandShakeInfo, new HandShakeInfo("fsw", "1.0", null, null, false, false, null, true, true).ToJson());
            Assert.True(RunningApp.PumpUntil(() => Received(pro, DataChannel.HandShakeInfo).Any()));
            Assert.Equal(CommandStatusCode.OK, Command(pro, CommandType.HandoverBLE));

            // A scan with the app's service filter and one without list both instruments with their identity (side, serial);
            // each connects, lists its service and keeps what is written.
            List<RemoteMessage> found = null;
            foreach (var uuids in new[] { new List<string> { service }, null })
            {
                var heard = Remote(pro).Count();
                Ask(pro, new RemoteMessage { Operation = RemoteOperation.Scan, Uuids = uuids });
                Assert.True(RunningApp.PumpUntil(() => (found = Remote(pro).Skip(heard).Where(m => m.Event == RemoteEvent.DeviceFound).ToList()).Count == 2));
                Assert.Equal(instruments.Select(hi => ((int?)(hi.Side == HearingInstrumentSide.Left ? 1 : 0), hi.Info.SerialNumber)).OrderBy(i => i),
                    found.Select(m => (Newtonsoft.Json.Linq.JObject)m.Description).Select(d => ((int?)d?["side"], (string)d?["serialNumber"])).OrderBy(i => i));
            }
            foreach (var id in found.Select(m => m.DeviceId))
            {
                Ask(pro, new RemoteMessage { Operation = RemoteOperation.Connect, DeviceId = id });
                var listed = Ask(pro, new RemoteMessage { Operation = RemoteOperation.Discover, DeviceId = id }).Services.Single();
                var at = new RemoteMessage { DeviceId = id, Service = listed.Uuid, Characteristic = listed.Characteristics.Single().Uuid };
                Ask(pro, new RemoteMessage { Operation = RemoteOperation.Write, DeviceId = id, Service = at.Service, Characteristic = at.Characteristic, Data = new byte[] { 1, 2, 3 } });
                at.Operation = RemoteOperation.Read;
                Assert.Equal(new byte[] { 1, 2, 3 }, Ask(pro, at).Data);
            }

            // The save's progress shows and ends completed.
            var ui = ((LiveAssistanceViewModel)((IMvxView)call).ViewModel).LiveAssistanceUI;
            Send(pro, DataChannel.ActionInfoMessage, new ActionInfoMessage("fsw", "SaveStarted").ToJson());
            Assert.True(RunningApp.PumpUntil(() => View<ProgressBar>(call, "LiveSupport_InstallingProgressBar").Visibility == ViewStates.Visible));
            Send(pro, DataChannel.ActionInfoMessage, new ActionInfoMessage("fsw", "SaveSucceeded").ToJson());
            Assert.True(RunningApp.PumpUntil(() => !ui.InstallInProgress && ui.InstallResult));
            // A second save started at once keeps the progress panel on screen past the first one's delayed hide.
            Send(pro, DataChannel.ActionInfoMessage, new ActionInfoMessage("fsw", "SaveStarted").ToJson());
            Assert.True(RunningApp.PumpUntil(() => ui.InstallInProgress));
            Android.OS.Looper.PumpMainLoop(TimeSpan.FromSeconds(3));
            var panel = View<Android.Views.View>(call, "LiveSupport_InstallingProgressBarContainer");
            Screen.InWindow(panel, panel.Width / 2f, panel.Height / 2f);
            Send(pro, DataChannel.ActionInfoMessage, new ActionInfoMessage("fsw", "SaveSucceeded").ToJson());
            Assert.True(RunningApp.PumpUntil(() => !ui.InstallInProgress && ui.InstallResult));

            // Taken back: the instruments connect again, the user is asked to restart them and taps OK; the take-back is answered
            // only once they have restarted.
            Assert.Equal(CommandStatusCode.OK, Command(pro, CommandType.TakeBackBLEConnection, () =>
            {
                Assert.True(RunningApp.PumpUntil(() => Shown<DialogViewModel>(call)?.TitleViewModel.Text.UITestID == "RFUInstallationResumeLabelRestartHA"));
                Assert.True(live.GetPairedHearingInstruments().All(hi => hi.IsDeviceConnected));
                ShownButtons.Tap(Shown<DialogViewModel>(call).Buttons.Single());
                Assert.True(RunningApp.PumpUntil(() => Shown<DialogViewModel>(call) == null));
                Assert.Empty(Received(pro, DataChannel.CommandRs).Skip(1));
                instruments.ForEach(hi => hi.SetState(HearingInstrumentState.Disconnected));
                instruments.ForEach(hi => hi.SetState(HearingInstrumentState.Connected));
            }));
            HangUp(call);
            Assert.True(live.HearingSystemFullyConnected());
            pro.Leave();
            addresses.ForEach(BluetoothLeScanner.TakeOffAir);
        }

        /// <summary>
        /// The user hangs up while the professional holds the instruments' Bluetooth: the page that follows tells of an
        /// error, not of a session that ended well; its Close button leads back to the main screen.
        /// </summary>
        [Fact]
        public void HangingUpWhileTheProfessionalHoldsTheBluetoothShowsTheErrorPage()
        {
            using var paired = new PairedDemoInstruments();
            var (cloud, phone) = Registered();
            var record = cloud.StartLiveSession(phone, "Dr. Ada");
            var call = Answer(cloud, record);
            var pro = Participant.Join(record.ApiKey, record.SessionId, "Dr. Ada");
            Assert.True(RunningApp.PumpUntil(() => View<FrameLayout>(call, "LiveSupport_RemoteVideo").ChildCount == 1));
            Send(pro, DataChannel.HandShakeInfo, new HandShakeInfo("fsw", "1.0", null, null, false, false, null, true, true).ToJson());
            Assert.True(RunningApp.PumpUntil(() => Received(pro, DataChannel.HandShakeInfo).Any()));
            Assert.Equal(CommandStatusCode.OK, Command(pro, CommandType.HandoverBLE));

            Screen.Tap(View<ImageButton>(call, "LiveSupport_CallEndBtnSupport"));
            Assert.True(RunningApp.PumpUntil(() => Shown<DialogViewModel>(call) != null));
            ShownButtons.Tap(Shown<DialogViewModel>(call).Buttons.Single(b => b.Label.Text.UITestID == "LiveAssistanceMessageHangUp"));
            Assert.True(RunningApp.PumpUntil(() => Shown<GeneralErrorViewModel>(call) != null));
            var title = Views.Texts(View<Android.Views.View>(call, "tv_error_message_title"));
            Assert.Contains("LiveAssistanceErrorGeneralHeader", title);
            Assert.DoesNotContain("LiveAssistanceSuccessTitle", title);
            ShownButtons.Tap(Shown<GeneralErrorViewModel>(call).FooterViewModel.ButtonList.Single());
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity));
            pro.Leave();
        }

        internal static (CloudBackend, string) Registered()
        {
            var cloud = CloudBackend.Connect(new Uri("https://localhost/"));
            var persistence = Mvx.IoCProvider.Resolve<Persistence.IPersistenceManager>();
            string phone = null;
            Assert.True(RunningApp.PumpUntil(() => (phone = persistence.GetUserSettingAsString("settings.cloud.mobileDeviceId")) != null && cloud.FindDevice(phone)?.PNSHandle != null));
            return (cloud, phone);
        }

        /// <summary>The call is answered on the call screen; it connects and shows the user's own picture.</summary>
        internal static Activity Answer(CloudBackend cloud, LiveSessionRecord record)
        {
            TapOnCallScreen(Droid.Resource.Id.answerButton);
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.LiveSupportActivity && cloud.GetLiveSession(record.SessionId).PatientStatus == "AcceptedAudioVideo"));
            var call = ActivityThread.Activities.Last();
            Assert.True(RunningApp.PumpUntil(() => View<FrameLayout>(call, "LiveSupport_LocalVideo").ChildCount == 1));
            return call;
        }

        /// <summary>The user hangs up and confirms: the session-ended page, then the main screen.</summary>
        internal static void HangUp(Activity call)
        {
            Screen.Tap(View<ImageButton>(call, "LiveSupport_CallEndBtnSupport"));
            Assert.True(RunningApp.PumpUntil(() => Shown<DialogViewModel>(call) != null));
            ShownButtons.Tap(Shown<DialogViewModel>(call).Buttons.Single(b => b.Label.Text.UITestID == "LiveAssistanceMessageHangUp"));
            Assert.True(RunningApp.PumpUntil(() => Shown<SessionEndedViewModel>(call) != null));
            ShownButtons.Tap(Shown<SessionEndedViewModel>(call).FooterViewModel.ButtonList.Single());
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity));
        }

        private static readonly RemoteCommunicationGnrSerializer Proxy = new RemoteCommunicationGnrSerializer();
        private static int requests;

        /// <summary>The professional sends a signal on the channel, base64 encoded as the app expects.</summary>
        private static void Send(Participant pro, DataChannel channel, string json) => pro.SendSignal(channel.ToString(), MessageCentral.StringToBase64(json));

        /// <summary>What the professional received from the app on the channel, decoded.</summary>
        private static List<string> Received(Participant pro, DataChannel channel) =>
            pro.Signals.Where(s => s.Type == channel.ToString() && s.From.ConnectionId != pro.Connection.ConnectionId).Select(s => MessageCentral.Base64ToString(s.Data)).ToList();

        /// <summary>The professional's command, answered by the app; what happens meanwhile runs before the answer is read.</summary>
        private static CommandStatusCode Command(Participant pro, CommandType type, Action meanwhile = null)
        {
            var rq = new CommandRq("fsw", type);
            Send(pro, DataChannel.CommandRq, rq.ToJson());
            meanwhile?.Invoke();
            CommandRs rs = null;
            Assert.True(RunningApp.PumpUntil(() => (rs = Received(pro, DataChannel.CommandRs).Select(j => BaseSignalDeserializer.DeserializeSignal<CommandRs>(DataChannel.CommandRs, j)).FirstOrDefault(r => r.RqId == rq.RqId)) != null));
            return rs.StatusCode;
        }

        private static IEnumerable<RemoteMessage> Remote(Participant pro) => Received(pro, DataChannel.RemoteFittingData).Select(Proxy.Deserialize);

        /// <summary>A request to the app's Bluetooth proxy, and its successful answer.</summary>
        private static RemoteMessage Ask(Participant pro, RemoteMessage request)
        {
            request.Id = ++requests;
            Send(pro, DataChannel.RemoteFittingData, Proxy.Serialize(request));
            RemoteMessage answer = null;
            Assert.True(RunningApp.PumpUntil(() => (answer = Remote(pro).FirstOrDefault(m => m.Event == null && m.Id == request.Id)) != null));
            Assert.True(answer.Success, answer.Error);
            return answer;
        }

        /// <summary>The ringing call's screen (the notification's full-screen intent, as the system starts it), and the user
        /// touches its answer or decline button.</summary>
        private static void TapOnCallScreen(int button)
        {
            Ringing().FullScreenIntent.Send();
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.Areas.Personal.LiveSupport.LiveSupportCallActivity));
            Screen.Tap(ActivityThread.Activities.Last().FindViewById(button));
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
