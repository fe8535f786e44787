/*
 * Paints a slider's background: a thin rounded track, one small dot per step spaced evenly along
 * it, and an outlined ring around a default step. The track is inset by half the thumb size at
 * each end, so the first and last dots sit under the thumb's centre at the extremes. Each property
 * setter invalidates only when its value actually changes. Draw rebuilds its reusable paths from
 * the current bounds on every call.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Gandalf.Droid.Extensions;

namespace Gandalf.Droid.Shared.ViewControls.SliderControl
{
    public class SliderBackgroundDrawable : Drawable
    {
        /// <summary>
        /// These constants are in density-independent units and are multiplied by the density in
        /// Draw. The two dot constants are halved there, so they act as diameters.
        /// </summary>
        private const float TrackWidth = 2f;
        private const float DotRadius = 5f;
        private const float DefaultDotRadius = 10f;
        
        /// <summary>
        /// Unlike the constants, thumbSize is used as given, in pixels, with no density scaling.
        /// </summary>
        private float thumbSize;
        private Paint paint;
        private float dpi;
        private int numberOfSteps = 5;
        private int defaultStep = 4;

        Path path = new Path();
        Path defaultPath = new Path();

        Path clipPath = new Path();

        public SliderBackgroundDrawable(global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            // Falls back to a density of 1, so sizes are drawn in raw pixels when the object is
            // created from the Java side.
            dpi = 1.0f;
            Initialize();
        }

        public SliderBackgroundDrawable(float density)
        {
            this.dpi = density;
            Initialize();
        }

        private void Initialize()
        {
            paint = new Paint();
            // One paint is shared by the track, the dots and the default ring, and Draw switches
            // its style between fill and stroke.
            paint.Color = SharedThemeManager.DarkTheme.Divider.ToDroidColor(1f);
        }

        public int Steps
        {
            get
            {
                return numberOfSteps;
            }
            set
            {
                if (numberOfSteps != value)
                {
                    numberOfSteps = value;
                    InvalidateSelf();
                }
            }
        }

        public float ThumbSize
        {
            get
            {
                return thumbSize;
            }
            set
            {
                if (thumbSize != value)
                {
                    thumbSize = value;
                    InvalidateSelf();
                }
            }
        }

        public int DefaultStep
        {
            get
            {
                return defaultStep;
            }
            set
            {
                if (defaultStep != value)
                {
                    defaultStep = value;
                    InvalidateSelf();
                }
            }
        }

        public Color Color
        {
            get
            {
                return paint.Color;
            }
            set
            {
                if (paint.Color != value)
                {
                    paint.Color = value;
                    InvalidateSelf();
                }
            }
        }

        public override int Opacity => 1;

        public override void Draw(Canvas canvas)
        {
            float w = dpi * TrackWidth;
            float thumbRadius = thumbSize / 2;
            float width = this.Bounds.Width();
            float height = this.Bounds.Height();
            float dotRadius = DotRadius * dpi * 0.5f;
            // This is the travel between the two extreme thumb centres. Example: width 300 and
            // thumbSize 40 give offset 260, and with 5 steps the dots land at x = 20, 85, 150, 215
            // and 280.
            float offset = width - thumbSize;

            path.Rewind();
            // The track band is w tall, centred vertically, with fully rounded ends of radius w/2.
            path.AddRoundRect(thumbRadius, (height - w) / 2, (width - thumbRadius), (height + w) / 2, w / 2, w / 2, Path.Direction.Cw);

            // A single step would make the spacing below divide by zero, so no dots are drawn in
            // that case.
            if(numberOfSteps > 1)
            {
                for (int i = 0; i < numberOfSteps; i++)
                {
                    float x = i / (float)(numberOfSteps - 1) * offset + thumbRadius;

                    path.AddOval(x - dotRadius, height / 2 - dotRadius, x + dotRadius, height / 2 + dotRadius, Path.Direction.Cw);
                }
            }

            paint.SetStyle(Paint.Style.Fill);
            canvas.DrawPath(path, paint);

            // A default step outside the range, such as -1, skips the ring entirely.
            if (defaultStep >= 0 && defaultStep < numberOfSteps)
            {
                defaultPath.Rewind();

                float defaultDotRadius = DefaultDotRadius * dpi * 0.5f;
                // Uses the same spacing formula as the dots, so the ring is centred on the default
                // step's dot.
                float x = defaultStep / (float)(numberOfSteps - 1) * offset + thumbRadius;


                defaultPath.AddOval(x - defaultDotRadius, height / 2 - defaultDotRadius, x + defaultDotRadius, height / 2 + defaultDotRadius, Path.Direction.Cw);


                paint.SetStyle(Paint.Style.Stroke);
                paint.StrokeWidth = dpi;
                paint.AntiAlias = true;

                canvas.Save();

                clipPath.Reset();
                clipPath.AddRect(0, 0, width, height, Path.Direction.Cw);

                // The clip band is 2 dp taller than the track, 1 dp on each side, which leaves a
                // gap between the track and the ring.
                w = w + 2 * dpi;

                // This band is added counter-clockwise inside the clockwise full-bounds rectangle.
                // With the default winding fill the band becomes a hole, so the ring is not drawn
                // across the track.
                clipPath.AddRoundRect(thumbRadius, (height - w) / 2, (width - thumbRadius), (height + w) / 2, w / 2, w / 2, Path.Direction.Ccw);

                canvas.ClipPath(clipPath);
                canvas.DrawPath(defaultPath, paint);

                // Restoring removes the clip. The paint keeps its stroke style, and the next Draw
                // sets it back to fill before drawing the track.
                canvas.Restore();
            }
        }

        public override void SetAlpha(int alpha)
        {
        }

        public override void SetColorFilter(ColorFilter colorFilter)
        {
        }
    }
}
