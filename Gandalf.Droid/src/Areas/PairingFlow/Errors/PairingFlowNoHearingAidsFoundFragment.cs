/*
 * Error screen for when no hearing aids are found. It keeps the step-list error layout but inserts
 * a video view between the top guideline and the title. The guideline moves up to 10% of the
 * parent height to make room. The video and title are constrained to each other.
 */
using Android.Util;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.PairingFlow.ViewModels.Errors;

namespace Gandalf.Droid.Areas.PairingFlow.Errors
{
    public class PairingFlowNoHearingAidsFoundFragment : BasePairingFlowErrorStepsFragment<PairingFlowNoHearingAidsFoundFragment, PairingFlowNoHearingAidsFoundViewModel>
    {
        protected override void SetupVideoConstraints(ConstraintSet constraintSet)
        {
            // The video's top edge meets the guideline and its bottom is tied to the title's top.
            // The title constraints below tie the title back to the video's bottom.
            constraintSet.Connect(_videoView.Id, ConstraintSet.Top, _topGuideline.Id, ConstraintSet.Top);
            constraintSet.Connect(_videoView.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_videoView.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.Connect(_videoView.Id, ConstraintSet.Bottom, _titleLabel.Id, ConstraintSet.Top);
        }

        protected override void SetupTitleConstraints(ConstraintSet constraintSet)
        {
            var titleTopMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 25, Resources.DisplayMetrics);

            // The title is 25 dp below the video view, 80% of the parent width and centred
            // horizontally.
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.Top, _videoView.Id, ConstraintSet.Bottom, titleTopMargin);
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);

            constraintSet.ConstrainPercentWidth(_titleLabel.Id, 0.8f);
            constraintSet.SetHorizontalBias(_titleLabel.Id, 0.5f);
        }

        protected override void SetupGuidelineConstraints(ConstraintSet constraintSet)
        {
            // Overrides the base 30% with 10%. On a 1600 px tall parent the guideline sits at 160
            // px.
            constraintSet.SetGuidelinePercent(_topGuideline.Id, 0.1f);
        }
    }
}
