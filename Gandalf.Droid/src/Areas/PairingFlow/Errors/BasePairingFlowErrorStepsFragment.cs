/*
 * Step-list version of the error layout. It adds the same horizontal top guideline as the
 * single-message error fragment, switches the recycler rows to an error-step cell, and hangs the
 * title under the guideline. The guideline is created in CreateControls and positioned after the
 * base constraints in SetupConstraints. The title constraints depend on _topGuideline already
 * existing.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.PairingFlow.ViewModels.Errors;

namespace Gandalf.Droid.Areas.PairingFlow.Errors
{
    public abstract class BasePairingFlowErrorStepsFragment<TFragment, TViewModel> : BasePairingFlowStepsFragment<TFragment, TViewModel>
        where TFragment : BasePairingFlowErrorStepsFragment<TFragment, TViewModel>
        where TViewModel : BasePairingFlowErrorStepsViewModel
    {
        /// <summary>
        /// Assigned only in CreateGuidelineControls. The title and guideline constraints read its
        /// Id.
        /// </summary>
        protected Guideline _topGuideline;

        protected override IEnumerable<View> CreateControls(Context context)
        {
            // The guideline is appended after the base controls, including the recycler built by
            // CreateRecyclerControls.
            return base.CreateControls(context).Append(CreateGuidelineControls(context));
        }

        protected virtual View CreateGuidelineControls(Context context)
        {
            _topGuideline = new Guideline(context)
            {
                Id = View.GenerateViewId()
            };

            // A horizontal guideline that spans the parent width with zero height. Its vertical
            // position is set only through SetGuidelinePercent.
            var guidelineParams = new ConstraintLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0)
            {
                Orientation = ConstraintLayout.LayoutParams.Horizontal
            };

            _topGuideline.LayoutParameters = guidelineParams;

            return _topGuideline;
        }

        protected override View CreateRecyclerControls(Context context)
        {
            var view = base.CreateRecyclerControls(context);
            // Replaces the item template on the recycler that the base call just built, so each
            // step row uses the error-step cell layout.
            _recyclerView.ItemTemplateId = Resource.Layout.cell_pairing_flow_error_step_item;

            return view;
        }

        protected override void SetupConstraints(ConstraintSet constraintSet)
        {
            base.SetupConstraints(constraintSet);

            SetupGuidelineConstraints(constraintSet);
        }

        protected override void SetupTitleConstraints(ConstraintSet constraintSet)
        {
            var titleTopMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 25, Resources.DisplayMetrics);

            // The title sits 25 dp below the guideline, about 50 px at density 2.0. It is 80% wide
            // and centred.
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.Top, _topGuideline.Id, ConstraintSet.Bottom, titleTopMargin);
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);

            constraintSet.ConstrainPercentWidth(_titleLabel.Id, 0.8f);
            constraintSet.SetHorizontalBias(_titleLabel.Id, 0.5f);
        }

        protected virtual void SetupGuidelineConstraints(ConstraintSet constraintSet)
        {
            // 30% of the parent height. A subclass can move the guideline by overriding this
            // method.
            constraintSet.SetGuidelinePercent(_topGuideline.Id, 0.3f);
        }
    }
}
