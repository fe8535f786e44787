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
    /// <summary>A service whose work items are handed to OnHandleWork one at a time, off the main thread.</summary>
    [Register("androidx/core/app/JobIntentService")]
    public abstract class JobIntentService : Service
    {
        static readonly Dictionary<Type, JobIntentService> services = new Dictionary<Type, JobIntentService>();
        static readonly object gate = new object();

        protected JobIntentService() { }
        protected JobIntentService(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override IBinder OnBind(Intent intent) => null;

        protected abstract void OnHandleWork(Intent intent);

        public virtual bool OnStopCurrentWork() => true;
        public bool IsStopped { get; private set; }

        public static void EnqueueWork(Context context, Java.Lang.Class cls, int jobId, Intent work) => EnqueueWork(context, cls.Type, work);

        public static void EnqueueWork(Context context, Type serviceType, int jobId, Intent work) => EnqueueWork(context, serviceType, work);

        static void EnqueueWork(Context context, Type serviceType, Intent work)
        {
            if (work == null)
            {
                throw new Java.Lang.IllegalArgumentException("work must not be null");
            }
            JobIntentService service;
            lock (gate)
            {
                if (!services.TryGetValue(serviceType, out service))
                {
                    service = (JobIntentService)Activator.CreateInstance(serviceType);
                    service.AttachBaseContext(context.ApplicationContext ?? context);
                    service.OnCreate();
                    services[serviceType] = service;
                }
            }
            service.Run(work);
        }

        readonly object workGate = new object();
        System.Threading.Tasks.Task last = System.Threading.Tasks.Task.CompletedTask;

        void Run(Intent work)
        {
            lock (workGate)
            {
                last = last.ContinueWith(_ => OnHandleWork(work), System.Threading.Tasks.TaskScheduler.Default);
            }
        }
    }
}

namespace AndroidX.Core.Content
{
    /// <summary>Hands out content:// uris for files under the app's folders.</summary>
    [Register("androidx/core/content/FileProvider")]
    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
            Android.Net.Uri.Parse("content://" + authority + file.AbsolutePath);

    }
}

