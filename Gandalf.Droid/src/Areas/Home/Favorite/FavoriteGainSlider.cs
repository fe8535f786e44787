/*
 * Draws a fixed-size vertical gain track whose fill and indicator dot follow a bound level and
 * color. Every constructor runs Initialize, which converts sizes from dip to pixels, prepares both
 * paints and binds Level and StrokeColor to a SliderViewModel. OnDraw maps Level onto the track on
 * each draw and fills from the vertical center toward the dot.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using MvvmCross.Binding.BindingContext;
using Gandalf.Droid.Shared.ViewControls.Base;

namespace Gandalf.Droid.Areas.Home.Favorite
{
    public class FavoriteGainSlider : ViewBase
    {
        readonly Paint PaintProgress = new Paint();
        /// <summary>
        /// Draws both the track outline and the dot, and OnDraw replaces its Initialize color with
        /// StrokeColor.
        /// </summary>
        readonly Paint PaintBorder = new Paint();

        Color _strokeColor;
        private float _level = 0.0f;
        private int _borderWidth;
        private int _cornerRadius;

        public FavoriteGainSlider(Context context) : base(context)
        {
            Initialize();
        }

        public FavoriteGainSlider(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public FavoriteGainSlider(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        void Initialize()
        {
            _borderWidth = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip,  1, Context.Resources.DisplayMetrics);
            _cornerRadius = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 12, Context.Resources.DisplayMetrics);
            PaintBorder.AntiAlias = true;
            PaintBorder.SetStyle(Paint.Style.Stroke);
            PaintBorder.StrokeWidth = _borderWidth;
            PaintBorder.Color = Color.Black;

            PaintProgress.AntiAlias = true;
            PaintProgress.SetStyle(Paint.Style.Fill);
            PaintProgress.Color = Color.White;

            SetupBindings();
        }

        void SetupBindings()
        {
            var set = this.CreateBindingSet<FavoriteGainSlider, Gandalf.Home.SliderViewModel>();
            set.Bind().For(v => v.StrokeColor).To(m => m.StrokeColor);
            set.Bind().For(v => v.Level).To(m => m.Value);
            set.Apply();
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Reports 10 by 80 dip without consulting the parent's measure specs.
            SetMeasuredDimension(
                (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, Context.Resources.DisplayMetrics),
                (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 80, Context.Resources.DisplayMetrics)
            );
        }

        protected override void OnDraw(Canvas canvas)
        {
            canvas.Save();
            var indicatorLarge = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 5, Context.Resources.DisplayMetrics);
            var indicatorSmall = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 3, Context.Resources.DisplayMetrics);

            // The dot at the end of the previous draw left this paint in Fill style, and without
            // this reset the outline would be drawn filled.
            PaintBorder.SetStyle(Paint.Style.Stroke);

            // Maps Level 0..1 to -1..1 and scales it by half the usable track length. At density 1
            // and height 80, filled = 80 - 2 - 6 = 72. Level 0.75 gives diffX 0.5 and progressY
            // 18. Level 0 gives -36, which puts the dot at y 4, the track's top edge.
            var diffX = (2 * Level) - 1;
            var filled = (Height - _borderWidth * 2 - indicatorSmall*2);
            var progressY = diffX * filled / 2;
            var verticalCenter = (Bottom-Top) / 2;
            var horizontalCenter = (Right - Left) / 2;
            // With integer math, a width of 10, indicatorLarge 5 and a border of 1 give 5 - 2 + 1
            // = 4 and 5 + 2 - 1 = 6, so the track is 2 px wide and centered.
            var borderRectLeft = Width / 2 - indicatorLarge / 2 + _borderWidth;
            var borderRectRight = Width / 2 + indicatorLarge / 2 - _borderWidth;

            RectF rectLarge = new RectF(borderRectLeft, (Height - filled)/2, borderRectRight, (Height - filled) / 2 + filled);

            // At Level 0.5 progressY is zero and no fill is drawn. Below 0.5 the fill lies above
            // the center, because y grows downward.
            if (Math.Abs(progressY) > float.Epsilon)
            {
                // Min picks the upper edge: progressY -18 gives top 22 and bottom 40, and +18
                // gives top 40 and bottom 58.
                var top = verticalCenter + Math.Min(0, progressY);
                var bottom = Math.Abs(progressY) + top;
                var rectProgress = new RectF(borderRectLeft, top, borderRectRight, bottom);
                PaintProgress.Color = StrokeColor;

                canvas.DrawRoundRect(rectProgress, 0, 0, PaintProgress);
            }

            Path myPath = new Path();
            myPath.AddRoundRect(rectLarge, _cornerRadius, _cornerRadius, Android.Graphics.Path.Direction.Cw);

            PaintBorder.Color = StrokeColor;
            canvas.DrawPath(myPath, PaintBorder);

            var selectionY = verticalCenter+progressY;

            PaintBorder.SetStyle(Paint.Style.Fill);
            canvas.DrawCircle( horizontalCenter, selectionY, indicatorSmall, PaintBorder);
            canvas.Restore();
        }

        public float Level
        {
            get => _level;
            set => this.SetProperty(ref _level, value, null, "Level");
        }

        public Color StrokeColor
        {
            get => _strokeColor;
            set => this.SetProperty(ref _strokeColor, value, null, "StrokeColor");
        }
    }
}
