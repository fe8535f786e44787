/*
 * Strokes a rounded-rectangle border along the drawable's bounds, with no fill. BorderWidth and
 * BorderColor are stored directly on the single Paint, and CornerRadius is read at each draw. None
 * of these setters requests a redraw.
 */
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Gandalf.Droid.Shared.Graphics.Drawables
{
    public class RoundBorderDrawable : Drawable
    {
        /// <summary>
        /// Both objects are reused on every draw instead of being allocated per call.
        /// </summary>
        private readonly Paint BorderPaint = new Paint();
        private readonly RectF BorderRect = new RectF();

        public RoundBorderDrawable()
        {
            BorderPaint.SetStyle(Paint.Style.Stroke);
            BorderPaint.AntiAlias = true;
        }

        public override void Draw(Canvas canvas)
        {
            // Copied from Bounds on each draw so a change of bounds is picked up. Because the
            // stroke is centred on this rectangle, half of BorderWidth falls outside the bounds.
            BorderRect.Left = Bounds.Left;
            BorderRect.Top = Bounds.Top;
            BorderRect.Right = Bounds.Right;
            BorderRect.Bottom = Bounds.Bottom;
            canvas.DrawRoundRect(BorderRect, CornerRadius, CornerRadius, BorderPaint);
        }

        public float BorderWidth
        {
            get
            {
                return BorderPaint.StrokeWidth;
            }

            set
            {
                BorderPaint.StrokeWidth = value;
            }
        }

        public Color BorderColor
        {
            get
            {
                return BorderPaint.Color;
            }

            set
            {
                BorderPaint.Color = value;
            }
        }

        /// <summary>
        /// Defaults to 0, which gives square corners.
        /// </summary>
        public float CornerRadius { get; set; }

        public override int Opacity
        {
            get
            {
                return (int)Format.Rgba8888;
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
