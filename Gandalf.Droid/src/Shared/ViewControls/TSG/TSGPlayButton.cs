/*
 * A custom-drawn play button: a stroked circle with a filled right-pointing triangle inside, both
 * in the dark theme's brand colour. The Paint objects are created once at construction. The Path
 * shapes are rebuilt in Layout from the view's final bounds and only drawn in OnDraw.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Gandalf.Droid.Extensions;

namespace Gandalf.Droid.Shared.ViewControls.TSG
{
    public class TSGPlayButton : View
    {
        private Path circleShape;
        private Path arrowShape;
        private Paint circleStroke;
        private Paint arrow;
        private Paint pressedState;

        public TSGPlayButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }

        public TSGPlayButton(Context context) : base(context)
        {
            Initialize();
        }

        public TSGPlayButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public TSGPlayButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        public TSGPlayButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }

        /// <summary>
        /// All three paints use the brand colour of the dark theme at full opacity.
        /// </summary>
        void Initialize()
        {
            circleStroke = new Paint();
            circleStroke.SetStyle(Paint.Style.Stroke);
            circleStroke.AntiAlias = true;
            circleStroke.Color = SharedThemeManager.DarkTheme.Brand.ToDroidColor(1);
            // The stroke is 2 dp, so at density 2 it is 4 px wide.
            circleStroke.StrokeWidth = 2 * Context.Resources.DisplayMetrics.Density;

            arrow = new Paint();
            arrow.SetStyle(Paint.Style.Fill);
            arrow.AntiAlias = true;
            arrow.Color = SharedThemeManager.DarkTheme.Brand.ToDroidColor(1);

            pressedState = new Paint();
            pressedState.SetStyle(Paint.Style.Fill);
            pressedState.AntiAlias = true;
            pressedState.Color = SharedThemeManager.DarkTheme.Brand.ToDroidColor(1);
        }

        /// <summary>
        /// The shapes depend on the final size, so they are rebuilt on every layout. OnDraw relies
        /// on this having run at least once, because both paths are null until then.
        /// </summary>
        public override void Layout(int l, int t, int r, int b)
        {
            base.Layout(l, t, r, b);
            circleShape = new Path();
            arrowShape = new Path();

            // The oval is inset by one stroke width at the left and top and by two at the right
            // and bottom. For a 64 px view with a 4 px stroke, the bounds are 4,4 to 56,56.
            circleShape.AddOval(circleStroke.StrokeWidth, circleStroke.StrokeWidth,
                r - l - 2 * circleStroke.StrokeWidth, b - t - 2 * circleStroke.StrokeWidth, Android.Graphics.Path.Direction.Cw);

            // The triangle is 14/32 of the width wide and 18/32 of the height tall. It is centred
            // vertically and placed two thirds of the spare width from the left, which shifts it
            // right of centre. For 64x64 this gives dx 28, dy 36, offset 14 and padding 24, so the
            // points are (24,14), (52,32) and (24,50).
            var dx = ((float)Width)*14/32;
            var dy = ((float)Height)*18/32;
            var offset = (Height - dy) / 2;
            var padding = (Width - dx)*2/3;
            // The tip sits halfway down the triangle at its right edge, so the arrow points right.
            arrowShape.MoveTo(padding, offset);
            arrowShape.LineTo(padding+dx, offset + dy/2);
            arrowShape.LineTo(padding, offset+dy);
            arrowShape.Close();
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            canvas.DrawPath(circleShape, circleStroke);
            canvas.DrawPath(arrowShape, arrow);
        }
    }
}
