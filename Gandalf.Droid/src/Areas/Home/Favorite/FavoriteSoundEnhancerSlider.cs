/*
 * Draws a horizontal step slider: a row of evenly spaced circles over a progress bar, plus a
 * default-value marker drawn by the base class. Initialize sizes the circles and the bar, sets up
 * the circle paints and bar colours from the light theme, and creates a binding context. Its
 * deferred bindings copy DefaultStep, Steps and SelectedStep from a StepIndicator view model.
 * OnDraw then layers the marker, the circle outlines, the bar filled up to SelectedStep,
 * background-coloured discs over the steps after the selection, and the selected circle again on
 * top. CreateCirclesPath and DrawSoundEnhancerDefaultValue use the same spacing rule, so circles
 * and marker line up.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using FFImageLoading.Extensions;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Graphics.Drawables;
using Gandalf.ViewModels.Common;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using Java.Lang;
using CyveZo.App.Common.Themes;

namespace Gandalf.Droid.Areas.Home.Favorite
{
    [Register("FavoriteSoundEnhancerSlider")]
    public class FavoriteSoundEnhancerSlider : FavoriteDetailsSlider
    {
        /// <summary>
        /// Radius for every circle built in CreateCirclesPath; set once in Initialize.
        /// </summary>
        private int outerCircleRadius = 0;

        public int Steps { get; set; }

        public int SelectedStep { get; set; }

        public float[] StepValues { get; set; }

        private readonly Paint OuterPaintCircle = new Paint();
        private readonly Paint InnerPaintCircle = new Paint();

        public FavoriteSoundEnhancerSlider(Context context) : base(context) { Initialize(); }
        public FavoriteSoundEnhancerSlider(Context context, IAttributeSet attrs) : base(context, attrs) { Initialize(); }
        public FavoriteSoundEnhancerSlider(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Initialize(); }

        private void Initialize()
        {
            outerCircleRadius = Context.GetPxValue(2);
            // Bar thickness is 5 dp converted to pixels for this display; OnDraw centres the bar
            // vertically by putting half of it on each side of the middle.
            _horizontalProgressHeight = (int)TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 5, Context.Resources.DisplayMetrics);

            var backgroundColor = SharedThemeManager.LightTheme.Background.ToDroidColor();
            var elementColor = SharedThemeManager.LightTheme.Element.ToDroidColor();
            // Outer circles use the theme element colour and inner discs the background colour, so
            // drawing the inner paint over a circle blanks its centre.
            SetupCirclePaints(elementColor, backgroundColor);
            SetupBindings(Context);

            _horizontalProgress = new HorizontalProgressDrawable(Context);
            _horizontalProgress.BackgroundColor = SharedThemeManager.LightTheme.Background;
            _horizontalProgress.BorderColor = SharedThemeManager.LightTheme.Element;
            _horizontalProgress.ProgressColor = SharedThemeManager.LightTheme.Element;
        }

        /// <summary>
        /// The outer paint fills and strokes with a 1-unit stroke, so its circles reach slightly
        /// past the radius. The inner paint only fills, so an inner disc of the same radius drawn
        /// on top leaves that stroke showing as a ring.
        /// </summary>
        private void SetupCirclePaints(Android.Graphics.Color outerCircleColor, Android.Graphics.Color innerCircleColor)
        {
            OuterPaintCircle.Color = outerCircleColor;
            OuterPaintCircle.SetStyle(Paint.Style.FillAndStroke);
            OuterPaintCircle.StrokeWidth = Context.GetPxValue(1);
            OuterPaintCircle.AntiAlias = true;

            InnerPaintCircle.Color = innerCircleColor;
            InnerPaintCircle.SetStyle(Paint.Style.Fill);
            InnerPaintCircle.AntiAlias = true;
        }

        private void SetupBindings(Context context)
        {
            // CreateBindingSet on this view needs a binding context, built here around a new
            // layout inflater.
            BindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(context)));

            // Runs when a data context arrives; until then Steps, SelectedStep and
            // DefaultValueFloat keep their defaults.
            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<FavoriteSoundEnhancerSlider, StepIndicator>();
                set.Bind(this).For(t => t.DefaultValueFloat).To(m => m.DefaultStep);
                set.Bind(this).For(t => t.Steps).To(m => m.Steps);
                set.Bind(this).For(t => t.SelectedStep).To(m => m.SelectedStep);
                set.Apply();
            });
        }

        /// <summary>
        /// Draw order matters, because each layer covers the ones drawn before it.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            DrawSoundEnhancerDefaultValue(canvas, DefaultValueFloat);

            // Outlines are drawn for indices 0 through Steps inclusive, before the bar, so the bar
            // runs over them.
            Path circlesPath = CreateCirclesPath(canvas, 0, Steps);
            canvas.DrawPath(circlesPath, OuterPaintCircle);

            int top = canvas.Height / 2 - _horizontalProgressHeight / 2;
            int bottom = canvas.Height / 2 + _horizontalProgressHeight / 2;

            _horizontalProgress.SetBounds(_defaultValueCornerRadius, top, canvas.Width - _defaultValueCornerRadius, bottom);
            // This is the fraction of the bar to fill; with Steps = 5 and SelectedStep = 2 it is 2
            // / 4 = 0.5.
            _horizontalProgress.ProgressValue = (double)SelectedStep / (Steps - 1);

            _horizontalProgress.Draw(canvas);

            // Background discs on the steps after the selection mark them as not yet reached.
            circlesPath = CreateCirclesPath(canvas, SelectedStep + 1, Steps);
            canvas.DrawPath(circlesPath, InnerPaintCircle);

            // Start and end are equal, so only the selected circle is redrawn in the element
            // colour above the bar.
            circlesPath = CreateCirclesPath(canvas, SelectedStep, SelectedStep);
            canvas.DrawPath(circlesPath, OuterPaintCircle);
        }

        /// <summary>
        /// Builds one path of circles for step indices startStep through endStep inclusive, all
        /// centred on the vertical middle of the canvas.
        /// </summary>
        private Path CreateCirclesPath(Canvas canvas, int startStep, int endStep = 0)
        {
            var path = new Path();
            // The spacing is the width minus the left inset, split into Steps - 1 gaps. With width
            // 400, corner radius 10, stroke 2 and Steps 5: (400 - 12) / 4 = 97.
            float step = (canvas.Width - (_defaultValueCornerRadius + DefaultValuePaintLine.StrokeWidth)) / (Steps - 1);

            var startOffset = _defaultValueCornerRadius + DefaultValuePaintLine.StrokeWidth;

            float currentX = 0;

            for (int i = startStep; i <= endStep; i++)
            {
                // Index 0 is moved right by the inset (12 in the example). Other indices use step
                // * i, giving centres at 97, 194, 291 and 388.
                if (i == 0)
                {
                    currentX = startOffset;
                }
                else
                {
                    currentX = step * i;
                }

                path.AddCircle(currentX, canvas.Height / 2, outerCircleRadius, Path.Direction.Cw);
            }

            return path;
        }

        private void DrawSoundEnhancerDefaultValue(Canvas canvas, float defaultValue)
        {
            // Uses the same spacing as CreateCirclesPath, so a whole-number default value lands on
            // a circle centre.
            var step = (canvas.Width - (_defaultValueCornerRadius + DefaultValuePaintLine.StrokeWidth)) / (Steps - 1);

            var x = step * defaultValue;

            var startOffset = _defaultValueCornerRadius + DefaultValuePaintLine.StrokeWidth;

            // A default at index 0 gives an x of 0, which is replaced by the inset so it matches
            // the first circle. A default of 2 with step 97 stays at 194.
            if (System.Math.Abs(x) < float.Epsilon)
            {
                step = startOffset + x;
            }
            else
            {
                step = x;
            }

            // Passes the computed horizontal position, together with the view and canvas heights,
            // to the base class's DrawDefaultValue.
            DrawDefaultValue(canvas, 0, Height, 0, canvas.Height, step);
        }
    }
}
