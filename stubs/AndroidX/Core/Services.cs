// Stand-in for AndroidX: androidx.core (JobIntentService, FileProvider).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Core.App
{
    /// <summary>A service started for each work item; OnHandleWork runs the items one at a time off the main thread, and the service stops when none is left.</summary>
    [Register("androidx/core/app/JobIntentService")]
    public abstract class JobIntentService : Service
    {
        readonly object gate = new object();
        System.Threading.Tasks.Task last = System.Threading.Tasks.Task.CompletedTask;
        int pending;

        protected JobIntentService() { }
        protected JobIntentService(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override IBinder OnBind(Intent intent) => null;

        protected abstract void OnHandleWork(Intent intent);

        public virtual bool OnStopCurrentWork() => true;

        public static void EnqueueWork(Context context, Java.Lang.Class cls, int jobId, Intent work) => EnqueueWork(context, cls.Type, jobId, work);

        /// <summary>
        /// The jobId is ignored in this stub, which starts a plain service. AndroidX uses it to
        /// schedule the work as a job on Android 8 and later.
        /// </summary>
        public static void EnqueueWork(Context context, Type cls, int jobId, Intent work)
        {
            if (work == null)
            {
                throw new Java.Lang.IllegalArgumentException("work must not be null");
            }
            context.StartService(new Intent(work).SetClass(context, cls));
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            lock (gate)
            {
                pending++;
                last = last.ContinueWith(_ =>
                {
                    try
                    {
                        OnHandleWork(intent);
                    }
                    finally
                    {
                        bool done;
                        lock (gate)
                        {
                            done = --pending == 0;
                        }
                        if (done)
                        {
                            new Handler(Looper.MainLooper).Post(() =>
                            {
                                lock (gate)
                                {
                                    if (pending == 0)
                                    {
                                        StopSelf();
                                    }
                                }
                            });
                        }
                    }
                }, System.Threading.Tasks.TaskScheduler.Default);
            }
            return StartCommandResult.NotSticky;
        }
    }
}

namespace AndroidX.Core.Content
{
    /// <summary>Hands out content:// uris for files under the app's folders.</summary>
    [Register("androidx/core/content/FileProvider")]
    public class FileProvider : Java.Lang.Object
    {
        /// <summary>
        /// Here the uri is built from the raw absolute path. AndroidX maps the file onto the roots
        /// named in the provider's path XML and throws for a file outside them.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
            Android.Net.Uri.Parse("content://" + authority + file.AbsolutePath);

    }
}

