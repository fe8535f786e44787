// Stand-in for Android: broadcast receivers and intent filters (broadcasts are delivered on the main loop).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver() { }
        protected BroadcastReceiver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
        public string Name { get; set; }
        public string Label { get; set; }
        public string Permission { get; set; }
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> actions = new List<string>();
        readonly List<string> categories = new List<string>();
        public IntentFilter() { }
        public IntentFilter(string action) { actions.Add(action); }
        public void AddAction(string action) => actions.Add(action);
        public void AddCategory(string category) => categories.Add(category);
        public bool HasAction(string action) => actions.Contains(action);
        public int CountActions() => actions.Count;
        /// <summary>
        /// Priority is stored but never read: Send posts to receivers in registration order, where
        /// Android uses priority to order ordered broadcasts.
        /// </summary>
        public int Priority { get; set; }
        /// <summary>
        /// Only actions and categories are compared, and every category of the filter must be on
        /// the intent; Android also matches data and type, and instead requires every category on
        /// the intent to be in the filter.
        /// </summary>
        internal bool Matches(Intent intent) => actions.Contains(intent.Action) && categories.All(c => intent.HasCategory(c));
    }

    [Flags]
    public enum ReceiverFlags { Exported = 2, NotExported = 4, VisibleToInstantApps = 1 }

    static class Broadcasts
    {
        static readonly List<(BroadcastReceiver receiver, IntentFilter filter, Context context)> receivers = new List<(BroadcastReceiver, IntentFilter, Context)>();
        internal static readonly List<Intent> Sticky = new List<Intent>();

        internal static Intent Register(Context context, BroadcastReceiver receiver, IntentFilter filter)
        {
            if (receiver != null) lock (receivers) receivers.Add((receiver, filter, context));
            lock (Sticky) return Sticky.LastOrDefault(filter.Matches);
        }

        internal static void Unregister(BroadcastReceiver receiver)
        {
            lock (receivers)
                if (receivers.RemoveAll(r => r.receiver == receiver) == 0) throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
        }

        internal static void Send(Intent intent)
        {
            (BroadcastReceiver receiver, IntentFilter filter, Context context)[] targets;
            lock (receivers) targets = receivers.Where(r => r.filter.Matches(intent)).ToArray();
            var handler = new Handler(Looper.MainLooper);
            foreach (var t in targets) handler.Post(() => t.receiver.OnReceive(t.context, intent));
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
        public string DataPath { get; set; }
        public string DataPathPrefix { get; set; }
        public string DataMimeType { get; set; }
        public int Priority { get; set; }
        public bool AutoVerify { get; set; }
    }

}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessBackgroundLocation = "android.permission.ACCESS_BACKGROUND_LOCATION";
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AnswerPhoneCalls = "android.permission.ANSWER_PHONE_CALLS";
            public const string Bluetooth = "android.permission.BLUETOOTH";
            public const string BluetoothAdmin = "android.permission.BLUETOOTH_ADMIN";
            public const string BluetoothConnect = "android.permission.BLUETOOTH_CONNECT";
            public const string BluetoothScan = "android.permission.BLUETOOTH_SCAN";
            public const string Camera = "android.permission.CAMERA";
            public const string ManageOwnCalls = "android.permission.MANAGE_OWN_CALLS";
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
            public const string ReadPhoneNumbers = "android.permission.READ_PHONE_NUMBERS";
            public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
            public const string RecordAudio = "android.permission.RECORD_AUDIO";
            public const string Internet = "android.permission.INTERNET";
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}
