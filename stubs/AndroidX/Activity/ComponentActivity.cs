// Stand-in for AndroidX: androidx.activity.ComponentActivity (an Activity that is a lifecycle owner).
using System;
using Android.OS;
using Android.Runtime;
using AndroidX.Lifecycle;

namespace AndroidX.Activity
{
    [Register("androidx/activity/ComponentActivity")]
    public class ComponentActivity : Android.App.Activity, ILifecycleOwner
    {
        readonly LifecycleRegistry lifecycle;

        public ComponentActivity() { lifecycle = new LifecycleRegistry(this); }
        public ComponentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { lifecycle = new LifecycleRegistry(this); }

        public global::AndroidX.Lifecycle.Lifecycle Lifecycle => lifecycle;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            lifecycle.HandleLifecycleEvent(global::AndroidX.Lifecycle.Lifecycle.Event.OnCreateEvent);
        }

        protected override void OnStart()
        {
            base.OnStart();
            lifecycle.HandleLifecycleEvent(global::AndroidX.Lifecycle.Lifecycle.Event.OnStartEvent);
            // Only activities built on this stub report to ProcessLifecycleOwner, unlike AndroidX,
            // where ProcessLifecycleOwner follows every activity of the process through activity
            // lifecycle callbacks.
            ProcessLifecycleOwner.ActivityStarted();
        }

        protected override void OnResume()
        {
            base.OnResume();
            lifecycle.HandleLifecycleEvent(global::AndroidX.Lifecycle.Lifecycle.Event.OnResumeEvent);
            ProcessLifecycleOwner.ActivityResumed();
        }

        protected override void OnPause()
        {
            lifecycle.HandleLifecycleEvent(global::AndroidX.Lifecycle.Lifecycle.Event.OnPauseEvent);
            ProcessLifecycleOwner.ActivityPaused();
            base.OnPause();
        }

        protected override void OnStop()
        {
            lifecycle.HandleLifecycleEvent(global::AndroidX.Lifecycle.Lifecycle.Event.OnStopEvent);
            ProcessLifecycleOwner.ActivityStopped();
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            lifecycle.HandleLifecycleEvent(global::AndroidX.Lifecycle.Lifecycle.Event.OnDestroyEvent);
            base.OnDestroy();
        }
    }
}
