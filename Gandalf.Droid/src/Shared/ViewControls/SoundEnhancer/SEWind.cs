/*
 * Draws an animated wind pattern: rows of wavy polylines across a square, scaled area that can be
 * rotated and shifted. The wave amplitude shrinks as the model's value rises. Layout sizes the
 * drawing area and the reusable point buffer. DrawAnimation fills that buffer row by row from two
 * layered sine terms, one of which advances with animation time. Sizes set in Initialize use the
 * display density.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Gandalf.Droid.Extensions;
using Gandalf.Views.SoundEnhancer;
using System;

namespace Gandalf.Droid.Shared.ViewControls.SoundEnhancer
{
    public class SEWind : SEAnimation<WindModel>
    {
        public SEWind(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }

        public SEWind(Context context) : base(context)
        {
            Initialize();
        }
        public SEWind(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public SEWind(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        public SEWind(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }
        private void Initialize()
        {
            dpi = Resources.DisplayMetrics.Density;

            strokePaint = new Paint();
            strokePaint.Color = SharedThemeManager.DarkTheme.Brand.ToDroidColor(1f);
            strokePaint.SetStyle(Paint.Style.Stroke);
            strokePaint.AntiAlias = false;
            strokePaint.StrokeWidth = Model.StrokeWidth * 1.5f * dpi;

            // Horizontal sample step is 15 dp and vertical sample step 3.75 dp. Rows are drawn 11
            // dp apart by the canvas translation in DrawAnimation, separately from inc_y.
            inc_x = 15 * dpi;
            inc_y = 3.75f * dpi;
        }

        private Paint strokePaint;
        private float[] points;
        float inc_x;
        float inc_y;
        float canvasWidth;
        float canvasHeight;
        float width;
        float height;
        float dpi;

        public override void Layout(int l, int t, int r, int b)
        {
            base.Layout(l, t, r, b);

            canvasWidth = Width;
            canvasHeight = Width;

            width = canvasWidth * Model.Scale;
            height = canvasHeight * Model.Scale;

            // Holds four floats per line segment. Example: a 300 px width at density 2 gives inc_x
            // 30 px and ceil(10) = 10, so 40 floats. A row samples x = 0 to 270, ten points and
            // nine segments, so it fits.
            points = new float[4 * (int)Math.Ceiling(width / inc_x)];
        }

        internal override string ModelJsonResourceName
        {
            get
            {
                return "Gandalf.Resources.wind.json";
            }
        }

        internal override void DrawAnimation(Canvas canvas)
        {
            float animTime = (float)((Time % (int)Model.Time) / Model.Time);

            canvas.Save();

            // Centres the scaled area, rotates it about its own centre by Model.Rotation degrees,
            // then shifts it by fractions of its size.
            canvas.Translate((canvasWidth - width) / 2, (canvasHeight - height) / 2);
            canvas.Translate(width / 2, height / 2);
            canvas.Rotate((float)Model.Rotation);
            canvas.Translate(-width / 2, -height / 2);

            canvas.Translate(width * Model.TranslateX, height * Model.TranslateY);

            // Base amplitude: Value 0 gives 140 and Value 1 gives 10, so higher values flatten the
            // waves.
            float heightLoc = 140 - 130 * Model.Value;


            float y = 0;

            float lastX = 0;
            float lastY = 0;

            // Runs ceil(height / inc_y) rows. vertRatio grows from 0, so the first row is flat and
            // the amplitude increases with each row.
            while (y < height)
            {
                float vertRatio = y / height;
                // Translations accumulate across rows, so each row is drawn 11 dp below the
                // previous one, and the sine values are offsets from that row's baseline.
                canvas.Translate(0, 11 * dpi);
                float x = 0;

                int cnt = 0;

                while (x < width)
                {
                    float horzRatio = x / width;

                    float sine = (float)(vertRatio * heightLoc * Math.Sin(vertRatio * Model.WaveVertical * Math.PI + (1.0f - horzRatio) * Model.WaveHorizontal * Math.PI));
                    // This factor oscillates with animTime and is offset per row by
                    // TranslationEffect, so the rows sway out of phase.
                    sine = (float)(sine * Math.Sin(animTime * Model.WaveTranslateCount * Math.PI + vertRatio * Model.TranslationEffect * Math.PI)) * dpi;

                    // A segment starts only from the second sample, so lastX and lastY left over
                    // from the previous row are never joined to this row's first point.
                    if (x > 0)
                    {
                        points[cnt++] = lastX;
                        points[cnt++] = lastY;
                        points[cnt++] = x;
                        points[cnt++] = sine;
                    }

                    lastX = x;
                    lastY = sine;

                    x += inc_x;
                }
                // cnt counts only the floats written for this row, so only this row's segments are
                // drawn.
                canvas.DrawLines(points, 0, cnt, strokePaint);
                y += inc_y;

            }

            canvas.Restore();
        }
    }
}
