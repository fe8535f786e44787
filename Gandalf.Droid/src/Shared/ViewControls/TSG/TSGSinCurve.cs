/*
 * A view that fills the area under one full sine period with half-transparent black, like a wave
 * across the bottom of the view. Amplitude and OffsetY give the wave height and the baseline
 * position as fractions of the view height. The first Amplitude assignment takes effect
 * immediately. Later changes are animated over one second by ObjectAnimator, which drives the
 * Java-exported get and set methods. Those setters store the value and request a redraw.
 */
using System;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Java.Interop;

namespace Gandalf.Droid.Shared.ViewControls.TSG
{
    public class TSGSinCurve : View
    {
        Paint fillPaint;
        Path path = new Android.Graphics.Path();

        /// <summary>
        /// Amplitude scales the wave relative to the gap between the baseline and the bottom edge.
        /// OffsetY places the baseline as a fraction of the height measured from the top.
        /// </summary>
        private float amplitude = 0.8f;
        private float offsety = 0.7f;
        /// <summary>
        /// Stays true until the first Amplitude assignment, and while it is true both setters apply
        /// values without animation.
        /// </summary>
        private bool initialAmplitude = true;

        public TSGSinCurve(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }
        public TSGSinCurve(Context context) : base(context)
        {
            Initialize();
        }

        public TSGSinCurve(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public TSGSinCurve(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        public TSGSinCurve(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }

        void Initialize()
        {
            fillPaint = new Paint();
            fillPaint.Color = Color.Black;
            fillPaint.Alpha = 128;
            fillPaint.SetStyle(Paint.Style.Fill);
        }

        public float Amplitude
        {
            get
            {
                return this.amplitude;
            }
            set
            {
                // A positive amplitude lifts the baseline to 70% of the height. Any other value
                // moves it to the bottom edge, where the fill has no area. The OffsetY change is
                // made before initialAmplitude is cleared, so on the first call it also applies
                // immediately.
                if (Math.Abs(this.amplitude -value)>float.Epsilon)
                {
                    if (value > 0) OffsetY = 0.7f;
                    else OffsetY = 1.0f;

                    if (initialAmplitude)
                    {
                        this.amplitude = value;
                        PostInvalidate();
                    }
                    else
                    {
                        // The name amplitude resolves to the exported getAmplitude and
                        // setAmplitude, so each animation frame goes through setAmplitude.
                        ObjectAnimator.OfFloat(this, "amplitude", value).
                            SetDuration(1000).Start();
                    }
                }
                // Cleared even when the value did not change, so any later change is animated.
                initialAmplitude = false;
            }
        }

        /// <summary>
        /// Exported so the Java-side ObjectAnimator can find these accessors by name.
        /// </summary>
        [Export]
        public float getAmplitude()
        {
            return this.amplitude;
        }

        [Export]
        public void setAmplitude(float amplitude)
        {
            this.amplitude = amplitude;
            this.PostInvalidate();
        }

        public float OffsetY
        {
            get { return offsety; }
            set
            {
                if (Math.Abs(this.offsety - value) > float.Epsilon)
                {
                    if (initialAmplitude)
                    {
                        this.offsety = value;
                        this.PostInvalidate();
                    }
                    else
                        ObjectAnimator.OfFloat(this, "offsetY", value).
                            SetDuration(1000).Start();
                }
            }
        }

        [Export]
        public float getOffsetY()
        {
            return this.offsety;
        }

        [Export]
        public void setOffsetY(float y)
        {
            this.offsety = y;
            this.PostInvalidate();
        }

        protected override void OnDraw(Canvas canvas)
        {
            var w = (float)this.Width;
            var h = (float)this.Height;
            // The curve is y = mid + A*(h-mid)*sin(2*pi*x/w), because sin(-t) = -sin(t) and (mid -
            // h) is negative. With h 100, OffsetY 0.7 and A 0.8, mid is 70 and the swing is 24 px:
            // y is 94 at a quarter of the width and 46 at three quarters. With OffsetY 1 the swing
            // is 0 and the line lies on the bottom edge.
            var mid = h * OffsetY;
            float step = 4.0f;

            path.Reset();
            path.MoveTo(0, mid);

            // Samples every 4 px. The last sample is below w, and the LineTo to (w, h) joins it to
            // the bottom-right corner.
            for (var x = 0.0f; x < w; x += step)
                path.LineTo(x, mid + Amplitude * (mid - h) * (float)Math.Sin(-2 * Math.PI * x / w));

            // Closing along the bottom edge makes the filled region everything between the curve
            // and the bottom of the view.
            path.LineTo(w, h);
            path.LineTo(0, h);
            path.Close();

            canvas.DrawPath(path, fillPaint);
        }
    }
}
