/*
 * A horizontal slider whose normalized value from 0 to 1 positions a thumb view and sets the clip
 * level of a highlighted track layer. Values reach setValue in three ways: directly, through an
 * ObjectAnimator driving the exported "value" property, or from touch drags. setValue clamps the
 * value, moves the thumb and, only while a pointer is down, reports changing values through the
 * command and the event. Lifting the pointer reports the final targetValue through
 * SliderValueChanged and OnSliderValueChanged. Colour, step and Enabled changes mark the track for
 * rebuilding, which OnDraw performs once before reapplying the current value to the new drawables.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using Android.Animation;
using Android.App;
using Android.Content;
using Gandalf.Droid.Extensions;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.Droid.Shared.ViewControls.Thumb;
using Gandalf.Home;
using Java.Interop;
using MvvmCross.Binding.BindingContext;
using Math = System.Math;

namespace Gandalf.Droid.Shared.ViewControls.SliderControl
{
    [Register("SliderControl")]
    public class SliderControl : FrameLayoutBase<SliderControl, SliderViewModel>
    {
        /// <summary>
        /// Moved horizontally only through TranslationX; its layout position stays at the left
        /// edge.
        /// </summary>
        InteractiveThumb thumb;
        internal Android.Graphics.Color backgroundColor = Android.Graphics.Color.White;
        internal Android.Graphics.Color backgroundEndColor = Android.Graphics.Color.White;
        internal Android.Graphics.Color highlightedColor = Android.Graphics.Color.White;
        internal Android.Graphics.Color highlightedEndColor = Android.Graphics.Color.White;
        internal Android.Graphics.Color thumbColor = Android.Graphics.Color.White;
        internal Android.Graphics.Color disabledColor = Android.Graphics.Color.DarkGray;
        internal Android.Graphics.Color strokeColor = Android.Graphics.Color.Transparent;
        internal Android.Graphics.Color shadowColor = Android.Graphics.Color.Black;
        /// <summary>
        /// Pointer id of the finger currently driving the slider, or -1 when none. Besides tracking
        /// the finger, it gates the changing notifications in setValue.
        /// </summary>
        private int touchIndex = -1;
        /// <summary>
        /// value is the position currently shown, possibly part-way through an animation.
        /// targetValue is where the slider is headed, and it is what the Value getter and the
        /// release notifications report.
        /// </summary>
        private float value = 0;
        /// <summary>
        /// Set once the finger has moved further than the touch slop since going down; until then,
        /// moves do not change the value.
        /// </summary>
        private bool dragon = false;
        private float startX;
        ObjectAnimator current;
        /// <summary>
        /// Top track layer whose clip level is set in setValue; it is replaced on every colour
        /// rebuild.
        /// </summary>
        private ClipDrawable progress;
        private float[] defaultSteps;
        private float defaultStep;
        private bool shouldReapply = false;
        /// <summary>
        /// False until Value is first set to a different number, so the first bound value jumps
        /// into place and later ones animate.
        /// </summary>
        private bool animatingValue = false;
        private float targetValue = 0;

        public SliderControl(Context context) :
            base(context)
        {
            Initialize();
        }
        public SliderControl(Context context, IAttributeSet attrs) :
            base(context, attrs)
        {
            Initialize();
        }
        public SliderControl(Context context, IAttributeSet attrs, int defStyle) :
            base(context, attrs, defStyle)
        {
            Initialize();
        }

        void Initialize()
        { 
            // Initial track built from theme colours. defaultSteps is still null here, so no step
            // marks are requested.
            Background = new LayerDrawable(new Drawable[]{
                CreateDrawable(SharedThemeManager.DarkTheme.SliderTrack.ToDroidColor()),
                progress = new ClipDrawable(CreateDrawable(SharedThemeManager.DarkTheme.ElementContrast.ToDroidColor()), GravityFlags.Left, ClipDrawableOrientation.Horizontal)
            });
            this.SetClipChildren(false);
            // Both are turned off so the thumb can draw past the slider's own bounds and padding.
            this.SetClipToPadding(false);
            var thumbLayoutParams = new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            // Anchored at the left and centred vertically; horizontal position comes only from
            // TranslationX.
            thumbLayoutParams.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;
            thumb = new InteractiveThumb(
                Context);
            AddView(thumb, thumbLayoutParams);
            Focusable = true;
        }

        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<SliderControl, SliderViewModel> set)
        {
            set.Bind(this).For(t => t.LineBackgroundColor).To(m => m.BackgroundColor);
            set.Bind(this).For(t => t.LineBackgroundEndColor).To(m => m.BackgroundEndColor);
            set.Bind(this).For(t => t.ThumbColor).To(m => m.ThumbColor);
            set.Bind(this).For(t => t.HighlightedColor).To(m => m.HighlightedColor);
            set.Bind(this).For(t => t.DisabledColor).To(m => m.DisabledColor);
            set.Bind(this).For(t => t.StrokeColor).To(m => m.StrokeColor);
            set.Bind(this).For(t => t.Value).To(m => m.Value);
            set.Bind(this).For(t => t.DefaultPositions).To(m => m.DefaultValues);
            set.Bind(this).For(t => t.Enabled).To(m => m.Enabled);
            set.Bind(this).For(t => t.OnSliderValueChanged).To(m => m.SlideChanged);
            set.Bind(this).For(t => t.OnSliderValueChanging).To(m => m.SlideChanging);
            set.Bind(this).For(t => t.DefaultValue).To(m => m.DefaultValue);
        }

        public System.Windows.Input.ICommand OnSliderValueChanging
        {
            get; set;
        }

        public System.Windows.Input.ICommand OnSliderValueChanged
        {
            get; set;
        }

        public event EventHandler SliderValueChanging;
        public event EventHandler SliderValueChanged;

        SliderBackgroundDrawable CreateDrawable(Color color)
        {
            var result = new SliderBackgroundDrawable(Resources.DisplayMetrics.Density);
            result.ThumbSize = 60 * Resources.DisplayMetrics.Density;
            result.Color = color;
            // Steps is the number of default positions, and DefaultStep is the index of the first
            // one within 0.01 of defaultStep. For example, positions {0, 0.5, 1} with DefaultValue
            // 0.5 give Steps 3 and DefaultStep 1. If none match, DefaultStep is left unset.
            result.Steps = defaultSteps != null ? defaultSteps.Length : 0;
            if (result.Steps > 0)
            {
                var i = 0;
                foreach (float item in defaultSteps)
                {
                    if (Math.Abs(item - defaultStep) < 0.01)
                    { 
                        result.DefaultStep = i;
                        break;
                    }
                    i++;
                }
            }
            return result;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            // Keeps the width from the base measurement and replaces the height with a measure
            // spec built from 30 dp and the parent's height mode.
            SetMeasuredDimension(MeasuredWidth, MeasureSpec.MakeMeasureSpec((int)(30 * Resources.DisplayMetrics.Density), MeasureSpec.GetMode(heightMeasureSpec)));
        }

        /// <summary>
        /// Export exposes getValue and setValue to Java, which lets ObjectAnimator.OfFloat with the
        /// property name "value" read and write the slider on each frame.
        /// </summary>
        [Export]
        public float getValue()
        { 
            return value;
        }

        [Export]
        public void setValue(float value)
        { 
            // Clamped to the range 0 to 1, so 1.3 becomes 1.
            value = Math.Min(Math.Max(value, 0f), 1f);
            this.value = value;
            thumb.TranslationX = this.value * (Width - thumb.Width);
            // ClipDrawable levels run from 0 to 10000, and the highlight ends at the thumb's
            // centre. For example, with width 400, thumb 60 and value 0.5: TranslationX = 0.5 ×
            // 340 = 170, and level = 10000 × (170 + 30) / 400 = 5000.
            progress.SetLevel((int)(10000 * (thumb.TranslationX + thumb.Width / 2) / Width));
            // Reported only while a finger is down, so values set by binding, layout or colour
            // rebuilds raise no changing notifications.
            if (touchIndex != -1 && OnSliderValueChanging != null && OnSliderValueChanging.CanExecute(value))
            {
                OnSliderValueChanging.Execute(value);
            }
            if (touchIndex != -1 && SliderValueChanging != null)
            { 
                SliderValueChanging(this, EventArgs.Empty);
            }
        }

        public float[] DefaultPositions
        { 
            get
            {
                return defaultSteps;
            }
            set
            { 
                defaultSteps = value;
                ReapplyColors();
            }
        }

        public float DefaultValue
        {
            get
            {
                return defaultStep;
            }
            set
            {
                defaultStep = value;
                ReapplyColors();
            }
        }

        /// <summary>
        /// Normalized value of the slider between 0-1
        /// </summary>
        /// <value>The value.</value>
        public float Value
        { 
            get
            { 
                return targetValue;
            }
            set
            {
                targetValue = value;
                // Equal values do nothing, which also stops a value echoed back by the binding
                // from restarting an animation.
                if (Math.Abs(value - this.value) > float.Epsilon)
                {
                    if (animatingValue)
                    {
                        // Animates from the shown value to the new one over 200 ms, with each
                        // frame going through setValue.
                        current = ObjectAnimator.OfFloat(this, "value", value);
                        current.SetDuration(200);
                        current.Start();
                    }
                    else
                    {
                        setValue(value);
                    }
                    animatingValue = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SliderControl"/> is enabled for interaction.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                base.Enabled = value;
                // Enabled decides the thumb colour, so the thumb and track are rebuilt on the next
                // draw.
                ReapplyColors();
            }
        }
        /// <summary>
        /// Gets or sets the color of the line background.
        /// </summary>
        /// <value>The color of the line background.</value>
        public Color LineBackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                // Only this colour skips the rebuild when the value is unchanged.
                if (backgroundColor != value)
                {
                    this.backgroundColor = value;
                    ReapplyColors();
                }
            }
        }

        /// <summary>
        /// Gets or sets the end color of the line background.
        /// </summary>
        /// <value>The end color of the line background.</value>
        public Color LineBackgroundEndColor
        {
            get 
            {
                return backgroundEndColor; 
            }
            set
            {
                this.backgroundEndColor = value;
                ReapplyColors();
            }
        }
        /// <summary>
        /// Gets or sets the color of the highlighted line.
        /// </summary>
        /// <value>The color of the highlighted line.</value>
        public Color HighlightedColor {
            get {
                return highlightedColor;
            }
            set {
                // A single highlight colour is stored as both the start and the end colour.
                this.highlightedEndColor = highlightedColor = value; 
                ReapplyColors ();
            }
        }

        /// <summary>
        /// Gets or sets the color of the thum circle.
        /// </summary>
        /// <value>The color of the thumb.</value>
        public Color ThumbColor
        {
            get
            {
                return thumbColor;
            }
            set
            {
                this.thumbColor = value;
                ReapplyColors();
            }
        }

        /// <summary>
        /// Gets or sets the color to display when the slider is in an inactive state.
        /// </summary>
        /// <value>The color of the disabled.</value>
        public Color DisabledColor
        {
            get
            {
                return disabledColor;
            }
            set
            {
                this.disabledColor = value;
                ReapplyColors();
            }
        }

        /// <summary>
        /// Gets or sets the color of the stroke.
        /// </summary>
        /// <value>The color of the stroke.</value>
        public Color StrokeColor
        {
            get
            {
                return strokeColor;
            }
            set
            {
                this.strokeColor = value;
                ReapplyColors();
            }
        }

        /// <summary>
        /// Gets or sets the color of the shadow.
        /// </summary>
        /// <value>The color of the shadow.</value>
        public Color ShadowColor {
            get {
                return shadowColor; 
            }
            set {
                this.shadowColor = value; 
                ReapplyColors ();
            }
        }

        void ReapplyColors()
        { 
            // Defers the rebuild to OnDraw, so several properties set in a row, as during binding,
            // produce only one rebuild.
            shouldReapply = true;
            Invalidate();
        }

        protected override void OnDraw(Canvas canvas)
        {
            if (shouldReapply)
            {
                PerformReapplyColors();
            }
            base.OnDraw(canvas);
        }

        /// <summary>
        /// Rebuilds the track drawables from the current colour fields and steps; only the thumb
        /// colour depends on Enabled.
        /// </summary>
        void PerformReapplyColors()
        { 
            if (Enabled)
            { 
                thumb.ThumbColor = ThumbColor;
                Background = new LayerDrawable(new Drawable[]{
                    CreateDrawable(LineBackgroundColor),
                    progress = new ClipDrawable(CreateDrawable(HighlightedColor), GravityFlags.Left, ClipDrawableOrientation.Horizontal)
                });
            }
            else
            { 
                thumb.ThumbColor = DisabledColor;
                Background = new LayerDrawable(new Drawable[]{
                    CreateDrawable(LineBackgroundColor),
                    progress = new ClipDrawable(CreateDrawable(HighlightedColor), GravityFlags.Left, ClipDrawableOrientation.Horizontal)
                });
            }
            shouldReapply = false;
            // The new ClipDrawable starts at level 0, so the current value is applied again to
            // restore the highlight length. During a touch, this also raises the changing
            // notifications.
            setValue(getValue());
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // Touches are ignored and not consumed while the control is disabled or its alpha is
            // anything other than exactly 1.
            if (Enabled && Alpha == 1)
            { 
                var thumbWidth = thumb.Width / 2;
                // Maps the finger position to 0 to 1 within the span the thumb centre can travel.
                // For example, with width 400 and thumb 60, x = 230 gives (230 − 30) / (400 − 60)
                // ≈ 0.59; positions outside the span clamp to 0 or 1.
                var normX = Math.Min(1, Math.Max(0, (e.GetX() - thumbWidth) / (Width - 2 *  thumbWidth)));
                var newValue = normX;
                //Fingers press on screen here
                if (e.ActionMasked == MotionEventActions.Down || e.ActionMasked == MotionEventActions.PointerDown)
                {
                    // Only the first finger takes control; further fingers are ignored until it
                    // lifts.
                    if (touchIndex == -1)
                    {
                        touchIndex = e.GetPointerId(e.ActionIndex);
                        var delta = Math.Abs(value-newValue);
                        startX = e.GetX();
                        targetValue = newValue;
                        current = ObjectAnimator.OfFloat(this, "value", normX);
                        // Duration scales with distance, so moving from 0.2 to 0.7 takes 200 × 0.5
                        // = 100 ms. Each frame calls setValue with touchIndex already set, so
                        // changing notifications fire during the animation.
                        current.SetDuration((long)(200f * delta));
                        current.Start();
                        thumb.Highlighted = true;
                        dragon = false;
                    }
                }
                //Fingers raise off the screen
                else if (e.ActionMasked == MotionEventActions.Up || e.ActionMasked == MotionEventActions.PointerUp || e.ActionMasked == MotionEventActions.Cancel)
                {
                    // Only the controlling pointer ends the interaction, and Cancel is treated the
                    // same as lifting.
                    if (touchIndex == e.GetPointerId(e.ActionIndex))
                    {
                        touchIndex = -1;
                        thumb.Highlighted = false;
                        // Release notifications report targetValue, which can be ahead of the
                        // shown value if the tap animation is still running. Once touchIndex is
                        // -1, the rest of that animation raises no changing notifications.
                        if (SliderValueChanged != null)
                        { 
                            SliderValueChanged(this, EventArgs.Empty);
                        }
                        if (OnSliderValueChanged != null && OnSliderValueChanged.CanExecute(targetValue))
                        {
                            OnSliderValueChanged.Execute(targetValue);
                        }
                    }
                }
                //Finger moves across the screen
                else if (e.ActionMasked == MotionEventActions.Move && touchIndex == e.GetPointerId(e.ActionIndex))
                {
                    if (!dragon)
                    { 
                        // Compares horizontal travel since the down event against the platform's
                        // scaled touch slop.
                        dragon = Math.Abs(startX - e.GetX()) > Android.Views.ViewConfiguration.Get(Context).ScaledTouchSlop;
                    }
                    if (dragon)
                    {
                        // Cancels the tap animation so it does not fight the finger; from here on
                        // the thumb follows the finger directly.
                        current.Cancel();
                        setValue(normX);
                        targetValue = newValue;
                    }
                }

                // Consumes every event while enabled and fully opaque, so the rest of the gesture
                // keeps coming to this view.
                return true;
            }
            return false;
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            // The thumb offset depends on Width, so it is recomputed after each layout; the
            // highlight level is not updated here.
            thumb.TranslationX = value * (Width - thumb.Width);
        }
    }
}
