/*
 * Draws a row of step icons inside a rounded outline, with an animated progress bar painted over
 * them. When StepList is set, the control subscribes weakly to the collection and rebuilds one
 * ImageControl child per step whenever the collection changes. When CurrentStep changes, or after
 * layout, an int animator moves _progressRight from its current value to the right edge of the
 * current step's child, or to 0 when no step is set. Each animator update stores the value and
 * requests a redraw. DispatchDraw then clips to a rounded rectangle around the children, draws
 * them, and paints the bar from x = 0 to _progressRight.
 */
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels.Common;
using MvvmCross.Binding.BindingContext;
using MvvmCross.WeakSubscription;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Gandalf.Droid.Shared.ViewControls
{
    [Register("gandalf/droid/shared/viewcontrols/WizardStatusControl")]
    public class WizardStatusControl : ViewGroupBase<WizardStatusControl, WizardStatusViewModel>
    {
        private readonly Paint ProgressPaint = new Paint();
        private readonly RectF ProgressBar = new RectF();
        protected readonly Path RoundedPath = new Path();
        protected readonly RectF RoundedRect = new RectF();
        /// <summary>
        /// The gap in pixels between neighbouring step icons, converted once from 8 in the
        /// constructor.
        /// </summary>
        private readonly int ElementSpace;

        private ValueAnimator _progressAnimation;
        private int _progressRight;

        public WizardStatusControl(Context context) : base(context)
        {
            this.ElementSpace = this.Context.GetPxValue(8);

            this.ProgressPaint.AntiAlias = true;
            this.ProgressPaint.SetStyle(Paint.Style.Fill);

            this._progressAnimation = ValueAnimator.OfInt();
            this._progressAnimation.Update += this.UpdateProgressBarValue;
        }

        /// <summary>
        /// Detaches the update handler from the animator so the animator no longer refers back to
        /// this control.
        /// </summary>
        ~WizardStatusControl()
        {
            if(this._progressAnimation != null)
                this._progressAnimation.Update -= this.UpdateProgressBarValue;
        }

        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<WizardStatusControl, WizardStatusViewModel> set)
        {
            // Binding directly onto the paint's Color lets a colour change take effect at the next
            // draw without extra code.
            set.Bind(this.ProgressPaint).For(ctrl => ctrl.Color).To(vm => vm.ProgressBarColor);
            set.Bind(this).For(ctrl => ctrl.ShowProgressBar).To(vm => vm.ShowProgressBar);
            set.Bind(this).For(ctrl => ctrl.CurrentStep).To(vm => vm.CurrentStep);
            set.Bind(this).For("Visible").To(vm => vm.ShowView);
            set.Bind(this).For(ctrl => ctrl.StepList).To(vm => vm.Steps);
        }

        /// <summary>
        /// Each child is measured with the full width as an upper limit and no height limit. The
        /// total width is the children's widths plus one gap between each pair: three 24 px icons
        /// with 8 px gaps give 72 + 16 = 88. The height is taken from the last child measured.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var height = MeasureSpec.GetSize(heightMeasureSpec);
            var width = MeasureSpec.GetSize(widthMeasureSpec);

            var maxHeight = 0;
            var totalWidth = 0;

            for (var i = 0; i < this.ChildCount; i++)
            {
                var child = this.GetChildAt(i);
                child.Measure(
                    MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.AtMost),
                    MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Unspecified));
                maxHeight = child.MeasuredHeight;
                totalWidth += child.MeasuredWidth;
            }

            this.SetMeasuredDimension(totalWidth + (this.ChildCount - 1) * this.ElementSpace, maxHeight);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            for (var i = 0; i < this.ChildCount; i++)
            {
                var child = this.GetChildAt(i);
                int height = child.MeasuredHeight;
                // Each child is placed by its index: with 24 px children and 8 px gaps, child 2
                // starts at 2·24 + 16 = 64 and ends at 88.
                int start = i * (child.MeasuredWidth) + this.ElementSpace * i;
                int end = i * (child.MeasuredWidth) + child.MeasuredWidth + this.ElementSpace * i;
                child.Layout(start, 0, end, height);
            }
            // Re-targets the bar after every layout pass, because child edges may have moved.
            this.AnimateProgressBar();
        }

        private void AnimateProgressBar()
        {
            if(this.ChildCount == 0 || !this.ShowProgressBar) return;

            // With no current step, the bar animates back to width 0.
            if (_currentStep == null)
            {
                this._progressAnimation.Cancel();
                this._progressAnimation.SetIntValues(new []{ this._progressRight, 0 });
                this._progressAnimation.Start();
                return;
            }

            // GetChildAt returns null for an index past the last child, so a step index ahead of
            // the rebuilt icons leaves the bar where it is.
            var currentChild = this.GetChildAt(_currentStep.Value);
            if(currentChild == null) return;

            // Cancelling first makes the new animation start from the bar's current position
            // instead of jumping.
            this._progressAnimation.Cancel();
            this._progressAnimation.SetIntValues(new []{ this._progressRight, currentChild.Right });
            this._progressAnimation.Start();
        }

        private void UpdateCurrentStepIcon()
        {
            // Indexes Steps and the children with the same value, which relies on BindStepList
            // having created one child per step in the same order.
            var stepViewModel = this.ViewModel.Steps[this.CurrentStep.Value];
            var imageControl = this.GetChildAt(this.CurrentStep.Value) as ImageControl;
            imageControl.SetScaleType(ImageView.ScaleType.CenterInside);
            imageControl.DataContext = stepViewModel.Icon;
        }

        private void UpdateProgressBarValue(object sender, ValueAnimator.AnimatorUpdateEventArgs e)
        {
            this._progressRight = (int)e.Animation.AnimatedValue;
            // PostInvalidate schedules the redraw without needing to run on the UI thread.
            this.PostInvalidate();
        }

        protected override void DispatchDraw(Canvas canvas)
        {
            // The canvas state is saved so that RestoreToCount removes the rounded clip once the
            // children and the bar are drawn.
            var checkpoint = canvas.Save();

            if (this.ChildCount > 0)
            {
                var firstChild = this.GetChildAt(0);
                var lastChild = this.GetChildAt(this.ChildCount - 1);
                this.RoundedPath.Reset();
                // The outline runs from the first child's left edge to the last child's right
                // edge, using the first child's top and bottom. Its horizontal corner radius is
                // the first child's height and its vertical corner radius is the first child's
                // width.
                this.RoundedRect.Set(firstChild.Left, firstChild.Top, lastChild.Right, firstChild.Bottom);
                this.RoundedPath.AddRoundRect(RoundedRect, firstChild.MeasuredHeight, firstChild.MeasuredWidth, Path.Direction.Cw);
                this.RoundedPath.Close();
                canvas.ClipPath(this.RoundedPath);
            }

            base.DispatchDraw(canvas);
            // Drawn after the children, so the bar is painted over the icons, inside the same
            // clip.
            DrawProgressBar(canvas);
            canvas.RestoreToCount(checkpoint);
        }


        private void DrawProgressBar(Canvas canvas)
        {
            if(this.ChildCount == 0 || !this.ShowProgressBar) return;

            var firstChild = this.GetChildAt(0);
            this.ProgressBar.Left = 0;
            this.ProgressBar.Top = firstChild.Top;
            this.ProgressBar.Right = this._progressRight;
            this.ProgressBar.Bottom = firstChild.Bottom;
            canvas.DrawRoundRect(ProgressBar, firstChild.MeasuredHeight, firstChild.MeasuredWidth, ProgressPaint);
        }

        /// <summary>
        /// Every change rebuilds all icons from scratch; a null list only clears them.
        /// </summary>
        private void BindStepList()
        {
            this.RemoveSteps();
            if(this.StepList == null) return;

            foreach (var step in this.StepList)
            {
                var imageControl = new ImageControl(this.Context);
                this.AddView(imageControl);
                imageControl.DataContext = step.Icon;
            }
        }

        /// <summary>
        /// The count is read once and index 0 is removed each time, because removing a child shifts
        /// the rest down and lowers ChildCount.
        /// </summary>
        private void RemoveSteps()
        {
            var childCount = this.ChildCount;
            for (var i = 0; i < childCount; ++i)
            {
                var control = this.GetChildAt(0);
                this.RemoveView(control);
                control.Dispose();
            }
        }

        private int? _currentStep;
        public int? CurrentStep
        {
            get { return this._currentStep; }
            set
            {
                // AnimateProgressBar is passed to SetProperty as the callback for a new step
                // value.
                this.SetProperty(ref this._currentStep, value, obj =>
                {
                    this.AnimateProgressBar();
                });
            }
        }

        private ObservableCollection<WizardStepViewModel> _stepList;

        public ObservableCollection<WizardStepViewModel> StepList
        {
            get => this._stepList;
            set => this.SetProperty(ref this._stepList, value, this.ConfigureBindingAndEvents);
        }

        private MvxNotifyCollectionChangedEventSubscription _stepListListener;

        /// <summary>
        /// The old subscription is disposed first, so a replaced collection no longer triggers
        /// rebuilds. The weak subscription does not keep this control alive through the collection.
        /// </summary>
        private void ConfigureBindingAndEvents(ObservableCollection<WizardStepViewModel> stepList)
        {
            if (this._stepListListener != null)
            {
                this._stepListListener.Dispose();
                this._stepListListener = null;
            }

            if (stepList != null)
                this._stepListListener = stepList.WeakSubscribe(this.OnStepsCollectionChanged);

            this.BindStepList();
        }

        private void OnStepsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.BindStepList();
        }

        private bool _showProgressBar;
        public bool ShowProgressBar
        {
            get { return this._showProgressBar; }
            set
            {
                // Invalidate redraws so the bar appears or disappears immediately.
                this.SetProperty(ref this._showProgressBar, value, tmp => this.Invalidate());
            }
        }
    }
}
