/*
 * Draws the backdrop of a gain curve: a smooth spline through the Values array, filled underneath
 * with a vertical gradient and stroked on top, over vertical track lines at each point and a
 * dashed centre line. The density constructor sets up the paints that don't depend on size. Draw
 * builds the gradient paint, the dashed-line bitmap and the stroke colour lazily whenever paint is
 * null. The enabled and padding setters, and SetBounds, null paint on a real change, so the next
 * Draw rebuilds them.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Gandalf.Droid.Extensions;

namespace Gandalf.Droid.Shared.ViewControls.GainControl
{
    public class GainBackground : Drawable
    {
        #region Graphics
        /// <summary>
        /// Null means the size-dependent graphics are stale, and Draw rebuilds them before use.
        /// </summary>
        private Paint paint;
        private Paint stroke = new Paint();
        private Paint centerLine = new Paint();
        private Paint trackLine = new Paint();
        private Path clipPath = new Path();
        private Path strokePath = new Path();
        private float padding;
        private float paddingTop;
        private float paddingBottom;
        /// <summary>
        /// Stored as given, not copied; each value maps linearly to height, with 0 at the top of
        /// the padded area and 1 at the bottom.
        /// </summary>
        private float[] values;
        private bool enabled = true;

        private Bitmap dashedLine;
        #endregion

        public GainBackground(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Density converts stroke widths from dp to pixels: at density 2 the centre line is 2 px
        /// and the track and curve strokes are 4 px.
        /// </summary>
        public GainBackground(float density)
        {
            Initialize(density);
        }

        private void Initialize(float density)
        {
            centerLine.StrokeWidth = 1 * density;
            centerLine.SetStyle(Paint.Style.Stroke);
            centerLine.Color = SharedThemeManager.DarkTheme.SliderTrack.ToDroidColor();

            trackLine.StrokeWidth = 2 * density;
            trackLine.SetStyle(Paint.Style.Stroke);
            trackLine.StrokeCap = Paint.Cap.Round;
            trackLine.Color = SharedThemeManager.DarkTheme.SliderTrack.ToDroidColor();

            stroke.StrokeWidth = 2 * density;
            stroke.SetStyle(Paint.Style.Stroke);
            stroke.AntiAlias = true;
        }

        private void CreateGradientPaintAndGraphics()
        {
            paint = new Paint();

            var h = Bounds.Height();
            paint.SetStyle(Paint.Style.Fill);
            // The gradient runs from the top to the bottom of the track area, fading from the
            // brand colour (the track colour when disabled) to transparent; Clamp holds the end
            // colours beyond that range.
            paint.SetShader(new LinearGradient(0, paddingTop, 0, h - paddingBottom, enabled ? SharedThemeManager.DarkTheme.Brand.ToDroidColor() : SharedThemeManager.DarkTheme.SliderTrack.ToDroidColor(), Android.Graphics.Color.Transparent, Shader.TileMode.Clamp));

            // The bitmap is as wide as the bounds and as tall as the centre line stroke, rounded
            // to nearest, so a 2 px stroke gives a height of 2.
            dashedLine = Bitmap.CreateBitmap(Bounds.Width(), (int)(0.5f + centerLine.StrokeWidth), Bitmap.Config.Argb8888);
            var c = new Canvas(dashedLine);
            // Starting at minus half the leftover of width modulo 10 centres the 10 px pattern:
            // for width 205, 205 % 10 = 5, halved to 2 by integer division, so segments start at
            // -2, 8, 18 and so on.
            for (int x = -(Bounds.Width() % 10) / 2; x < Bounds.Width(); x += 10)
            {
                c.DrawLine(x, Bounds.CenterY(), x + 2, 0, centerLine);
            }

            stroke.Color = enabled ? SharedThemeManager.DarkTheme.ElementContrast.ToDroidColor() : SharedThemeManager.DarkTheme.SliderTrack.ToDroidColor();
        }

        public bool Enabled
        {
            get => enabled;
            set
            {
                if (value != enabled)
                {
                    enabled = value;
                    
                    paint = null;
                    InvalidateSelf();
                }
            }
        }

        public float Padding
        {
            get => padding;
            set
            {
                // Changes smaller than float.Epsilon are ignored, so only a real change forces
                // regeneration.
                if (Math.Abs(padding - value) > float.Epsilon)
                {
                    paint = null;
                    padding = value;
                    InvalidateSelf();
                }
            }
        }

        public float PaddingTop
        {
            get => paddingTop;
            set
            {
                if (Math.Abs(paddingTop - value) > float.Epsilon)
                {
                    paint = null;
                    paddingTop = value;
                    InvalidateSelf();
                }
            }
        }

        public float PaddingBottom
        {
            get => paddingBottom;
            set
            {
                if (Math.Abs(paddingBottom - value) > float.Epsilon)
                {
                    paint = null;
                    paddingBottom = value;
                    InvalidateSelf();
                }
            }
        }

        public float[] Values
        {
            get => values;
            set
            {
                // There is no equality check, so assigning even the same array redraws, which is
                // how in-place edits to the array get shown.
                values = value;
                InvalidateSelf();
            }
        }

        public override void Draw(Canvas canvas)
        {
            //dont draw here if values are not set
            if (values == null || values.Length == 0)
            {
                return;
            }

            if (paint == null)
            {
                CreateGradientPaintAndGraphics();
            }

            canvas.Save();

            clipPath.Rewind();
            strokePath.Rewind();

            //draw spline through points
            var h = Bounds.Height() - paddingTop - paddingBottom;
            var w = Bounds.Width();

            // Horizontal layout works in fractions of the width: with width 200, Padding 20 and
            // five values, xd = 0.1 and xs = 0.8 / 4 = 0.2, so the points sit at x = 20, 60, 100,
            // 140, 180.
            var xd = padding / w;
            var xs = (1 - 2 * xd) / (values.Length - 1); //start at xd% .. till (100-xd)%
            //and first and last are placed xd away from the edge
            float ctrl = w * xs * 0.5f;

            for (int i = 0; i < values.Length; ++i)
            {
                float x = (xd + i * xs) * w;
                // Track lines are drawn before the clip is applied, so they stay full height
                // whatever the curve does.
                canvas.DrawLine(x, paddingTop, x, Bounds.Height() - paddingBottom, trackLine);

                if (i == 0)
                {
                    // Invert cancels the leading 1 -, so y = paddingTop + value * h; with
                    // paddingTop 10, h 100 and value 0.25, y = 35. The path starts off-screen to
                    // the left, so no stroke end shows at the left edge.
                    clipPath.MoveTo(-w * xd, paddingTop + (1 - Invert(values[i])) * h);
                    clipPath.LineTo(x, paddingTop + (1 - Invert(values[i])) * h);
                }
                else
                {
                    clipPath.CubicTo(x - xs * w + ctrl, paddingTop + (1 - Invert(values[i - 1])) * h, x - ctrl, paddingTop + (1 - Invert(values[i])) * h, x, paddingTop + (1 - Invert(values[i])) * h);
                }
            }

            //for the outer line stroke, we want it to only stroke on the lower half (where padding doesnt exist)..
            //effectively removing the stroke of the topmost line (if any)
            clipPath.LineTo(w * 1.1f, paddingTop + (1 - Invert((values[values.Length - 1]))) * h);

            // The stroke path copies only the open curve, before the downward sides are added, so
            // the sides and bottom of the fill are never stroked.
            strokePath.AddPath(clipPath);

            // h + paddingTop equals the bounds height minus paddingBottom, which is the bottom of
            // the track area.
            clipPath.LineTo(w * 1.1f, h + paddingTop);
            clipPath.LineTo(-w * 0.1f, h + paddingTop);

            clipPath.Close();

            // Drawn before clipping, so the dashed line appears in full, vertically centred in the
            // track area.
            canvas.DrawBitmap(dashedLine, 0, paddingTop + (h - dashedLine.Height) / 2, null);

            canvas.ClipPath(clipPath);
            // Filling the whole bounds through the clip leaves the gradient only beneath the
            // curve.
            canvas.DrawRect(Bounds, paint);

            canvas.Restore();

            // Drawn after Restore, so the clip doesn't cut the curve stroke.
            canvas.DrawPath(strokePath, stroke);
        }

        private float Invert(float v)
        {
            return 1 - v;
        }

        public override int Opacity => 1;

        public override void SetAlpha(int alpha)
        {
        }

        public override void SetColorFilter(ColorFilter colorFilter)
        {
        }

        public override void SetBounds(int left, int top, int right, int bottom)
        {
            base.SetBounds(left, top, right, bottom);
            // Both the gradient and the dashed bitmap depend on the bounds size.
            paint = null; //force regeneration
        }
    }
}
