/*
 * A view that draws only a soft drop shadow cast onto chosen edges of its own area. It builds a
 * path of rectangles lying just outside the view's bounds and paints them with a shadow layer
 * shifted 4dp down and blurred over 5dp, so what reaches the view is the shadow spilling inward.
 * Three flags choose which edges are shaded, and OnDraw reads them on each draw.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Gandalf.Droid.Shared.Graphics
{
    [Register("DropShadow")]
    public class DropShadow: View
    {
        private readonly Paint Paint = new Paint();

        public bool IsLeftTopShadow { get; set; }

        public bool IsLeftTopRightShadow { get; set; }

        public bool IsTopRightShadow { get; set; }

        public DropShadow(Context context) : base(context)
        {
            Initialize();
        }

        public DropShadow(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public DropShadow(Context context, IAttributeSet attrs, int defStyle) :  base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Shadow layers on shapes other than text are not drawn under hardware acceleration on
            // older Android versions, so the view renders in software.
            SetLayerType(LayerType.Software, null);
            int offset = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 4, Context.Resources.DisplayMetrics);
            int radius = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 5, Context.Resources.DisplayMetrics);
            int opacity = 70;
            // The shadow is black at alpha 70 out of 255.
            Paint.SetShadowLayer(radius, 0, offset, new Color(0, 0, 0, opacity));
            
         
            Paint.AntiAlias = true;
        }

        protected override void OnDraw(Canvas canvas)
        {
            int clippingOffset = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 20, Context.Resources.DisplayMetrics);

            int horizontalClippingOffset = (int) TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, Context.Resources.DisplayMetrics);

            int verticalClippingOffset = (int) TypedValue.ApplyDimension(ComplexUnitType.Dip, 22, Context.Resources.DisplayMetrics);

            // This strip lies above the view's top edge, with y running from -20dp to 0, and it
            // stretches past both sides.
            Rect rightShadow = new Rect(-horizontalClippingOffset, -clippingOffset, Width + verticalClippingOffset, 0);
            // Despite its name this rectangle runs along the right edge, beyond Width.
            Rect topShadow = new Rect(Width, -clippingOffset, Width + horizontalClippingOffset, Height + verticalClippingOffset);
            Rect leftShadow = new Rect(-horizontalClippingOffset, -clippingOffset, 0, Height + verticalClippingOffset);

            Path rectangle = new Path();

            // The flags are checked in this order and only the first one that is set is used; with
            // none set, only the strip above the top edge is drawn.
            if (IsLeftTopShadow)
            {
                rectangle.AddRect(new RectF(leftShadow), Path.Direction.Cw);
                rectangle.AddRect(new RectF(rightShadow), Path.Direction.Cw);
            }

            else if (IsLeftTopRightShadow)
            {
                rectangle.AddRect(new RectF(leftShadow), Path.Direction.Cw);
                rectangle.AddRect(new RectF(rightShadow), Path.Direction.Cw);
                rectangle.AddRect(new RectF(topShadow), Path.Direction.Cw);
            }

            else if (IsTopRightShadow)
            {
                rectangle.AddRect(new RectF(rightShadow), Path.Direction.Cw);
                rectangle.AddRect(new RectF(topShadow), Path.Direction.Cw);
            }

            else
            {
                rectangle.AddRect(new RectF(rightShadow), Path.Direction.Cw);
            }

            canvas.DrawPath(rectangle, Paint);
        }
    }
}
