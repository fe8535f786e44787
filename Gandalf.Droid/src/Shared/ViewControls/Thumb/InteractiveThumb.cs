/*
 * A round slider thumb built from three layered ovals: a solid fill, a 1 dp white ring and a 2 dp
 * white ring. Each oval is wrapped in a ScaleDrawable, so one Level value from 0 to 1 grows all
 * three between a small resting size and a larger highlighted size. Highlighted animates Level
 * over 200 ms through the exported getLevel and setLevel. Changing ThumbColor or Enabled rebuilds
 * the layers. The view always measures itself at 60 dp square.
 */
using Android.Animation;
using Android.Content;
using Java.Interop;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Util;
using Android.Views;
using Gandalf.Droid.Extensions;

namespace Gandalf.Droid.Shared.ViewControls.Thumb
{
    public class InteractiveThumb : View
    {
        /// <summary>
        /// Given in dp. OnMeasure converts it to pixels, so at density 2 the thumb is 120 px.
        /// </summary>
        public const int IntrinsicSize = 60;

        private ScaleDrawable fillScale, outerScale, centerScale;
        private Android.Graphics.Color thumbColor;
        private bool highlighted;
        private float level = 0;

        public InteractiveThumb(Context context) : base(context)
        {
            Initialize();
        }

        public InteractiveThumb(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public InteractiveThumb(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        void Initialize()
        {
            // The colour is set before Level, because the Level setter uses the ScaleDrawables
            // that SetupDrawable creates.
            ThumbColor = SharedThemeManager.DarkTheme.ElementContrast.ToDroidColor(1);
            Level = 0;
        }

        /// <summary>
        /// Stores the new ScaleDrawable in the caller's field through ref and also returns it, for
        /// use in the layer list. A scale of 1.0 means the drawable is drawn at level/10000 of the
        /// bounds.
        /// </summary>
        public Drawable WrapScale(ref ScaleDrawable drawable, Drawable toWrap)
        {
            drawable = new ScaleDrawable(toWrap, GravityFlags.Center, 1.0f, 1.0f);
            return drawable;
        }

        public float Level
        {
            get { return level; }
            set
            {
                this.level = value;
                var height = this.Height;
                // The sizes are given in pixels relative to the height. For height 120: the 1 dp
                // ring goes from 20 to 120 px (levels 1666 to 10000), the fill from 40 to 60 px
                // (3333 to 5000) and the 2 dp ring from 40 to 90 px (3333 to 7500).
                this.outerScale.SetLevel(ToLevel(height / 6f, height, this.level));
                this.fillScale.SetLevel(ToLevel(height / 3f, height / 2f, this.level));
                this.centerScale.SetLevel(ToLevel(height / 3f, height * 3 / 4f, this.level));
            }
        }

        [Export]
        public float getLevel()
        {
            return Level;
        }

        [Export]
        public void setLevel(float level)
        {
            Level = level;
        }

        /// <summary>
        /// Converts pixel sizes into ScaleDrawable levels from 0 to 10000 and interpolates linearly
        /// with scale. For example, min 40, max 60, height 120 and scale 0.5 give 3333 + 1667 * 0.5
        /// = 4166.
        /// </summary>
        int ToLevel(float min, float max, float scale)
        {
            var realMin = 10000 * min / this.Height;
            var realMax = 10000 * max / this.Height;

            return (int)(realMin + (realMax - realMin) * scale);
        }

        public Android.Graphics.Color ThumbColor
        {
            get { return thumbColor; }
            set
            {
                this.thumbColor = value;
                SetupDrawable();
            }
        }

        public override bool Enabled
        {
            set
            {
                // Only a real change rebuilds the layers, which switches between the enabled and
                // disabled alphas.
                if (base.Enabled != value)
                {
                    base.Enabled = value;
                    SetupDrawable();
                }
            }
            get
            {
                return base.Enabled;
            }
        }

        void SetupDrawable()
        {
            var fill = new ShapeDrawable(new OvalShape());
            fill.Paint.Color = this.thumbColor;
            fill.Paint.SetStyle(Paint.Style.Fill);

            var alpha = 0.8f;
            // With an opaque thumb colour, the 2 dp ring has alpha 204 when enabled and 51 when
            // disabled. The 1 dp ring has alpha 153 when enabled and 0 when disabled, so it
            // disappears.
            if (!Enabled) alpha = 0.2f;

            var outerAlpha = 0.6f;
            if (!Enabled) outerAlpha = 0.0f;

            var outer = new ShapeDrawable(new OvalShape());
            outer.Paint.Color = new Android.Graphics.Color(255, 255, 255, (byte)(alpha * this.thumbColor.A));
            outer.Paint.SetStyle(Paint.Style.Stroke);
            outer.Paint.StrokeWidth = 2 * this.Resources.DisplayMetrics.Density;

            var center = new ShapeDrawable(new OvalShape());
            center.Paint.Color = new Android.Graphics.Color(255, 255, 255, (byte)(outerAlpha * this.thumbColor.A)); ;
            center.Paint.SetStyle(Paint.Style.Stroke);
            center.Paint.StrokeWidth = 1 * this.Resources.DisplayMetrics.Density;

            Background = null;
            // Layers are painted in array order: the fill at the bottom, then the 1 dp ring, then
            // the 2 dp ring on top.
            Background = new LayerDrawable(new Drawable[] { WrapScale(ref fillScale, fill), WrapScale(ref outerScale, center), WrapScale(ref centerScale, outer) });
        }

        public override void Layout(int l, int t, int r, int b)
        {
            base.Layout(l, t, r, b);
            // Levels depend on Height, which is only correct after layout, so each layout
            // re-applies Level 0 and returns the thumb to its resting size.
            this.Level = 0;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Ignores the requested sizes and keeps only their modes, so the thumb is always
            // IntrinsicSize dp in both directions.
            SetMeasuredDimension(MeasureSpec.MakeMeasureSpec((int)(IntrinsicSize * this.Resources.DisplayMetrics.Density), MeasureSpec.GetMode(widthMeasureSpec)),
                MeasureSpec.MakeMeasureSpec((int)(IntrinsicSize * this.Resources.DisplayMetrics.Density), MeasureSpec.GetMode(heightMeasureSpec)));
        }

        public bool Highlighted
        {
            set
            {
                if (value != highlighted)
                {
                    highlighted = value;
                    // Only a real change starts an animation. The level animates to 1 when
                    // highlighted and back to 0 when not.
                    if (highlighted)
                        ObjectAnimator.OfFloat(this, "level", 1.0f).
                            SetDuration(200).Start();
                    else
                        ObjectAnimator.OfFloat(this, "level", 0.0f).
                            SetDuration(200).Start();
                }
            }
            get
            {
                return highlighted;
            }
        }
    }
}
