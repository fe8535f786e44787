/*
 * Lays out the restart-hearing-instrument step screens on top of the steps fragment base.
 * Subclasses only supply their fragment and view model types. This class changes two things: the
 * title is placed below the video view, and video view measuring is turned off.
 */
using Android.Content;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.PairingFlow.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.LifeCycle;
using Gandalf.Droid.Shared.ViewControls;
using Android.Util;

namespace Gandalf.Droid.Areas.PairingFlow
{
    public abstract class BasePairingFlowRestartHearingInstrumentsStepFragment<TFragment, TViewModel> : BasePairingFlowStepsFragment<TFragment, TViewModel>
        where TFragment : BasePairingFlowStepsFragment<TFragment, TViewModel>
        where TViewModel : PairingFlowRestartHearingInstrumentStepsViewModel
    {
        protected override void SetupTitleConstraints(ConstraintSet constraintSet)
        {
            // Converts 25 dp to pixels for the screen density and truncates to int. At density 2.0
            // this gives 50 px between the bottom of the video view and the title.
            var titleTopMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 25, Resources.DisplayMetrics);

            constraintSet.Connect(_titleLabel.Id, ConstraintSet.Top, _videoView.Id, ConstraintSet.Bottom, titleTopMargin);
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);

            // The title is 80% of the parent width. Because both sides are tied to the parent, a
            // 0.5 bias centres it, leaving 10% free on each side.
            constraintSet.ConstrainPercentWidth(_titleLabel.Id, 0.8f);
            constraintSet.SetHorizontalBias(_titleLabel.Id, 0.5f);
        }

        /// <summary>
        /// The body is empty and has no base call, so the base class's own measuring of the video
        /// view never runs for these step screens.
        /// </summary>
        protected override void MeasureVideoViewDimensions()
        {

        }
    }
}
