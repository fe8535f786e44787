/*
 * Pairing-flow error screen that keeps the base steps layout but repositions its image.
 */
using Android.Util;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.PairingFlow.ViewModels.Errors;

namespace Gandalf.Droid.Areas.PairingFlow.Errors
{
    public class PairingFlowSomethingWentWrongFragment :
        BasePairingFlowErrorStepsFragment<PairingFlowSomethingWentWrongFragment,
            PairingFlowSomethingWentWrongViewModel>
    {
        /// <summary>
        /// The image sits 25 dp below the navigation bar, is centered horizontally, ends at the top
        /// guideline's bottom and takes 15% of the parent's height.
        /// </summary>
        protected override void SetupImageConstraints(ConstraintSet constraintSet)
        {
            int marginTop = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 25, Resources.DisplayMetrics);
            constraintSet.Connect(_imageView.Id, ConstraintSet.Top, _navigationBar.Id, ConstraintSet.Bottom, marginTop);
            constraintSet.Connect(_imageView.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_imageView.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.Connect(_imageView.Id, ConstraintSet.Bottom, _topGuideline.Id, ConstraintSet.Bottom);
            constraintSet.ConstrainPercentHeight(_imageView.Id, 0.15f);
        }
    }
}
