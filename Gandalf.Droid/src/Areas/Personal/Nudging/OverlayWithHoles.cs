/*
 * Coach-mark overlay view that fills itself with a semi-transparent colour and then punches fully
 * transparent rectangular holes at the regions given through SetHoles.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Gandalf.Droid.Extensions;

namespace Gandalf.Droid.Areas.Personal.Nudging 
{
    public class OverlayWithHoles : View
    {
        RectF[] holeRects;
        Paint paint;

        public OverlayWithHoles(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            paint = new Paint
            {
                AntiAlias = true,
                Color = ContextCompatHelper.GetColorObject(Context, Resource.Color.coachMarksBackgroundColor)
            };
            paint.SetStyle(Paint.Style.Fill);
            // The 0.7 alpha applies to the whole view, so the fill stays see-through outside the
            // holes.
            Alpha = 0.7f;
        }

        public void SetHoles(RectF[] rect)
        {
            holeRects = rect;
            // The array is kept by reference and a redraw is posted, so it can be called off the
            // UI thread.
            PostInvalidate();
        }

        public override void Draw(Canvas canvas)
        {
            // Src writes the colour over whatever is beneath; Clear then erases each hole
            // rectangle to full transparency.
            paint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.Src));
            canvas.DrawPaint(paint);
            if (holeRects?.Length > 0)
            {
                paint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.Clear));
                for (var i = 0; i < holeRects.Length; i++)
                {
                    canvas.DrawRect(holeRects[i], paint);
                }
            }
        }
    }
}
