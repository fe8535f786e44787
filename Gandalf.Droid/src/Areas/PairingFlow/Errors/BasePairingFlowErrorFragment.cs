/*
 * Base layout for single-message pairing error screens. It adds an invisible horizontal Guideline
 * to the base controls and positions the image and title relative to it. CreateControls creates
 * the guideline and sets _topGuideline. SetupConstraints then places the guideline after the base
 * constraints have run. The image and title constraints read _topGuideline.Id, so the guideline
 * must exist before any constraint setup. Subclasses change the guideline's height by overriding
 * SetupGuidelineConstraints.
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
    public abstract class BasePairingFlowErrorFragment<TFragment, TViewModel> : BasePairingFlowFragment<TFragment, TViewModel>
        where TFragment : BasePairingFlowErrorFragment<TFragment, TViewModel>
        where TViewModel : BasePairingFlowErrorViewModel
    {
        /// <summary>
        /// Set by CreateGuidelineControls. It stays null until CreateControls has run, and every
        /// constraint method here reads its Id.
        /// </summary>
        protected Guideline _topGuideline;

        protected override IEnumerable<View> CreateControls(Context context)
        {
            // Appends the guideline after the base controls, so it becomes part of the same view
            // list that the constraints refer to.
            return base.CreateControls(context).Append(CreateGuidelineControls(context));
        }

        protected virtual View CreateGuidelineControls(Context context)
        {
            _topGuideline = new Guideline(context)
            {
                Id = View.GenerateViewId()
            };

            // Width matches the parent and height is 0. Orientation Horizontal makes it a
            // horizontal line whose vertical position comes from SetGuidelinePercent.
            var guidelineParams = new ConstraintLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0)
            {
                Orientation = ConstraintLayout.LayoutParams.Horizontal
            };

            _topGuideline.LayoutParameters = guidelineParams;

            return _topGuideline;
        }

        protected override void SetupConstraints(ConstraintSet constraintSet)
        {
            base.SetupConstraints(constraintSet);

            // Runs after the base constraints, so the guideline percent is applied on top of
            // whatever the base set.
            SetupGuidelineConstraints(constraintSet);
        }

        protected override void SetupImageConstraints(ConstraintSet constraintSet)
        {
            constraintSet.Connect(_imageView.Id, ConstraintSet.Top, _navigationBar.Id, ConstraintSet.Bottom);
            constraintSet.Connect(_imageView.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_imageView.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            // The image hangs from the navigation bar down to the guideline. Its height is 15% of
            // the parent, and a 0.5 vertical bias centres it in that band.
            constraintSet.Connect(_imageView.Id, ConstraintSet.Bottom, _topGuideline.Id, ConstraintSet.Bottom);
            constraintSet.ConstrainPercentHeight(_imageView.Id, 0.15f);
            constraintSet.SetHorizontalBias(_imageView.Id, 0.5f);
            constraintSet.SetVerticalBias(_imageView.Id, 0.5f);
        }

        protected override void SetupTitleConstraints(ConstraintSet constraintSet)
        {
            var titleTopMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 25, Resources.DisplayMetrics);

            // The title starts 25 dp below the guideline, which is about 79 px at density 3.15,
            // whatever height the image ends up with.
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.Top, _topGuideline.Id, ConstraintSet.Bottom, titleTopMargin);
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);

            constraintSet.ConstrainPercentWidth(_titleLabel.Id, 0.8f);
            constraintSet.SetHorizontalBias(_titleLabel.Id, 0.5f);
        }

        protected virtual void SetupGuidelineConstraints(ConstraintSet constraintSet)
        {
            // Places the guideline 30% of the way down the parent. In a 2000 px tall layout it
            // sits at 600 px.
            constraintSet.SetGuidelinePercent(_topGuideline.Id, 0.3f);
        }
    }
}
