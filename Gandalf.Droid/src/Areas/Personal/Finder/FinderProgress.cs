/*
 * Shows a label above a horizontal progress bar and animates changes to the bar. Setting
 * ProgressBarValue cancels any running animation, then animates from the bar's current Progress to
 * the new value over 400 ms. Each animator update writes the current value into the bar. The bar's
 * range is 0 to 10,000, and ProgressBarColor swaps the tint of its progress layer.
 */
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Controls;
using Gandalf.Droid.Shared.Graphics;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels.Common;
using CyveZo.App.Common.Extensions;

namespace Gandalf.Droid.Areas.Personal.Finder
{
    public class FinderProgress : ViewGroup
    {
        private LabelControl _title;
        private ProgressBar _progressBar;
        private PelnoDor _progressBarColor;

        private ValueAnimator _progressAnimation;
        private int _progressBarHeight;
        public FinderProgress(Context context) : base(context)
        {
            Initialize();
        }

        public FinderProgress(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public FinderProgress(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        void Initialize()
        {
            // The bar is laid out at a fixed 10 dp height whatever its measured height; at a
            // density of 3.0 that is 30 px.
            _progressBarHeight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, Context.Resources.DisplayMetrics);

            _title = new LabelControl(Context);
            _title.Text = "Left";
            _title.SetTextColor(Color.Black);
            AddView(_title);

            // With Max set to 10,000, a value of 5,000 fills half the bar.
            _progressBar = new ProgressBar(Context, null, 0, Resource.Style.Widget_Finder_RangeProgressBar)
            {
                Max = 10_000
            };
            AddView(_progressBar);

            // The 0 to 0 range is only a placeholder; ProgressBarValue sets the real start and end
            // values before each start.
            _progressAnimation = ValueAnimator.OfFloat(0, 0);
            _progressAnimation.SetDuration(duration: 400);
            _progressAnimation.Update += UpdateProgressBarValue;
        }

        /// <summary>
        /// Unhooks the update handler when the object is finalised.
        /// </summary>
        ~FinderProgress()
        {
            if (_progressAnimation != null)
            {
                _progressAnimation.Update -= UpdateProgressBarValue;
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            var height = MeasureSpec.GetSize(heightMeasureSpec);
            var width = MeasureSpec.GetSize(widthMeasureSpec);

            // Both children may take up to the full size; the title's measured height later
            // decides where the bar starts.
            _title.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.AtMost));
            _progressBar.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.AtMost));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            _title.Layout(0, 0, _title.MeasuredWidth, _title.MeasuredHeight);
            // The bar spans the full width directly under the title.
            _progressBar.Layout(0, _title.MeasuredHeight, Width, _title.MeasuredHeight + _progressBarHeight);
        }

        private void UpdateProgressBarValue(object sender, ValueAnimator.AnimatorUpdateEventArgs e)
        {
            // Each animated float is truncated to an int for the bar.
            _progressBar.Progress = (int)e.Animation.AnimatedValue;
        }

        #region Public Properties

        public LabelViewModel Title
        {
            // The title text is driven through the label's data context.
            get => _title.DataContext as LabelViewModel;
            set => _title.DataContext = value;
        }
        public PelnoDor ProgressBarColor
        {
            get => _progressBarColor;
            set
            {
                // The bar is re-tinted only when the colour really changes. Only the layer with id
                // progress is tinted, so the other layers keep their colours.
                if (value != _progressBarColor)
                {
                    _progressBarColor = value;

                    var layer = _progressBar.ProgressDrawable as LayerDrawable;
                    var drawable = layer.FindDrawableByLayerId(Resource.Id.progress);

                    drawable?.SetColorFilter(_progressBarColor.ToDroidColor(), PorterDuff.Mode.SrcAtop);
                }
            }
        }

        public int ProgressBarValue
        {
            // During an animation this returns the current animated position, not the last value
            // set.
            get => _progressBar.Progress;
            set
            {
                // Cancelling first makes the new animation start from wherever the bar is now: if
                // the bar is at 2,000 on its way to 8,000, setting 5,000 animates from 2,000 to
                // 5,000.
                _progressAnimation.Cancel();

                _progressAnimation.SetFloatValues(_progressBar.Progress, value);
                _progressAnimation.Start();
            }
        }

        #endregion Public Properties
    }
}
