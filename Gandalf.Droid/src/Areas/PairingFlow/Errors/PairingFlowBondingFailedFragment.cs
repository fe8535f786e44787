/*
 * Bonding-failure error screen. It reuses the error layout but puts a video view between the top
 * guideline and the title. It also raises the guideline to 10% of the parent height, which is
 * higher than the base's 30%.
 */
using Android.Util;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.PairingFlow.ViewModels.Errors;

namespace Gandalf.Droid.Areas.PairingFlow.Errors
{
    public class PairingFlowBondingFailedFragment : BasePairingFlowErrorFragment<PairingFlowBondingFailedFragment, PairingFlowBondingFailedViewModel>
    {
        protected override void SetupTitleConstraints(ConstraintSet constraintSet)
        {
            var titleTopMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 25, Resources.DisplayMetrics);

            // The title now follows the video view instead of the guideline, keeping the same 25
            // dp gap, 80% width and centring.
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.Top, _videoView.Id, ConstraintSet.Bottom, titleTopMargin);
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);

            constraintSet.ConstrainPercentWidth(_titleLabel.Id, 0.8f);
            constraintSet.SetHorizontalBias(_titleLabel.Id, 0.5f);
        }

        protected override void SetupVideoConstraints(ConstraintSet constraintSet)
        {
            // The video's top aligns with the guideline's top, and its bottom is tied to the
            // title's top. Together with the title's link to the video's bottom, the two views are
            // attached to each other vertically.
            constraintSet.Connect(_videoView.Id, ConstraintSet.Top, _topGuideline.Id, ConstraintSet.Top);
            constraintSet.Connect(_videoView.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_videoView.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.Connect(_videoView.Id, ConstraintSet.Bottom, _titleLabel.Id, ConstraintSet.Top);
        }

        protected override void SetupGuidelineConstraints(ConstraintSet constraintSet)
        {
            // Places the guideline 10% down the parent, so in a 2000 px layout the video starts at
            // 200 px instead of 600 px.
            constraintSet.SetGuidelinePercent(_topGuideline.Id, 0.1f);
        }
    }
}
