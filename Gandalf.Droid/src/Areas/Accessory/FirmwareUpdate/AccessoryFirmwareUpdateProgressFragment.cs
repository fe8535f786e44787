/*
 * Firmware update progress screen. It appends a horizontal progress bar and two labels to the
 * inherited controls, binds them to the view model, and stacks them above the secondary button.
 * Each Create method stores its view in a field that Bind and the constraint methods later read,
 * so creation must happen first. The constraints chain from the bottom up: the status label sits
 * above _secondaryButton, the bar above the status label, and the time-remaining label above the
 * bar. The percentage reaches the bar through a write-only Progress property that is bound by
 * name.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using Gandalf.Accessory.FirmwareUpdate.ViewModels;
using Gandalf.Droid.Areas.Accessory.FirmwareUpdate.Base;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using ConstraintLayout = AndroidX.ConstraintLayout;

namespace Gandalf.Droid.Areas.Accessory.FirmwareUpdate
{
    public class AccessoryFirmwareUpdateProgressFragment : BaseAccessoryFirmwareUpdateFragment<AccessoryFirmwareUpdateProgressFragment, AccessoryFirmwareUpdateProgressViewModel>
    {
        // Protected Properties

        protected ProgressBar _progressBar;
        protected LabelControl _progressBarStatus;
        protected LabelControl _estimatedTimeRemainingMessage;

        // Public Properties

        public int Progress
        {
            // Write-only target for the "Progress" binding. The true argument animates the change,
            // and ProgressBar clamps the value into 0..Max, with Max set to 100 below.
            set { _progressBar.SetProgress(value, true); }
        }

        // Overridden Methods

        protected override IEnumerable<View> CreateControls(Context context)
        {
            // Linq Append keeps the base controls first and adds these three in this order. Append
            // is deferred, so the Create methods, and the field assignments inside them, run only
            // when the sequence is enumerated.
            return
                 base.CreateControls(context)
                .Append(CreateProgressBarControl(context))
                .Append(CreateProgressBarStatusControl(context))
                .Append(CreateEstimatedTimeRemainingControl(context));
        }
        protected override void Bind(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<AccessoryFirmwareUpdateProgressFragment, AccessoryFirmwareUpdateProgressViewModel> set)
        {
            // The base bindings are registered before this fragment's three bindings are added to
            // the same set.
            base.Bind(set);

            set
                .Bind(_estimatedTimeRemainingMessage)
                .To(vm => vm.EstimatedTimeRemaining);

            set
                .Bind(_progressBarStatus)
                .To(vm => vm.ProgressStatus);

            // Bind() with no target binds the fragment itself. The target is the string
            // "Progress", so renaming the property breaks this binding without a compile error.
            set
                .Bind()
                .For("Progress")
                .To(vm => vm.Progress);
        }
        protected override void SetupConstraints(ConstraintLayout.Widget.ConstraintSet constraintSet)
        {
            // The inherited constraints come first, because the status label below refers to
            // _secondaryButton.
            base.SetupConstraints(constraintSet);

            // Called in the same bottom-up order as the chain: the status label, then the bar
            // above it, then the time label above the bar.
            SetupProgressBarStatusConstraints(constraintSet);
            SetupProgressBarConstraints(constraintSet);
            SetupEstimatedTimeConstraints(constraintSet);
        }

        // Virtual Methods

        protected virtual View CreateProgressBarControl(Context context)
        {
            // Orange drawable that replaces the default progress drawable of the styled horizontal
            // bar.
            var progressBarDrawable = context.GetDrawable(Resource.Drawable.progressbar_orange);
            // The chained assignment keeps the field for Progress and the constraints and returns
            // the same view. Max 100 makes Progress a percentage: a value of 42 fills 42% of the
            // bar.
            var progressBar
                = _progressBar
                = new ProgressBar(context, null, 0, Resource.Style.HorizontalProgressBar)
                {
                    Id = View.GenerateViewId(),
                    LayoutParameters = new ViewGroup.LayoutParams(0, ViewGroup.LayoutParams.WrapContent),
                    Max = 100,
                    ProgressDrawable = progressBarDrawable
                };

            return progressBar;
        }
        protected virtual View CreateProgressBarStatusControl(Context context)
        {
            // Width 0 lets the start/end constraints stretch the label across the parent.
            var progressBarStatus
                = _progressBarStatus
                = new LabelControl(context)
                {
                    Id = View.GenerateViewId(),
                    LayoutParameters = new ViewGroup.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
                };

            return progressBarStatus;
        }
        protected virtual View CreateEstimatedTimeRemainingControl(Context context)
        {
            var estimatedTimeRemainingMessage
                = _estimatedTimeRemainingMessage
                = new LabelControl(context)
                {
                    Id = View.GenerateViewId(),
                    LayoutParameters = new ViewGroup.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
                };

            return estimatedTimeRemainingMessage;
        }
        protected virtual void SetupProgressBarStatusConstraints(ConstraintLayout.Widget.ConstraintSet constraintSet)
        {
            // A margin of GetPxValue(30) separates the label's bottom from the secondary button's
            // top.
            var margin = Context.GetPxValue(30);

            constraintSet.Connect(_progressBarStatus.Id, ConstraintLayout.Widget.ConstraintSet.Bottom, _secondaryButton.Id, ConstraintLayout.Widget.ConstraintSet.Top, margin);
            constraintSet.Connect(_progressBarStatus.Id, ConstraintLayout.Widget.ConstraintSet.Start, 0, ConstraintLayout.Widget.ConstraintSet.Start);
            constraintSet.Connect(_progressBarStatus.Id, ConstraintLayout.Widget.ConstraintSet.End, 0, ConstraintLayout.Widget.ConstraintSet.End);
            // With both horizontal sides anchored to the parent, a bias of 0.5 centers the label.
            constraintSet.SetHorizontalBias(_progressBarStatus.Id, 0.5f);
        }
        protected virtual void SetupProgressBarConstraints(ConstraintLayout.Widget.ConstraintSet constraintSet)
        {

            // topMargin is actually the gap between the bar's bottom and the status label's top,
            // and height fixes the bar's thickness.
            var topMargin = Context.GetPxValue(15);
            var height = Context.GetPxValue(10);

            constraintSet.Connect(_progressBar.Id, ConstraintLayout.Widget.ConstraintSet.Bottom, _progressBarStatus.Id, ConstraintLayout.Widget.ConstraintSet.Top, topMargin);
            constraintSet.Connect(_progressBar.Id, ConstraintLayout.Widget.ConstraintSet.Start, 0, ConstraintLayout.Widget.ConstraintSet.Start);
            constraintSet.Connect(_progressBar.Id, ConstraintLayout.Widget.ConstraintSet.End, 0, ConstraintLayout.Widget.ConstraintSet.End);
            // The bar takes 85% of the parent width and is centered. For a 1080 px parent it is
            // 918 px wide, with 81 px left on each side.
            constraintSet.ConstrainPercentWidth(_progressBar.Id, 0.85f);
            constraintSet.ConstrainHeight(_progressBar.Id, height);
            constraintSet.SetHorizontalBias(_progressBar.Id, 0.5f);
        }
        protected virtual void SetupEstimatedTimeConstraints(ConstraintLayout.Widget.ConstraintSet constraintSet)
        {
            // The time label sits GetPxValue(20) above the top of the progress bar, the highest
            // element in this chain.
            var margin = Context.GetPxValue(20);

            constraintSet.Connect(_estimatedTimeRemainingMessage.Id, ConstraintLayout.Widget.ConstraintSet.Bottom, _progressBar.Id, ConstraintLayout.Widget.ConstraintSet.Top, margin);
            constraintSet.Connect(_estimatedTimeRemainingMessage.Id, ConstraintLayout.Widget.ConstraintSet.Start, 0, ConstraintLayout.Widget.ConstraintSet.Start);
            constraintSet.Connect(_estimatedTimeRemainingMessage.Id, ConstraintLayout.Widget.ConstraintSet.End, 0, ConstraintLayout.Widget.ConstraintSet.End);
            constraintSet.SetHorizontalBias(_estimatedTimeRemainingMessage.Id, 0.5f);
        }

        /// <summary>
        /// Parameterless constructor; it only calls the base constructor.
        /// </summary>
        public AccessoryFirmwareUpdateProgressFragment() :
            base() { }
    }
}
