/*
 * A click listener that runs its action at most once per 500 ms of elapsed time since boot.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Java.Lang;
using Boolean = System.Boolean;
using Object = Java.Lang.Object;

namespace Gandalf.Droid.Extensions.Wrappers
{
    public class ClickActionListenerWrapper : Object, View.IOnClickListener
    {
        private const long debounceTimeInMiliseconds = 500;

        private readonly Action _onClick;

        private long _lastClickTime;

        public ClickActionListenerWrapper(Action onClick)
        {
            _onClick = onClick;
        }

        public ClickActionListenerWrapper(nint handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public void OnClick(View v)
        {
            // Ignored clicks don't restart the window. Clicks at 10,000, 10,300 and 10,600 ms run
            // the action at 10,000 and 10,600.
            if (SystemClock.ElapsedRealtime() - _lastClickTime < debounceTimeInMiliseconds)
            {
                return;
            }

            _lastClickTime = SystemClock.ElapsedRealtime();
            _onClick();
        }
    }
}
