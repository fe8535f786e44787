/*
 * Draws a horizontal value slider with FavoriteDetailsSlider's drawing helpers and binds it to a
 * SliderViewModel. Initialize fills in the base class's track height and progress drawable with
 * light-theme colors, gives the view its own binding context and defers binding DefaultValue and
 * Value to the float properties. Each draw paints the default-value marker, then the track, then
 * the current-value circle, so later pieces overlay earlier ones.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using Gandalf.Droid.Shared.Graphics.Drawables;
using Gandalf.Home;

namespace Gandalf.Droid.Areas.Home.Favorite
{
    [Register("FavoriteHorizontalSlider")]
    public class FavoriteHorizontalSlider : FavoriteDetailsSlider
    {
        public FavoriteHorizontalSlider(Context context) : base(context)
        {
            Initialize(context);
        }

        public FavoriteHorizontalSlider(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public FavoriteHorizontalSlider(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            _horizontalProgressHeight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 5, context.Resources.DisplayMetrics);

            _horizontalProgress = new HorizontalProgressDrawable(context);
            _horizontalProgress.BackgroundColor = SharedThemeManager.LightTheme.Background;
            _horizontalProgress.BorderColor = SharedThemeManager.LightTheme.Element;
            _horizontalProgress.ProgressColor = SharedThemeManager.LightTheme.Element;

            // Creates this view's binding context, on which the DelayBind call below registers its
            // bindings.
            BindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(context)));
            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<FavoriteHorizontalSlider, SliderViewModel>();

                set.Bind(this)
                    .For(t => t.DefaultValueFloat)
                    .To(vm => vm.DefaultValue);
                set.Bind(this)
                    .For(t => t.ActualValueFloat)
                    .To(vm => vm.Value);
                set.Apply();
            });
        }

        protected override void OnDraw(Canvas canvas)
        {
            // Integer halves center a track about 5 px tall: with a canvas height of 40 it spans
            // from 20 - 2 = 18 to 20 + 2 = 22, which is 4 px.
            var horizontalProgressTop = canvas.Height / 2 - _horizontalProgressHeight / 2;
            var horizontalProgressBottom = canvas.Height / 2 + _horizontalProgressHeight / 2;
            DrawDefaultValue(canvas, 0, Height, 0, canvas.Height);

            DrawHorizontalProgress(canvas, 0, horizontalProgressTop, Width, horizontalProgressBottom);

            DrawCurrentValueCircle(canvas);
        }

        private void DrawCurrentValueCircle(Canvas canvas)
        {
            // Scales the width, less half the default marker radius, by the value. A width of 300,
            // a radius of 10 and a value of 0.5 give (300 - 5) * 0.5 = 147.5, and a value of 0
            // puts the circle's center on the left edge.
            var valueX = (canvas.Width - _defaultValueCornerRadius/2) * ActualValueFloat;
            canvas.DrawCircle(valueX, canvas.Height / 2, _currentValueCornerRadius, CurrentValuePaintLine);
        }
    }
}
