/*
 * Draws a small centred indicator made of two concentric circles in the theme's slider-track
 * colour: a stroked outer ring and a filled inner dot. Initialize prepares the paints once. Layout
 * rebuilds both circle paths from the view's new width and height, and OnDraw paints them, so the
 * paths must be built by a layout pass before the first draw.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Gandalf.Droid.Extensions;
using View = Android.Views.View;

namespace Gandalf.Droid.Shared.ViewControls.TSG
{
    public class TSGDefaultIndicator : View
    {
        /// <summary>
        /// Despite its name, this path holds the filled inner circle built in Layout.
        /// </summary>
        private Path arrowShape;
        private Paint arrow;

        private Path circleShape;

        private Paint circleStroke;
        private Paint pressedState;


        public TSGDefaultIndicator(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }

        public TSGDefaultIndicator(Context context) : base(context)
        {
            Initialize();
        }

        public TSGDefaultIndicator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public TSGDefaultIndicator(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
            Initialize();
        }

        public TSGDefaultIndicator(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(
            context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }

        private void Initialize()
        {
            circleStroke = new Paint();
            circleStroke.SetStyle(Paint.Style.Stroke);
            circleStroke.AntiAlias = true;
            circleStroke.Color = SharedThemeManager.DarkTheme.SliderTrack.ToDroidColor();
            // The ring is one density-independent unit wide.
            circleStroke.StrokeWidth = 1 * Context.Resources.DisplayMetrics.Density;


            arrow = new Paint();
            arrow.SetStyle(Paint.Style.Fill);
            arrow.AntiAlias = true;
            arrow.Color = SharedThemeManager.DarkTheme.SliderTrack.ToDroidColor();
        }

        /// <summary>
        /// Rebuilds both paths on every layout, so the circles follow the current size. Their size
        /// depends only on the width, and the height is used only for vertical centring.
        /// </summary>
        public override void Layout(int l, int t, int r, int b)
        {
            base.Layout(l, t, r, b);

            var width = r - l;
            var height = b - t;


            circleShape = new Path();
            arrowShape = new Path();

            // Integer division happens before the result becomes a float. Each value is then used
            // as the full span of an oval, that is, its diameter. Example: width 60 and height 40
            // give outer 10, an oval from x 25 to 35 and y 15 to 25, and inner 6, from x 27 to 33.
            float outerRadius = width / 6;
            float innerRadius = width / 10;
            circleShape.AddOval((width - outerRadius) / 2, (height - outerRadius) / 2, (width + outerRadius) / 2,
                (height + outerRadius) / 2, Path.Direction.Cw);
            arrowShape.AddOval((width - innerRadius) / 2, (height - innerRadius) / 2, (width + innerRadius) / 2,
                (height + innerRadius) / 2, Path.Direction.Cw);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            // The ring is drawn first and the filled dot second, so the dot sits on top.
            canvas.DrawPath(circleShape, circleStroke);

            canvas.DrawPath(arrowShape, arrow);
        }
    }
}
