// Stand-in for Android: Android.OS.Looper and Handler, posting onto the one main-loop queue that the host pumps.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Android.Runtime;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        internal sealed class Entry
        {
            public Message Message;
            public long Due;
            public long Seq;
            public Handler Handler;
            public Action Action;
            public object Key;
            public object Token;
        }

        static readonly Looper main = new Looper();
        static readonly object gate = new object();
        static readonly List<Entry> queue = new List<Entry>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static long seq;
        static Thread mainThread = Thread.CurrentThread;

        Looper() { }

        public static Looper MainLooper => main;
        /// <summary>
        /// Off the main thread this gives null even after Prepare, unlike Android, where a thread
        /// that called Prepare gets its own looper.
        /// </summary>
        public static Looper MyLooper() => IsMainThread ? main : null;
        /// <summary>
        /// Does nothing here: no looper is made for the calling thread, unlike Android, which makes
        /// one and throws if the thread already has one.
        /// </summary>
        public static void Prepare() { }
        public static void PrepareMainLooper()
        {
            mainThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new MainLoopSynchronizationContext());
        }

        public System.Threading.Thread Thread => mainThread;
        public bool IsCurrentThread => IsMainThread;
        internal static bool IsMainThread => System.Threading.Thread.CurrentThread == mainThread;

        /// <summary>Milliseconds since the loop started (the clock delayed posts are timed against).</summary>
        public static long UptimeMillis => clock.ElapsedMilliseconds;

        internal static void Enqueue(Handler handler, Action action, object key, object token, long delayMillis, Message message = null)
        {
            lock (gate)
            {
                var entry = new Entry { Due = clock.ElapsedMilliseconds + System.Math.Max(0, delayMillis), Seq = ++seq, Handler = handler, Action = action, Key = key, Token = token, Message = message };
                int i = queue.Count;
                while (i > 0 && queue[i - 1].Due > entry.Due) i--;
                queue.Insert(i, entry);
                Monitor.PulseAll(gate);
            }
        }

        internal static void Remove(Handler handler, Predicate<Entry> match)
        {
            lock (gate) queue.RemoveAll(e => e.Handler == handler && match(e));
        }

        internal static bool Has(Handler handler, object key)
        {
            lock (gate) return queue.Exists(e => e.Handler == handler && (key is int what ? e.Message != null && e.Message.What == what : Equals(e.Key, key)));
        }

        /// <summary>Number of posts waiting (due now or later).</summary>
        public static int PendingCount { get { lock (gate) return queue.Count; } }

        Entry TakeDue()
        {
            lock (gate)
            {
                if (queue.Count == 0 || queue[0].Due > clock.ElapsedMilliseconds) return null;
                var e = queue[0];
                queue.RemoveAt(0);
                return e;
            }
        }

        /// <summary>Host: runs the main loop on the calling thread for <paramref name="max"/>: each post as it comes due, in time order, waiting for delayed posts and for posts from other threads. Returns the number of posts run.</summary>
        public static int PumpMainLoop(TimeSpan max) => Pump(max, untilIdle: false);

        /// <summary>Host: runs the main loop until no post is waiting (delayed ones included) or <paramref name="max"/> has passed. Returns the number of posts run.</summary>
        public static int RunUntilIdle(TimeSpan max) => Pump(max, untilIdle: true);

        /// <summary>Host: runs every post that is due now (and those they post with no delay).</summary>
        public static int RunPending() => Pump(TimeSpan.Zero, untilIdle: true);

        static int Pump(TimeSpan max, bool untilIdle)
        {
            if (!IsMainThread) PrepareMainLooper();
            var deadline = clock.ElapsedMilliseconds + (long)max.TotalMilliseconds;
            int count = 0;
            while (true)
            {
                var entry = main.TakeDue();
                if (entry != null)
                {
                    entry.Action();
                    count++;
                    if (max > TimeSpan.Zero && clock.ElapsedMilliseconds >= deadline) return count;
                    continue;
                }
                lock (gate)
                {
                    var now = clock.ElapsedMilliseconds;
                    if (untilIdle && queue.Count == 0) return count;
                    if (now >= deadline) return count;
                    var wait = deadline - now;
                    if (queue.Count > 0) wait = System.Math.Min(wait, queue[0].Due - now);
                    if (wait > 0) Monitor.Wait(gate, (int)System.Math.Min(wait, int.MaxValue));
                }
            }
        }

        sealed class MainLoopSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Enqueue(null, () => d(state), null, null, 0);
            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread) { d(state); return; }
                using var done = new ManualResetEventSlim();
                Enqueue(null, () => { try { d(state); } finally { done.Set(); } }, null, null, 0);
                done.Wait();
            }
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public class Message : Java.Lang.Object
    {
        public int What;
        public int Arg1;
        public int Arg2;
        public Java.Lang.Object Obj;
        public Handler Target { get; internal set; }
        public Bundle Data { get; set; }
        /// <summary>
        /// Always a new message here; Android hands out recycled ones from a pool.
        /// </summary>
        public static Message Obtain() => new Message();
        public static Message Obtain(Handler h, int what) => new Message { Target = h, What = what };
        public void SendToTarget() => Target?.SendMessage(this);
    }

    public class Handler : Java.Lang.Object
    {
        readonly Action<Message> callback;

        /// <summary>
        /// On a thread without a looper this falls back to the main looper, so its posts run on the
        /// main loop; Android throws there instead.
        /// </summary>
        public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper) { }
        public Handler(Looper looper) { Looper = looper; }
        public Handler(Action<Message> handler) : this() { callback = handler; }
        public Handler(Looper looper, Action<Message> handler) : this(looper) { callback = handler; }
        public Handler(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { Looper = Looper.MainLooper; }

        public Looper Looper { get; }

        public bool Post(Action action) => PostDelayed(action, 0);
        public bool Post(Java.Lang.IRunnable r) => PostDelayed(r, 0);
        /// <summary>
        /// Always returns true, unlike Android, which returns false when the looper is quitting.
        /// </summary>
        public bool PostDelayed(Action action, long delayMillis) { Looper.Enqueue(this, action, action, null, delayMillis); return true; }
        public bool PostDelayed(Java.Lang.IRunnable r, long delayMillis) { Looper.Enqueue(this, r.Run, r, null, delayMillis); return true; }
        public bool PostAtTime(Action action, long uptimeMillis) => PostDelayed(action, uptimeMillis - Looper.UptimeMillis);
        public void RemoveCallbacks(Action action) => Looper.Remove(this, e => Equals(e.Key, action));
        public void RemoveCallbacks(Java.Lang.IRunnable r) => Looper.Remove(this, e => Equals(e.Key, r));
        public void RemoveCallbacksAndMessages(Java.Lang.Object token) => Looper.Remove(this, e => token == null || Equals(e.Token, token));
        public bool HasCallbacks(Java.Lang.IRunnable r) => Looper.Has(this, r);

        public virtual void HandleMessage(Message msg) => callback?.Invoke(msg);
        public virtual void DispatchMessage(Message msg) => HandleMessage(msg);
        public Message ObtainMessage(int what) => Message.Obtain(this, what);
        public Message ObtainMessage(int what, Java.Lang.Object obj) { var m = Message.Obtain(this, what); m.Obj = obj; return m; }
        public bool SendMessage(Message msg) => SendMessageDelayed(msg, 0);
        public bool SendEmptyMessage(int what) => SendMessage(ObtainMessage(what));
        public bool SendEmptyMessageDelayed(int what, long delayMillis) => SendMessageDelayed(ObtainMessage(what), delayMillis);
        public bool SendMessageDelayed(Message msg, long delayMillis)
        {
            msg.Target = this;
            Looper.Enqueue(this, () => DispatchMessage(msg), msg, msg.Obj, delayMillis, msg);
            return true;
        }
        public void RemoveMessages(int what) => Looper.Remove(this, e => e.Message != null && e.Message.What == what);
        public bool HasMessages(int what) => Looper.Has(this, what);
    }
}
