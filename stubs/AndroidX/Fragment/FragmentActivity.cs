// Stand-in for AndroidX: androidx.fragment.app.FragmentActivity (hosts a FragmentManager that follows the activity's lifecycle).
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace AndroidX.Fragment.App
{
    [Register("androidx/fragment/app/FragmentActivity")]
    public class FragmentActivity : AndroidX.Activity.ComponentActivity
    {
        FragmentManager supportFragmentManager;

        public FragmentActivity() { }
        public FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public FragmentManager SupportFragmentManager => supportFragmentManager ??= new FragmentManager(this);

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SupportFragmentManager.MoveToState(Fragment.StateCreated);
        }

        protected override void OnStart()
        {
            base.OnStart();
            SupportFragmentManager.MoveToState(Fragment.StateViewCreated);
            SupportFragmentManager.ExecutePendingTransactions();
            SupportFragmentManager.MoveToState(Fragment.StateStarted);
        }

        // Fragments are resumed once the activity's own OnResume has run, as on Android.
        protected override void OnPostResume()
        {
            base.OnPostResume();
            SupportFragmentManager.MoveToState(Fragment.StateResumed);
        }

        protected override void OnPause()
        {
            SupportFragmentManager.MoveToState(Fragment.StateStarted);
            base.OnPause();
        }

        protected override void OnStop()
        {
            SupportFragmentManager.MoveToState(Fragment.StateViewCreated);
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            SupportFragmentManager.Destroy();
            base.OnDestroy();
        }

        public override void OnBackPressed()
        {
            if (SupportFragmentManager.HandleBackPressed())
            {
                return;
            }
            base.OnBackPressed();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Every added fragment gets every result here, whatever its request code. AndroidX
            // delivers a result only to the fragment that started the activity.
            SupportFragmentManager.DispatchActivityResult(requestCode, (int)resultCode, data);
        }

        public virtual void OnAttachFragment(Fragment fragment) { }

        Fragment permissionRequester;

        /// <summary>
        /// Only the latest requester is kept, so a result goes to whichever fragment asked last.
        /// AndroidX routes each result back by its request.
        /// </summary>
        internal void RequestPermissionsFromFragment(Fragment fragment, string[] permissions, int requestCode)
        {
            permissionRequester = fragment;
            RequestPermissions(permissions, requestCode);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            var requester = permissionRequester;
            permissionRequester = null;
            requester?.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
