/*
 * Shared layout for the not-compatible hearing aid error screens, which pins the primary button
 * near the bottom and centers it. The three concrete fragments here only choose their view models.
 */
using Android.Util;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.PairingFlow.ViewModels.Errors;

namespace Gandalf.Droid.Areas.PairingFlow.Errors
{
    public abstract class BasePairingFlowNotCompatibleHearingAidFragment<TViewModel> :
        BasePairingFlowErrorFragment<BasePairingFlowNotCompatibleHearingAidFragment<TViewModel>, TViewModel>
        where TViewModel : BasePairingFlowErrorViewModel
    {
        /// <summary>
        /// The 40 dp margin, though named marginTop, is applied at the bottom edge. The button
        /// spans 95% of the parent width and the 0.5 bias centers it; a 400 px parent, for example,
        /// gives a 380 px button with 10 px on each side.
        /// </summary>
        protected override void SetupPrimaryButtonConstraints(ConstraintSet constraintSet)
        {
            int marginTop = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 40, Resources.DisplayMetrics);
            constraintSet.Connect(_primaryButton.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom, marginTop);
            constraintSet.Connect(_primaryButton.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_primaryButton.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.ConstrainPercentWidth(_primaryButton.Id, 0.95f);
            constraintSet.SetHorizontalBias(_primaryButton.Id, 0.5f);
        }
    }

    public class PairingFlowNotCompatibleHearingAidGoToStoreFragment :
        BasePairingFlowNotCompatibleHearingAidFragment<PairingFlowNotCompatibleHearingAidGoToStoreViewModel>
    {
    }

    public class PairingFlowNotCompatibleHearingAidOpenInstalledAppFragment :
        BasePairingFlowNotCompatibleHearingAidFragment<PairingFlowNotCompatibleHearingAidOpenInstalledAppViewModel>
    {
    }

    public class PairingFlowNotCompatibleHearingAidGoToDemoModeAppView :
        BasePairingFlowNotCompatibleHearingAidFragment<PairingFlowNotCompatibleHearingAidGoToDemoModeAppViewModel>
    {
    }
}
