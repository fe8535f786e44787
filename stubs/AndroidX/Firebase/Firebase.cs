// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): this installation's registration token, and the service that receives messages.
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
        static readonly FirebaseMessaging instance = new FirebaseMessaging();
        string token;

        public static FirebaseMessaging Instance => instance;

        /// <summary>The registration token of this installation, made on first request and kept until deleted.</summary>
        public Task GetToken()
        {
            token ??= Guid.NewGuid().ToString("N");
            return Tasks.ForResult(new Java.Lang.String(token));
        }
    }

    /// <summary>A received message: who sent it, its priority and its data.</summary>
    [Register("com/google/firebase/messaging/RemoteMessage")]
    public sealed class RemoteMessage : Java.Lang.Object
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

        public virtual void OnMessageReceived(RemoteMessage message) { }
        public virtual void OnNewToken(string token) { }
    }
}
