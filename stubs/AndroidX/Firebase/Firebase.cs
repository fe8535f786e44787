// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): this installation's registration token, the service that receives messages, and Firebase's servers delivering a message sent to the token.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Gms.Tasks;
using Android.OS;
using Android.Runtime;

namespace Firebase.Messaging
{
    [Register("com/google/firebase/messaging/FirebaseMessaging")]
    public sealed class FirebaseMessaging : Java.Lang.Object
    {
        /// <summary>The action the app's messaging service declares in its intent filter.</summary>
        public const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";
        internal const string MessageExtra = "message";

        static readonly FirebaseMessaging instance = new FirebaseMessaging();
        string token;

        public static FirebaseMessaging Instance => instance;

        /// <summary>The registration token of this installation, made on first request and kept until deleted.</summary>
        public Task GetToken()
        {
            token ??= Guid.NewGuid().ToString("N");
            return Tasks.ForResult(new Java.Lang.String(token));
        }

        /// <summary>
        /// Firebase's servers: a data message sent to a registration token reaches the installation
        /// holding it, whose messaging service (the app's service declared for
        /// <see cref="MessagingEvent"/>) is started and gets it. False when no installation holds the token.
        /// </summary>
        public static bool Send(string to, string from, IDictionary<string, string> data, int priority = RemoteMessage.PriorityHigh)
        {
            if (string.IsNullOrEmpty(to) || to != instance.token)
            {
                return false;
            }

            var context = Application.Context;
            var intent = new Intent(MessagingEvent).SetPackage(context.PackageName)
                .PutExtra(MessageExtra, new RemoteMessage(from, new Dictionary<string, string>(data), priority));
            return context.StartService(intent) != null;
        }
    }

    /// <summary>A received message: who sent it, its priority and its data.</summary>
    [Register("com/google/firebase/messaging/RemoteMessage")]
    public sealed class RemoteMessage : Java.Lang.Object, IParcelable
    {
        public const int PriorityUnknown = 0;
        public const int PriorityHigh = 1;
        public const int PriorityNormal = 2;

        public RemoteMessage(string from, IDictionary<string, string> data, int priority = PriorityNormal)
        {
            From = from;
            Data = data ?? new Dictionary<string, string>();
            Priority = priority;
            MessageId = Guid.NewGuid().ToString("N");
        }

        public string From { get; }
        public IDictionary<string, string> Data { get; }
        public int Priority { get; }
        public string MessageId { get; }
    }

    [Register("com/google/firebase/messaging/FirebaseMessagingService")]
    public class FirebaseMessagingService : Service
    {
        public FirebaseMessagingService() { }
        protected FirebaseMessagingService(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override IBinder OnBind(Intent intent) => null;

        /// <summary>A message Firebase delivers is handed to <see cref="OnMessageReceived"/>.</summary>
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            if (intent?.Action == FirebaseMessaging.MessagingEvent && intent.GetParcelableExtra(FirebaseMessaging.MessageExtra) is RemoteMessage message)
            {
                OnMessageReceived(message);
            }

            return StartCommandResult.NotSticky;
        }

        public virtual void OnMessageReceived(RemoteMessage message) { }
        public virtual void OnNewToken(string token) { }
    }
}
