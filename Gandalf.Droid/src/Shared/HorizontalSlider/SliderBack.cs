/*
 * Draws the slider track: a background line, a filled part ending at value, and either step dots
 * or a single default marker. Values are pixel positions in the view's own coordinates. setValue
 * sets them directly, and SetValue animates them through a reused ValueAnimator whose updates
 * redraw the view. setEnabled and setMuted take the paint colours from the colour properties, so
 * those properties must be set before one of them runs for the colours to show.
 */
using System;

using Android.OS;
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views;
using CyveZo.App.Common.Resources;

namespace Gandalf.Droid.Shared.HorizontalSlider
{
    public class SliderBack : View
    {
        /// <summary>
        /// Created on the first animated SetValue and reused afterwards.
        /// </summary>
        private ValueAnimator animation;
        /// <summary>
        /// Width used for drawing; written both by Setwidth and by OnMeasure, and whichever runs
        /// last wins.
        /// </summary>
        private int canvasWidth;
        private int steps;
        private int defaultStep;
        private int stepDotWidth;
        /// <summary>
        /// End of the filled part, in pixels from the left of this view.
        /// </summary>
        private float value;
        private float oldValue;
        /// <summary>
        /// Fraction of canvasWidth for the single default marker drawn when there are no steps.
        /// </summary>
        private float defaultValue;

        private Color colorValue;
        private Color colorBackground;

        private bool hasSteps;
        private bool isDisabled;
        private bool isMuted;

        private bool Animating;

        private int sizeConst;

        #region Variables

        private float DOT_WIDTH = 8;
        private float SLIDER_WIDTH = 6;
        private float SLIDER_DEFAULT_WIDTH = 4;

        /// <summary>
        /// pLine paints the background track and pLineSel the filled part; the Def pair draw the
        /// default step marker and copy those colours in OnDraw.
        /// </summary>
        private Paint pLine = new();
        private Paint pLineDef = new();
        private Paint pLineSel = new();
        private Paint pLineSelDef = new();

        private Path p = new();

        #endregion

        #region Constructor

        public SliderBack(Context context) : base(context)
        {
            Initialize(context, null, Resource.Style.Widget_HorSlider);
        }

        public SliderBack(Context context, int defStyle) : base(context)
        {
            Initialize(context, null, defStyle);
        }

        public SliderBack(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            int defStyle = Resource.Style.Widget_HorSlider;
            Initialize(context, attrs, defStyle);
        }

        public SliderBack(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context, attrs, defStyle);
        }

        #endregion

        private float sliderWidth;

        public float SliderWidth
        {
            get { return sliderWidth; }
            set { sliderWidth = value; }
        }

        private void Initialize(Context context, IAttributeSet attrs, int defStyle)
        {
            // Pixels in one dp, truncated to a whole number; at a density of 2.625 it is 2, so
            // SliderWidth is 8 px, DOT_WIDTH 6 px and SLIDER_WIDTH 4 px.
            sizeConst = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 1f, this.Context.Resources.DisplayMetrics);

            SliderWidth = 4 * sizeConst;
            DOT_WIDTH = 3 * sizeConst;
            SLIDER_WIDTH = 2 * sizeConst;
            SLIDER_DEFAULT_WIDTH = 2 * sizeConst;

            TypedArray a = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.HorizontalSlider, 0, defStyle);

            var isVolumeSlider = a.GetBoolean(Resource.Styleable.HorizontalSlider_isVolumeSlider, false);
            var sliderStyle = a.GetInteger(Resource.Styleable.HorizontalSlider_sliderStyle, 0);

            hasSteps = a.GetBoolean(Resource.Styleable.HorizontalSlider_snapToNearest, false);
            hasSteps = a.GetBoolean(Resource.Styleable.HorizontalSlider_snapToNearest, false);

            a.Recycle();

            // The step dot size, and the measured height (three times this), both use the 4 dp
            // SliderWidth.
            stepDotWidth = (int)SliderWidth;

            pLine.SetStyle(Paint.Style.Fill);
            pLine.AntiAlias = true;
            pLine.StrokeWidth = SLIDER_WIDTH;

            pLineSel.SetStyle(Paint.Style.Fill);
            pLineSel.AntiAlias = true;
            pLineSel.StrokeWidth = SLIDER_WIDTH;
            pLineSel.Color = colorValue;

            pLineDef.SetStyle(Paint.Style.Fill);
            pLineDef.AntiAlias = true;
            pLineDef.StrokeWidth = SLIDER_WIDTH;
            pLineDef.Color = colorBackground;

            pLineSelDef.SetStyle(Paint.Style.Fill);
            pLineSelDef.AntiAlias = true;
            pLineSelDef.StrokeWidth = SLIDER_WIDTH;
            pLineSelDef.Color = colorValue;

            // Initial fill end before any value arrives.
            value = 200;
        }

        public void setEnabled(bool Enabled)
        {
            isDisabled = !Enabled;

            // When disabled, the fill uses DisabledTrackColor and the background colour is drawn
            // at alpha 86 of 255; when enabled, the background uses full alpha.
            pLineSel.Color = isDisabled ? this.DisabledTrackColor : this.TrackColor;

            if (isDisabled)
            {
                // Color is a value type, so changing A on the copy leaves SliderBackgroundColor
                // unchanged.
                var color = this.SliderBackgroundColor;
                color.A = 86;

                pLine.Color = color;
            }
            else
            {
                var color = this.SliderBackgroundColor;
                color.A = 255;

                pLine.Color = color;
            }

            Invalidate();
        }

        public void setMuted(bool Muted)
        {
            isMuted = Muted;

            pLineSel.Color = isMuted ? this.DisabledTrackColor : this.TrackColor;

            if (Muted)
            {
                var color = this.SliderBackgroundColor;
                color.A = 86;

                pLine.Color = color;
            }
            else
            {
                var color = this.SliderBackgroundColor;
                color.A = 255;

                pLine.Color = color;
            }

            Invalidate();
        }

        public void setValue(float val)
        {
            value = val;
            Invalidate();
        }

        /// <summary>
        /// Animates the fill from its current end to val. It does nothing when the current value is
        /// negative or already equals val. The animator keeps the duration it was created with;
        /// later calls only change its start and end.
        /// </summary>
        public void SetValue(float val, int duration)
        {
            oldValue = value;

            if (oldValue >= 0 && !this.Animating)
            {
                if (Math.Abs(val - oldValue) < float.Epsilon)
                {
                    // no change
                    return;
                }

                if (animation == null)
                {
                    animation = ValueAnimator.OfFloat(oldValue, val);
                    animation.SetDuration(duration);
                    animation.Update += UpdateBackground;
                }
                else
                {
                    animation.SetFloatValues(oldValue, val);
                }

                animation.Start();
            }
        }

        public void setDefaultValue(float val)
        {
            this.defaultValue = val;
            Invalidate();
        }

        private void UpdateBackground(Object sender, ValueAnimator.AnimatorUpdateEventArgs e)
        {
            // Each animation frame moves the fill end and redraws.
            value = (float)e.Animation.AnimatedValue;
            Invalidate();
        }


        public void setDefaultStep(int step)
        {
            defaultStep = step;
            Invalidate();
        }

        private float _defaultValueFloat;

        public float DefaultValueFloat
        {
            get => _defaultValueFloat;
            set
            {
                _defaultValueFloat = value;

                Invalidate();
            }
        }

        public void Setwidth(int val)
        {
            canvasWidth = val;
        }

        public void setStepMarkers(int steps)
        {
            this.steps = steps;
            Invalidate();
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            // Vertical centre of every line and dot.
            float canvasH = SliderWidth / 2;
            float dx = 0;

            // Muting overrides the fill colour on every draw.
            if (this.isMuted)
            {
                pLineSel.Color = this.DisabledTrackColor;

            }

            // The background line is capped with a circle at its right end and the fill with one
            // at its left, giving rounded ends.
            canvas.DrawLine(0 + SLIDER_WIDTH / 2, canvasH, canvasWidth - SLIDER_WIDTH / 2, canvasH, pLine);
            canvas.DrawCircle(canvasWidth - SLIDER_WIDTH / 2, canvasH, SLIDER_WIDTH / 2, pLine);


            canvas.DrawLine(0 + SLIDER_WIDTH / 2, canvasH, (int)value, canvasH, pLineSel);
            canvas.DrawCircle(0 + SLIDER_WIDTH / 2, canvasH, SLIDER_WIDTH / 2, pLineSel);

            if (steps <= 0)
            {
                // Without steps, a vertical marker twice SliderWidth tall is drawn at that
                // fraction of the width, in fill colour once the fill passes it; a value of zero
                // draws no marker.
                if (defaultValue > 0)
                {
                    dx = (canvasWidth) * defaultValue;

                    canvas.DrawLine(dx, canvasH - SliderWidth, dx, canvasH + SliderWidth, value > dx ? pLineSel : pLine);
                }
            }
            else
            {
                for (int i = 0; i < steps; i++)
                {

                    // End dots are inset by their radius so they are not clipped, and inner dots
                    // are spaced evenly. Example: width 400, steps 5 and DOT_WIDTH 6 give 6, 100,
                    // 200, 300 and 394.
                    if (i == 0)
                    {
                        dx = DOT_WIDTH;
                    }
                    else if (i == steps - 1)
                    {
                        dx = canvasWidth - DOT_WIDTH;
                    }
                    else
                    {
                        dx = ((float)canvasWidth) * i / (steps - 1);
                    }


                    // A dot is drawn in fill colour once the fill end passes its centre.
                    canvas.DrawCircle(dx, SliderWidth / 2, DOT_WIDTH, value > dx ? pLineSel : pLine);

                    // The default step also gets a vertical marker in the same colours.
                    if (i == defaultStep)
                    {
                        pLineSelDef.Color = pLineSel.Color;
                        pLineDef.Color = pLine.Color;
                        canvas.DrawLine(dx, canvasH - SliderWidth, dx, canvasH + SliderWidth, value > dx ? pLineSelDef : pLineDef);
                    }
                }
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            canvasWidth = MeasureSpec.GetSize(widthMeasureSpec);
            // Height is three times stepDotWidth, which is 12 dp.
            SetMeasuredDimension(canvasWidth, 3 * stepDotWidth);
        }

        public Color SliderBackgroundColor { get; set; }

        public Color DisabledBackgroundColor { get; set; }

        public Color TrackColor { get; set; }

        public Color DisabledTrackColor { get; set; }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                if (this.animation != null)
                {
                    // Detaches the update handler so the animator no longer calls into this view.
                    this.animation.Update -= UpdateBackground;
                }
            }
        }
    }
}
