/*
 * Draws a stroked circle around a bound icon image. The measure pass makes the view a square whose
 * side is the image's larger dimension plus four border widths. The draw pass centres the ring in
 * that square and strokes it in LineColor. Bindings set the image source through an animation
 * converter and tint it with the view model's current colour.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Gandalf.Droid.Cross.Converters;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels.Common;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Areas.Personal.ROS.CellViews
{
    public class CircleIcon : ImageBase<CircleIcon, IconViewModel>
    {
        /// <summary>
        /// Read on every draw to set the ring's stroke colour.
        /// </summary>
        public PelnoDor LineColor { get; set; }

        private int _borderWidth;
        private int _width;
        private int _height;
        private int _diameter;

        private readonly Paint CirclePaint = new Paint();


        public CircleIcon(Context context) : base(context)
        {
            Initialize();
        }


        public CircleIcon(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }


        public CircleIcon(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }


        private void Initialize()
        {
            // Center keeps the image at its own size in the middle of the enlarged square, leaving
            // room for the ring around it.
            SetScaleType(ScaleType.Center);

            _borderWidth = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 2f, Context.Resources.DisplayMetrics);

            CirclePaint.AntiAlias = true;
            CirclePaint.StrokeWidth = _borderWidth;
            CirclePaint.SetStyle(Paint.Style.Stroke);
            // This red is only a starting value, because OnDraw replaces the colour from LineColor
            // each time it draws.
            CirclePaint.Color = Color.Red;
        }


        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            // An image measured at 40x30 px with a 4 px border (2 dp at density 2) gives a
            // diameter of 40 + 16 = 56 px, and that becomes both the width and the height.
            _diameter = System.Math.Max(MeasuredHeight, MeasuredWidth) + _borderWidth * 4;
            _height = _width = _diameter;

            SetMeasuredDimension(_height, _width);
        }


        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            // After OnMeasure the measured size is the diameter, so the centre is diameter / 2 on
            // both axes, for example 28 for a 56 px view.
            var mx = System.Math.Max(MeasuredHeight, MeasuredWidth) / 2;
            var my = mx;
            // The radius is pulled in by half the stroke width so that the stroke, which is
            // centred on the radius, ends at the view's edge: radius 28 - 2 = 26 gives a 4 px
            // stroke covering 24 to 28.
            var radius = _diameter / 2 - (_borderWidth / 2);

            CirclePaint.Color = LineColor.ToDroidColor(1f);
            canvas.DrawCircle(mx, my, radius, CirclePaint);
        }


        /// <summary>
        /// The image source passes through DroidAnimateUnselectedValueConverter, and the tint
        /// follows CurrentColor.
        /// </summary>
        protected override void OnPrepareControl(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<CircleIcon, IconViewModel> set)
        {
            set.Bind(this).For("ImageSrc").To(vm => vm.IconName).WithConversion<DroidAnimateUnselectedValueConverter>();
            set.Bind(this).For("Tint").To(vm => vm.CurrentColor);


        }
    }
}
