using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

namespace Gandalf.Droid.Shared.ViewControls.Connectivity
{
    /// <summary>
    /// Alert button on the connectivity screen: a clickable icon that pulses while it is shown,
    /// to draw attention to a connection problem.
    /// </summary>
    [Register("gandalf.droid.shared.viewcontrols.connectivity.AlertAnimButton")]
    public class AlertAnimButton : ImageButton
    {
        private const long PulseDuration = 800;

        public AlertAnimButton(Context context) : base(context) { }

        public AlertAnimButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public AlertAnimButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected AlertAnimButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            StartAnimation(new AlphaAnimation(1f, 0.3f)
            {
                Duration = PulseDuration,
                RepeatCount = Animation.Infinite,
                RepeatMode = RepeatMode.Reverse,
            });
        }

        private bool _stopable = true;

        /// <summary>Whether the pulse stops when the button leaves the window; a non-stopable alert keeps pulsing.</summary>
        public void Stopable(bool stopable)
        {
            _stopable = stopable;
        }

        protected override void OnDetachedFromWindow()
        {
            if (_stopable)
                ClearAnimation();
            base.OnDetachedFromWindow();
        }
    }
}
