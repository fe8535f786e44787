/*
 * An Android SeekBar bound through MvvmCross to a SeekBarViewModel, drawing its thumb and track
 * from colours and sizes the view model supplies. SetupBindings pushes the view model's styling,
 * enabled state and progress into the view's properties. Each styling setter stores its value and
 * rebuilds the whole appearance through ApplyTheme. When the user lifts a finger, the position is
 * snapped to the range and increment, written back to the view model, and the view model is told
 * the touch ended. Min and Max are copied once from the view model during binding setup and are
 * not bound.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using Gandalf.Droid.Cross.CustomViewTemplate;
using Gandalf.Droid.Extensions;
using Gandalf.ViewModels.Common;
using MvvmCross.Base;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using CyveZo.App.Common.Extensions;
using SeekBar = Android.Widget.SeekBar;

namespace Gandalf.Droid.Shared.ViewControls.SliderControl
{
    public class SeekBarControl : SeekBar, ICustomDroidView<SeekBarControl, SeekBarViewModel>
    {
        /// <summary>
        /// Resolved through the ICustomDroidView extension on every access rather than cached in a
        /// field.
        /// </summary>
        private SeekBarViewModel ViewModel
        {
            get
            {
                return this.ViewModel<SeekBarControl, SeekBarViewModel>();
            }
        }

        private PelnoDor _progressColor;
        public PelnoDor ProgressColor
        {
            get { return _progressColor; }
            set
            {
                // Every styling setter rebuilds the thumb and both tints at once, so setting
                // several properties in a row runs ApplyTheme once per property.
                SetValueAndReapply(ref _progressColor, value);
            }
        }

        private PelnoDor _progressBackgroundColor;
        public PelnoDor ProgressBackgroundColor
        {
            get { return _progressBackgroundColor; }
            set
            {
                SetValueAndReapply(ref _progressBackgroundColor, value);
            }
        }

        private float _thumbStrokeSize;
        public float ThumbStrokeSize
        {
            get { return _thumbStrokeSize; }
            set
            {
                SetValueAndReapply(ref _thumbStrokeSize, value);
            }
        }

        private PelnoDor _thumbStrokeColor;
        public PelnoDor ThumbStrokeColor
        {
            get { return _thumbStrokeColor; }
            set
            {
                SetValueAndReapply(ref _thumbStrokeColor, value);
            }
        }

        private float _thumbSize;
        public float ThumbSize
        {
            get { return _thumbSize; }
            set
            {
                SetValueAndReapply(ref _thumbSize, value);
            }
        }

        private PelnoDor _thumbColor;
        public PelnoDor ThumbColor
        {
            get { return _thumbColor; }
            set
            {
                SetValueAndReapply(ref _thumbColor, value);
            }
        }

        public void Initialize()
        {
            SetupTouches();
        }

        private void SetupTouches()
        {
            // Calling Initialize more than once would add this handler again, so each release
            // would be snapped and reported once per subscription.
            StopTrackingTouch += SeekBarControl_StopTrackingTouch;
        }

        private void SeekBarControl_StopTrackingTouch(object sender, StopTrackingTouchEventArgs e)
        {
            // Example: with Min 0, Max 100 and Increment 5, a release at 103 is clamped to 100
            // before rounding. A value such as 42 becomes a nearby multiple of 5, as
            // RoundToMultipleOf decides. The true argument animates the move.
            SetProgress(Progress.Clamp(Min, Max).RoundToMultipleOf(ViewModel.Increment), true);

            // Read back after SetProgress so the view model receives the snapped value rather than
            // the raw release position.
            ViewModel.Progress = Progress;

            // Called last, so the view model already holds the final progress when it handles the
            // touch-up.
            ViewModel.SliderTouchUp();
        }

        public void SetupBindings(MvxFluentBindingDescriptionSet<SeekBarControl, SeekBarViewModel> set)
        {
            set.Bind().For(v => v.ThumbColor).To(vm => vm.ThumbColor);
            set.Bind().For(v => v.ThumbSize).To(vm => vm.ThumbSize);
            set.Bind().For(v => v.ThumbStrokeColor).To(vm => vm.ThumbStrokeColor);
            set.Bind().For(v => v.ThumbStrokeSize).To(vm => vm.ThumbStrokeSize);
            set.Bind().For(v => v.ProgressBackgroundColor).To(vm => vm.ProgressBackgroundColor);
            set.Bind().For(v => v.ProgressColor).To(vm => vm.ProgressColor);
            set.Bind().For(v => v.Enabled).To(vm => vm.Enabled);
            set.Bind().For(v => v.Progress).To(vm => vm.Progress);
            // The range is copied once as integers, so fractional MinValue or MaxValue are
            // truncated and later changes on the view model are not picked up.
            Min = (int)ViewModel.MinValue;
            Max = (int)ViewModel.MaxValue;
        }

        /// <summary>
        /// Assigns with no equality check, so receiving the same value again still runs a full
        /// ApplyTheme.
        /// </summary>
        void SetValueAndReapply<TValue>(ref TValue storage, TValue value)
        {
            storage = value;

            ApplyTheme();
        }

        void ApplyTheme()
        {
            // First update padding to match size so it doesn't run outside the control
            var thumbSizePx = Context.GetPxValue(ThumbSize);
            // Example: a 24 px thumb gives 12 px of padding on the left and right, which keeps the
            // thumb's centre inside the view at both ends of the track.
            SetPadding((int)(thumbSizePx / 2f), 0, (int)(thumbSizePx / 2f), 0);

            // Prepare thumb
            var thumbStat = ThumbCircle(this.ThumbColor.ToDroidColor(1f), thumbSizePx, ThumbStrokeColor.ToDroidColor(1f), Context.GetPxValue(ThumbStrokeSize));
            // A new GradientDrawable is built and assigned on every ApplyTheme call.
            this.SetThumb(thumbStat);

            // Progress background color
            this.ProgressBackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(ProgressBackgroundColor.ToDroidColor(1f));

            // Progress color
            this.ProgressTintList = Android.Content.Res.ColorStateList.ValueOf(ProgressColor.ToDroidColor(1f));
        }

        /// <summary>
        /// Builds an oval filled with fillCorlor and outlined by a strokeSize-wide border. SetSize
        /// gives the drawable a size-by-size intrinsic size, and the SeekBar lays out the thumb at
        /// that size.
        /// </summary>
        private static GradientDrawable ThumbCircle(Android.Graphics.Color fillCorlor, int size, Color strokeColor, int strokeSize)
        {

            GradientDrawable drawable = new GradientDrawable();

            drawable.SetShape(ShapeType.Oval);
            drawable.SetColor(fillCorlor);
            drawable.SetCornerRadius(size * .5f);
            drawable.SetSize(size, size);
            drawable.SetStroke(strokeSize, strokeColor);

            return drawable;

        }

        public SeekBarControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Setup is handed to the InitializeCustomView extension for ICustomDroidView
            // implementations.
            this.InitializeCustomView();
        }

        public IMvxBindingContext BindingContext
        {
            get;
            set;
        }

        protected override void Dispose(bool disposing)
        {
            // Bindings are cleared only on an explicit dispose, not on the finalizer path where
            // disposing is false.
            if (disposing)
                BindingContext.ClearAllBindings();
            base.Dispose(disposing);
        }

        [MvxSetToNullAfterBinding]
        public object DataContext
        {
            // Reads and writes go straight to BindingContext, so BindingContext must be assigned
            // before DataContext is used.
            get { return BindingContext.DataContext; }
            set { BindingContext.DataContext = value; }
        }
    }
}
