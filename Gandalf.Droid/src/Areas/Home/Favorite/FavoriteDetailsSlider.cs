/*
 * Draws a small progress bar together with a circle that marks a default value; the drawing
 * helpers are protected, for use while drawing. Initialize converts dp sizes to pixels and colours
 * the paints and the HorizontalProgressDrawable from the light theme. ActualValueFloat feeds the
 * bar and forces a redraw, while DefaultValueFloat places the circle. The view also owns an
 * MvvmCross binding context: DataContext forwards to it and Dispose clears it.
 */
using MvvmCross.Binding;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using Android;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Graphics;
using Android.Runtime;

using Gandalf.Droid.Extensions;

using Gandalf.Droid.Shared.Graphics.Drawables;

namespace Gandalf.Droid.Areas.Home.Favorite
{
	public class FavoriteDetailsSlider : View, IMvxBindingContextOwner
	{
		protected Paint DefaultValuePaintLine = new Paint();
		
		protected Paint CurrentValuePaintLine = new Paint();
		
		protected float _currentValueCornerRadius;
		
		protected HorizontalProgressDrawable _horizontalProgress;
		
		protected int _horizontalProgressHeight;
		
		protected int _defaultValueCornerRadius;

		public FavoriteDetailsSlider(Context context) : base(context)
		{
			Initialize();
		}
		
		public FavoriteDetailsSlider(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		public FavoriteDetailsSlider(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}

		private void Initialize()
        {
            // ApplyDimension multiplies dp by the display density and the int casts truncate: at
            // density 1.5, 5dp gives 7.5 and becomes 7 pixels, and 4dp gives exactly 6.
            var lineWidth = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, Context.Resources.DisplayMetrics);
            DefaultValuePaintLine.Color = SharedThemeManager.LightTheme.Element.ToDroidColor();
            DefaultValuePaintLine.SetStyle(Paint.Style.Stroke);
            DefaultValuePaintLine.AntiAlias = true;
            DefaultValuePaintLine.StrokeWidth = lineWidth;
            CurrentValuePaintLine.Color = DefaultValuePaintLine.Color;
            CurrentValuePaintLine.SetStyle(Paint.Style.Fill);
            CurrentValuePaintLine.AntiAlias = true;
            _horizontalProgressHeight =
                (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 5, Context.Resources.DisplayMetrics);
            _currentValueCornerRadius =
                (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 3, Context.Resources.DisplayMetrics);
            _defaultValueCornerRadius =
                (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 4, Context.Resources.DisplayMetrics);
            _horizontalProgress = new HorizontalProgressDrawable(Context);
            _horizontalProgress.BackgroundColor = SharedThemeManager.LightTheme.Background;
            _horizontalProgress.BorderColor = SharedThemeManager.LightTheme.Element;
            _horizontalProgress.ProgressColor = SharedThemeManager.LightTheme.Element;
        }
		
        protected void DrawHorizontalProgress(Canvas canvas, int left, int top, int right, int bottom) {
            // Insets the bar by half the circle radius on each side, using integer division: a
            // radius of 8 pixels trims 4 from the left and 4 from the right.
            _horizontalProgress.SetBounds(left + _defaultValueCornerRadius / 2, top, right - _defaultValueCornerRadius / 2,
                bottom);
            // Progress is read from ActualValueFloat on every draw, so the bar shows the value
            // current at that moment.
            _horizontalProgress.ProgressValue = ActualValueFloat;
            _horizontalProgress.Draw(canvas);
        }
		
		protected void DrawDefaultValue(Canvas canvas, int startY, int endY, int progressTop, int progressBottom, float? x = null)
		{
            // Without an explicit x, the circle sits at DefaultValueFloat times the canvas width
            // less half the radius: width 400, radius 8 and value 0.5 give 396 × 0.5 = 198.
            var maxWidth = canvas.Width - _defaultValueCornerRadius/2;
			if (!x.HasValue)
				x = maxWidth * DefaultValueFloat;
            // The vertical centre is half of endY minus startY, computed in integers, so a span of
            // 25 gives 12.
            canvas.DrawCircle(x.Value, (endY - startY) / 2, _defaultValueCornerRadius, DefaultValuePaintLine);
		}
		
		private float actualValueFloat;
		/// <summary>
		/// Plain auto-property: changing it does not call Invalidate, so the circle moves only on
		/// the next redraw.
		/// </summary>
		public float DefaultValueFloat { get; set; }

        public float ActualValueFloat {
            get { return actualValueFloat; }
            set {
                actualValueFloat = value;
                Invalidate();
            }
        }

		#region IMvxBindingContextOwner Implementations

		public IMvxBindingContext BindingContext { get; set; }

		/// <summary>
		/// Clears the bindings held by BindingContext before the base view is disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
            if (disposing)
            {
                BindingContext.ClearAllBindings();
            }
            base.Dispose(disposing);
		}
		
		/// <summary>
		/// Reads and writes pass straight to BindingContext; the attribute lets MvvmCross reset
		/// this property to null when bindings are cleaned up.
		/// </summary>
		[MvxSetToNullAfterBinding]
		public virtual object DataContext
		{
			get => BindingContext.DataContext;
			set => BindingContext.DataContext = value;
		}

		#endregion
	}
}
