/*
 * Hosts a horizontal slider made of a drawn track (SliderBack) and an animated thumb, and keeps a
 * 0–1 value in step with an MvvmCross view model. Initialize reads the style attributes. For the
 * recognised slider styles it wires bindings that push the model value into ActualValueFloat,
 * which animates the thumb, and hand the user's value back through OnSliderValueChanging while
 * dragging and through OnSliderValueChanged on tap or release. OnMeasure takes canvasHeight from
 * the thumb, and OnLayout insets the track by half that height at each end so the thumb centre can
 * reach both ends. Touch handling, snapping and animation share the thumb.position state and the
 * isInAnimation flag.
 */
using System;
using System.Linq;

using Android.Content;
using Android.Content.Res;
using Android.Animation;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.OS;

using Gandalf.Home;

using Gandalf.ViewModels.FineTuning;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;

using System.Windows.Input;
using Gandalf.Droid.Cross.Bindings;
using CyveZo.App.Common.Resources;

namespace Gandalf.Droid.Shared.HorizontalSlider
{
    public class HorizontalAnimSlider : ViewGroup, IMvxBindingContextOwner
    {
        /// <summary>
        /// Extra distance past the track's right edge used when clamping touches there; the
        /// resulting ratio exceeds 1 and is then capped.
        /// </summary>
        private float margin = 2 * ThumbPosition.RADIUS;
        private VolumeThumbAnim thumb;
        private SliderBack sliderback;

        private float defaultValue;
        private float defaultValueFloat;

        private int canvasHeight;
        private int canvasWidth;
        private int SliderWidth;
        private float thumbWidth;

        private int actualValue;
        /// <summary>
        /// Current value as a fraction of the track, 0 at the left end and 1 at the right; layout
        /// and animation place the thumb from it.
        /// </summary>
        private float actualValueFloat;

        private bool mEnabled = true;
        private bool mMuted = true;

        private int steps;

        private string title;
        private float[] defaultValues;
        private bool showThumb;
        private bool showSteps;
        private bool snapToNearest;
        private int SliderStyle;

        /// <summary>
        /// Set while AnimateValue's thumb animation runs; it blocks further AnimateValue calls and
        /// stops OnLayout from repositioning children mid-animation.
        /// </summary>
        private bool isInAnimation;
        /// <summary>
        /// True until the first layout with a measured height; that layout animates the thumb into
        /// place instead of setting it directly.
        /// </summary>
        private bool isFirstLayot = true;

        public ICommand OnSliderValueChanged { get; set; }
        public ICommand OnSliderValueChanging { get; set; }

        public int ActualValue
        {
            get => actualValue;
            set => actualValue = value;
        }

        public float DefaultValue
        {
            get => this.defaultValue;
            set => this.defaultValue = value;
        }

        public float[] DefaultValues
        {
            get => defaultValues;
            set
            {
                defaultValues = value;

                // Only a single-entry list is taken as the default marker value, and only when it
                // differs from the current one; lists of any other length leave DefaultValue
                // unchanged.
                if (value != null && value.Length == 1 && Math.Abs(DefaultValue - value.First()) > float.Epsilon)
                {
                    DefaultValue = value.FirstOrDefault();
                    sliderback.setDefaultValue(this.DefaultValue);
                }
            }
        }

        public float DefaultValueFloat
        {
            get => this.defaultValueFloat;
            set
            {
                this.defaultValueFloat = value;

                if (DefaultValues != null && DefaultValues.Length > 0)
                {
                    // With a list of step values, DefaultValue becomes the index of the entry
                    // equal to the new value, or 0 when none matches; e.g. DefaultValues {0, 0.25,
                    // 0.5} with 0.5 gives 2.
                    this.DefaultValue = 0;
                    for (int i = 0; i < DefaultValues.Length; i++)
                    {
                        if (Math.Abs(defaultValueFloat - defaultValues[i]) < float.Epsilon)
                        {
                            DefaultValue = i;
                            break;
                        }
                    }
                }
                else
                {
                    // Without step values the raw value goes straight to the track.
                    this.sliderback.DefaultValueFloat = this.defaultValueFloat;
                }
            }
        }

        public float ActualValueFloat
        {
            get => actualValueFloat;
            set
            {
                actualValueFloat = value;
                // Clearing the flag first lets a new model value start its animation even if one
                // is still running.
                isInAnimation = false;
                AnimateValue(actualValueFloat);
            }
        }

        public bool IsEnabled
        {
            get
            {
                return this.mEnabled;
            }
            set
            {
                this.mEnabled = value;
                if (this.sliderback != null)
                {
                    // The track and thumb are only enabled when the slider is both enabled and not
                    // muted.
                    this.sliderback.setEnabled(value && !this.mMuted);
                    this.thumb.SetEnabled(value && !this.mMuted);
                }
            }
        }

        public bool IsMuted
        {
            get
            {
                return this.mMuted;
            }
            set
            {
                this.mMuted = value;
                // Muting disables the slider and unmuting enables it, overriding any earlier
                // IsEnabled value.
                this.IsEnabled = !this.mMuted;
                if (this.thumb != null)
                {
                    this.thumb.SetMuted(this.mMuted);
                }
            }
        }

        public int Steps
        {
            get => steps;
            set
            {
                this.steps = value;

                // A positive step count shows the slider; zero or a negative count removes it from
                // layout.
                if (steps > 0)
                {
                    this.Visibility = ViewStates.Visible;
                }
                else
                {
                    this.Visibility = ViewStates.Gone;
                }

                this.Invalidate();
            }
        }

        /// <summary>
        ///     Title (not used)
        /// </summary>
        public string Title
        {
            get => title;
            set => title = value;
        }

        public HorizontalAnimSlider(Context context)
            : base(context)
        {
            Initialize(context, null, Resource.Style.Widget_HorSlider);
        }

        public HorizontalAnimSlider(Context context, int defStyle)
            : base(context)
        {
            Initialize(context, null, defStyle);
        }

        public HorizontalAnimSlider(Context context, IAttributeSet attrs)
             : base(context, attrs)
        {
            // Uses the style named in the XML attributes as the default style.
            Initialize(context, attrs, attrs.StyleAttribute);
        }

        public HorizontalAnimSlider(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize(context, attrs, defStyle);
        }

        /// <summary>
        ///     Constructor parameters initialization and creation
        /// </summary>
        private void Initialize(Context context, IAttributeSet attrs, int defStyle)
        {

            // Values come from the XML attributes first, then from defStyle.
            TypedArray a = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.HorizontalSlider, 0, defStyle);

            thumbWidth = a.GetDimension(Resource.Styleable.HorizontalSlider_thumbWidth, -1);
            showThumb = a.GetBoolean(Resource.Styleable.HorizontalSlider_showThumb, true);
            showSteps = a.GetBoolean(Resource.Styleable.HorizontalSlider_showSteps, true);
            snapToNearest = a.GetBoolean(Resource.Styleable.HorizontalSlider_snapToNearest, true);
            SliderStyle = a.GetInteger(Resource.Styleable.HorizontalSlider_sliderStyle, 0);
            a.Recycle();

            actualValue = 0;
            // Starting value before any binding: three quarters of the track.
            actualValueFloat = 0.75f;

            steps = 5;

            sliderback = new SliderBack(context, defStyle);
            AddView(sliderback);
            // Track and thumb start disabled until IsEnabled or IsMuted turns them on.
            sliderback.setEnabled(false);

            // The thumb is always created because layout and touch code use it, but it is only
            // added as a child when showThumb is set.
            thumb = new VolumeThumbAnim(context, attrs, defStyle);
            if (showThumb)
            {
                AddView(thumb);
                thumb.SetEnabled(false);
            }

            // The sliderStyle attribute is matched against integer resources; the volume and
            // speech styles share one binding set, and any other style gets no binding context.
            if (this.SliderStyle == context.Resources.GetInteger(Resource.Integer.SoundEnhancer_Slider_Style))
            {
                this.BindSoundEnhancer(context);
            }
            else if (this.SliderStyle == context.Resources.GetInteger(Resource.Integer.Volume_Slider_Style))
            {
                this.BindVolume(context);
            }
            else if (this.SliderStyle == context.Resources.GetInteger(Resource.Integer.Speech_Slider_Style))
            {
                this.BindVolume(context);
            }
        }

        private void BindVolume(Context context)
        {
            this.BindingContext = new MvxAndroidBindingContext(this.Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(this.Context)), null);

            // DelayBind defers creating the bindings until a DataContext is set.
            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<HorizontalAnimSlider, SliderViewModel>();

                set.Bind(this).For(t => t.OnSliderValueChanged).To(m => m.SlideChanged);
                set.Bind(this).For(t => t.OnSliderValueChanging).To(m => m.SlideChanging);
                // The model value drives ActualValueFloat, which animates the thumb to it.
                set.Bind(this).For(t => t.ActualValueFloat).To(m => m.Value);
                set.Bind(this).For(t => t.DefaultValues).To(m => m.DefaultValues);

                set.Bind(this.sliderback).For(t => t.SliderBackgroundColor).To(m => m.BackgroundColor);
                set.Bind(this.sliderback).For(t => t.DisabledTrackColor).To(m => m.DisabledColor);
                set.Bind(this.sliderback).For(t => t.TrackColor).To(m => m.HighlightedColor);

                set.Bind(this.thumb.InnerCircle).For(t => t.EnabledColor).To(m => m.ThumbColor);
                set.Bind(this.thumb.InnerCircle).For(t => t.DisabledColor).To(m => m.DisabledColor);

                set.Bind(this).For(t => t.IsEnabled).To(m => m.Enabled);

                set.Apply();
            });

        }

        private void BindSoundEnhancer(Context context)
        {
            this.BindingContext = new MvxAndroidBindingContext(context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(context)), null);

            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<HorizontalAnimSlider, AdvancedFeatureSliderViewModel>();

                set.Bind(this).For(t => t.Title).To(m => m.Title.Text);
                set.Bind(this).For(v => v.BindTestIdentifier()).To(m => m.Title.UITestID);
                set.Bind(this).For(t => t.Steps).To(m => m.Steps);

                // Step default values are only bound when step markers are shown; otherwise the
                // default reaches the track through DefaultValueFloat.
                if (this.showSteps)
                {
                    set.Bind(this).For(t => t.DefaultValues).To(m => m.AdvFeatureSlider.DefaultValues);
                }

                set.Bind(this).For(t => t.DefaultValueFloat).To(m => m.AdvFeatureSlider.DefaultValue);
                set.Bind(this).For(t => t.ActualValueFloat).To(m => m.AdvFeatureSlider.Value);

                set.Bind(this).For(t => t.OnSliderValueChanged).To(m => m.AdvFeatureSlider.SlideChanged);

                set.Apply();
            });
        }

        protected void setInternalValues(float val)
        {
            // Thumb centre for fraction val; the centre travels from canvasHeight/2 to canvasWidth
            // - canvasHeight/2. Example: width 500, height 40 and val 0.5 give 460 * 0.5 + 20 =
            // 250. The track fill then ends at 230 in the track's own coordinates, which start 20
            // px in.
            float newWidth = ((canvasWidth - canvasHeight) * val) + canvasHeight / 2;
            // The thumb's vertical centre, half the view height.
            float initPos = canvasHeight / 2;

            this.sliderback.setValue(newWidth - canvasHeight / 2);
            if (showSteps)
            {
                this.sliderback.setStepMarkers(this.steps);
            }

            this.sliderback.setDefaultValue(this.defaultValue);

            this.thumb.position = new ThumbPosition(newWidth, initPos);
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            switch (ev.Action)
            {

                // Claiming Down and Move here routes the gesture to this view's OnTouchEvent
                // instead of the children, and stops the parent from intercepting it, for example
                // to scroll.
                case MotionEventActions.Down:
                    this.Parent.RequestDisallowInterceptTouchEvent(true);

                    return true;

                case MotionEventActions.Move:
                    this.Parent.RequestDisallowInterceptTouchEvent(true);

                    this.SetChildrenDrawingCacheEnabled(true);

                    return true;
                case MotionEventActions.Up:

                    // On release the parent may intercept touches again.
                    this.Parent.RequestDisallowInterceptTouchEvent(false);
                    break;
                default:
                    break;
            }

            return false;
        }

        public override bool OnTouchEvent(MotionEvent ev)
        {
            // Touches are handled only when the slider is enabled, unmuted and shows a thumb; the
            // method returns true in every case, so the event is consumed even when ignored.
            if (mEnabled && showThumb && !mMuted)
            {
                MotionEventActions action = ev.Action;

                switch (action)
                {
                    case MotionEventActions.Down:

                        float x = ev.GetX();
                        float y = ev.GetY();

                        (this.thumb.position).setSelected(x, y);

                        // Hit-tests the touch against the thumb and shows the thumb as selected
                        // when it was hit.
                        this.thumb.SetSelected(thumb.position.isThumbSelected());

                        if (!thumb.position.isThumbSelected())
                        {
                            // A tap on the track away from the thumb jumps there. With track Left
                            // 20, Right 480 and x 250, cx is 230 of 460, giving 1 - 0.5 = 0.5.
                            // Values above 0.98 become 1 so the right end can be reached.
                            int cx = (this.sliderback.Right) - (int)x;
                            int totalwidth = (this.sliderback.Right) - (this.sliderback.Left);

                            float val = Math.Abs(1 - ((float)cx / (float)totalwidth));
                            val = val > 0.98 ? 1 : val;

                            // The model receives the new value at once, and the thumb then
                            // animates to it.
                            this.ValueToModel(val);

                            float uiSliderValue = this.GetUISliderValueFromX((int)x);

                            this.OnSliderValueChanging?.Execute(uiSliderValue);

                            AnimateValue(val);
                        }
                        break;

                    case MotionEventActions.Move:

                        float xm = ev.GetX();
                        float ym = ev.GetY();

                        // The thumb follows the finger only while it was grabbed and the touch
                        // stays inside the span the thumb centre can reach; touches outside that
                        // span leave it where it was.
                        if (thumb.position.isThumbSelected() && xm > (canvasHeight / 2) && xm < canvasWidth - (canvasHeight / 2))
                        {

                            // move thumb to the touch point.
                            this.thumb.position.MoveX(xm);
                            // The thumb view is canvasHeight wide, so its left edge sits half that
                            // distance left of the touch; the same offset turns the touch into
                            // track coordinates for the fill.
                            this.thumb.SetX((int)xm - (canvasHeight / 2));
                            this.sliderback.setValue((int)xm - (canvasHeight / 2));

                            float uiValue = this.GetUISliderValueFromX((int)xm);

                            // Dragging only reports the changing value; the model value is set on
                            // release.
                            if (uiValue > 0.98)
                            {
                                uiValue = 1;
                            }

                            if (this.OnSliderValueChanging != null && this.OnSliderValueChanging.CanExecute(uiValue))
                            {
                                this.OnSliderValueChanging.Execute(uiValue);
                            }
                        }

                        break;

                    case MotionEventActions.Up:

                        if (thumb.position.isThumbSelected())
                        {
                            float xup = ev.GetX();

                            // With snapping on, the release point moves to the nearest step;
                            // otherwise it is clamped to the track and converted to a fraction as
                            // on Down.
                            if (snapToNearest && showSteps)
                            {
                                SnapToNearest(xup);
                            }
                            else
                            {
                                // thumb's center width + thumb's view padding
                                if (xup > (sliderback.Right))
                                {
                                    // Past the right edge the ratio exceeds 1 and is capped to 1
                                    // below.
                                    xup = sliderback.Right + margin;
                                }
                                if (xup < (sliderback.Left))
                                {
                                    xup = sliderback.Left;
                                }

                                int cx = (this.sliderback.Right) - (int)xup;
                                int totalwidth = (this.sliderback.Right) - (this.sliderback.Left);

                                float val = Math.Abs(1 - ((float)cx / (float)totalwidth));

                                this.thumb.position.setSelected(true);
                                this.thumb.position.MoveX(xup);

                                val = val > 0.98 ? 1 : val;
                                this.ValueToModel(val);
                            }
                        }

                        //set the position to not selected.
                        this.thumb.position.setSelected(false);
                        // Releasing always clears the selection, whether or not the thumb was
                        // grabbed.
                        this.thumb.SetSelected(false);

                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Converts a touch x into a 0–1 fraction of the track, clamping to the track ends and
        /// capping at 1. It also marks the thumb position selected and moves it to x, so callers
        /// inherit that state change.
        /// </summary>
        private float GetUISliderValueFromX(int x)
        {
            if (x > (sliderback.Right))
            {
                x = (int)(sliderback.Right + margin);
            }
            if (x < (sliderback.Left))
            {
                x = sliderback.Left;
            }

            int cx = (this.sliderback.Right) - x;
            int totalwidth = (this.sliderback.Right) - (this.sliderback.Left);

            float val = Math.Abs(1 - ((float)cx / (float)totalwidth));

            this.thumb.position.setSelected(true);
            this.thumb.position.MoveX(x);

            val = val > 1 ? 1 : val;

            return val;
        }

        /// <summary>
        /// Moves the released thumb to the closest of the evenly spaced step centres and sends that
        /// step's entry of DefaultValues to the model, so DefaultValues must hold at least steps
        /// entries. Example: width 500, height 40 and steps 5 put centres at 20, 135, 250, 365 and
        /// 480; x 300 picks index 2 with a distance of -50.
        /// </summary>
        private void SnapToNearest(float x)
        {
            // With fewer than two steps there is nothing to snap to, and the call does nothing.
            if (this.steps > 1)
            {
                int nearestIndex = 0;

                // distance starts as the signed offset from x to step 0's centre; the loop keeps
                // the smallest offset in magnitude, and a tie keeps the earlier step.
                float distance = (canvasHeight / 2) - x;

                for (int i = 1; i < this.steps; i++)
                {
                    float position = ((float)(canvasWidth - canvasHeight) * i / (this.steps - 1)) + (canvasHeight / 2) - x;

                    if (Math.Abs(position) < Math.Abs(distance))
                    {
                        distance = position;
                        nearestIndex = i;
                    }
                }

                var newPos = x + distance;

                // The track fill jumps to the chosen centre at once while the thumb animates.
                this.sliderback.setValue((int)newPos - (canvasHeight / 2));

                // The thumb only animates when the release point lies inside the reachable span.
                if (x > (canvasHeight / 2) && x < canvasWidth - (canvasHeight / 2))
                {
                    // The duration shortens as the step count grows: 800/steps ms above two steps
                    // (160 ms for 5), otherwise 500 ms. The later SetInterpolator call replaces
                    // the first, so the movement overshoots slightly.
                    this.thumb.Animate().TranslationXBy(distance).SetDuration(this.steps > 2 ? 800 / this.steps : 500).SetInterpolator(new DecelerateInterpolator()).SetInterpolator(new OvershootInterpolator(1f))
                       .WithEndAction(new Java.Lang.Runnable(() =>
                       {
                           // set view
                           this.thumb.position.setSelected(true);
                           this.thumb.position.MoveX(newPos);
                       }));
                }

                this.ValueToModel(DefaultValues[nearestIndex]);
            }
        }

        /// <summary>
        /// Sends a value to the bound change command, but only when a command is bound and accepts
        /// the value.
        /// </summary>
        private void ValueToModel(float Value)
        {
            var command = this.OnSliderValueChanged;

            if (command != null && command.CanExecute(Value))
            {
                command.Execute(Value);
            }
        }

        /// <summary>
        /// Animates the thumb to fraction val and then moves the track fill after it, ignoring
        /// calls while a previous animation is running. newPos is the thumb's left edge in this
        /// view, which equals its centre in track coordinates, so both views use the same number.
        /// </summary>
        public void AnimateValue(float val)
        {
            if (isInAnimation)
            {
                return;
            }

            // Before the first measure canvasWidth is 0, so the flag stays clear and later calls
            // are not blocked.
            if (this.canvasWidth > 0)
            {
                isInAnimation = true;
            }

            int animDuration = 300;

            var newPos = ((canvasWidth - canvasHeight) * val);

            this.thumb.Animate().X(newPos).SetDuration(animDuration).WithEndAction(new Java.Lang.Runnable(() =>
            {
                // set view
                this.thumb.position.setSelected(true);
                this.thumb.position.MoveX(newPos);

                // The fill follows over 1 ms once the thumb has arrived.
                this.sliderback.SetValue(newPos, 1);
                this.sliderback.setDefaultValue(defaultValue);

            })).Start();

            // The flag is cleared on a timer, 50 ms after the animation's length, rather than in
            // the end action.
            Handler handler = new Handler(Looper.MainLooper);
            handler.PostDelayed(() => { isInAnimation = false; }, animDuration + 50);
        }

        protected override void OnLayout(bool force, int left, int top, int right, int bottom)
        {
            // While AnimateValue runs, layout leaves the children alone so the animation is not
            // overwritten; the exception is a track that has never been laid out.
            if (!isInAnimation || sliderback.Height == 0)
            {
                this.setInternalValues(actualValueFloat);

                // The track is inset by half the view height at each end and centred vertically
                // with height SliderWidth; e.g. width 500 and height 40 give left 20 and right
                // 480.
                sliderback.Layout(canvasHeight / 2, (canvasHeight - (int)sliderback.SliderWidth) / 2, canvasWidth - canvasHeight / 2, (canvasHeight + (int)sliderback.SliderWidth) / 2);

                if (this.canvasHeight > 0)
                {
                    // The thumb is a canvasHeight square centred on position.X.
                    thumb.Layout((int)thumb.position.X - (canvasHeight / 2), 0, (int)thumb.position.X + (canvasHeight / 2), canvasHeight);

                    // The first layout with a height animates the thumb into place; later layouts
                    // set X directly.
                    if (isFirstLayot)
                    {
                        this.AnimateValue(actualValueFloat);
                        isFirstLayot = false;
                    }
                    else
                    {
                        this.thumb.position.setSelected(true);
                        this.thumb.SetX((this.canvasWidth - this.canvasHeight) * actualValueFloat);
                    }

                }
            }
        }

        private void setThumbDefault(float value)
        {
            var newPosition = ((canvasWidth - canvasHeight) * value);

            this.thumb.position.setSelected(true);
            this.thumb.position.MoveX(newPosition);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            canvasWidth = MeasureSpec.GetSize(widthMeasureSpec);
            this.SliderWidth = canvasWidth - canvasHeight;
            sliderback.Setwidth(canvasWidth - canvasHeight);

            // The view's height is the thumb's measured height when the thumb is shown, otherwise
            // the full available height.
            if (showThumb)
            {
                thumb.Measure(MeasureSpec.MakeMeasureSpec(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(MeasureSpec.GetSize(heightMeasureSpec), MeasureSpecMode.AtMost));

                canvasHeight = thumb.MeasuredHeight;
            }
            else
            {
                canvasHeight = MeasureSpec.GetSize(heightMeasureSpec);
            }

            SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), canvasHeight);
        }

        #region IMvxBindingContextOwner 
        public IMvxBindingContext BindingContext { get; set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.BindingContext?.ClearAllBindings();
            }

            base.Dispose(disposing);
        }

        public virtual object DataContext
        {
            // DataContext goes through BindingContext, which Initialize only creates for the
            // volume, speech and sound enhancer styles.
            get => this.BindingContext.DataContext;
            set => this.BindingContext.DataContext = value;
        }

        #endregion
    }
}
