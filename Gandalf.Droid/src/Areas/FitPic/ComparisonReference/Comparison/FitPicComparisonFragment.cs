/*
 * Shows the current fit and the reference fit as two side-by-side cards between the navigation bar
 * and the side buttons, both bound to the view model's SelectedItems. Tapping a card rebuilds the
 * container's constraints from a clone of its present layout: the tapped card widens, and the
 * other card keeps its measured width and is pushed toward the screen edge. Tapping the already
 * expanded card brings back the even side-by-side layout. _expandedView records which card is
 * expanded and is cleared by the normal layout.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using MvvmCross.Binding.BindingContext;
using Android.Views;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Helpers;
using Gandalf.FitPic.ViewModels;
using AndroidX.ConstraintLayout.Widget;
using ConstraintLayout = AndroidX.ConstraintLayout;
using System.Linq;
using Gandalf.Droid.Areas.FitPic.ComparisonReference.Base;
using ConstraintSet = AndroidX.ConstraintLayout.Widget.ConstraintSet;

namespace Gandalf.Droid.Areas.FitPic.ComparisonReference.Comparison
{
    public class FitPicComparisonFragment : BaseFitPicComparisonFragment<FitPicComparisonFragment, FitPicComparisonViewModel>
    {
        /// <summary>
        /// Margins are passed through GetPxValue; on the side facing the other card, each card uses
        /// half the start/end value, which is 4.
        /// </summary>
        const float CardViewMarginTop = 20f;
        const float CardViewMarginBottom = 20f;
        const float CardViewMarginStartEnd = 8f;
        /// <summary>
        /// The inset kept on the expanded card's side facing the other card; the other card starts
        /// 8 past the expanded card, so only the rest of this inset shows it.
        /// </summary>
        const int CardViewEdgeMargin = 60;

        FitPicComparisonCardView _currentFitCardView;
        FitPicComparisonCardView _referenceFitCardView;

        /// <summary>
        /// Null in the normal layout; otherwise the card whose expand layout was applied last. The
        /// tap handlers compare against it to decide whether to toggle back.
        /// </summary>
        FitPicComparisonCardView _expandedView;
        #region overrides

        protected override IEnumerable<View> CreateControls(Context context)
        {
            return base.CreateControls(context)
                .Append(CreateCurrentFitCardView(context))
                .Append(CreateReferenceFitCardView(context));
        }

        View CreateCurrentFitCardView(Context context)
        {
            _currentFitCardView = new FitPicComparisonCardView(context, FitType.Current, GetScreenWidth());
            // Each card's tap goes through DidSelect, which either expands that card or restores
            // the normal layout.
            _currentFitCardView.Click += OnDidSelectCurrentFitImage;

            return _currentFitCardView;
        }

        View CreateReferenceFitCardView(Context context)
        {
            _referenceFitCardView = new FitPicComparisonCardView(context, FitType.Reference, GetScreenWidth());
            _referenceFitCardView.Click += OnDidSelectReferenceFitImage;

            return _referenceFitCardView;
        }

        protected override void Bind(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<FitPicComparisonFragment, FitPicComparisonViewModel> set)
        {
            base.Bind(set);

            // Both cards are bound to the same SelectedItems list; they differ only in the FitType
            // passed when they were created.
            set.Bind(_currentFitCardView)
                .For(nameof(_currentFitCardView.Items))
                .To(vm => vm.SelectedItems);

            set.Bind(_referenceFitCardView)
                .For(nameof(_currentFitCardView.Items))
                .To(vm => vm.SelectedItems);
        }

        /// <summary>
        /// The first layout is always the normal one, so _expandedView starts out null.
        /// </summary>
        protected override void SetupConstraints(ConstraintSet constraintSet)
        {
            base.SetupConstraints(constraintSet);

            SetupNormalImageConstraint(constraintSet);
        }
        #endregion


        void SetupNormalImageConstraint(ConstraintSet constraintSet)
        {
            _expandedView = null;
            // Vertically, each card runs from 20 below the navigation bar to 20 above the right
            // button; the right button is Invisible rather than Gone, so it still serves as an
            // anchor.
            constraintSet.Connect(_currentFitCardView.Id, (int)ConstraintType.Top, _navigationBar.Id, (int)ConstraintType.Bottom, this.Context.GetPxValue(CardViewMarginTop));
            constraintSet.Connect(_currentFitCardView.Id, (int)ConstraintType.Bottom, _rightButton.Id, (int)ConstraintType.Top, this.Context.GetPxValue(CardViewMarginBottom));
            constraintSet.Connect(_currentFitCardView.Id, (int)ConstraintType.Start, (int)ParentId.Parent, (int)ConstraintType.Start, this.Context.GetPxValue(CardViewMarginStartEnd));
            constraintSet.Connect(_currentFitCardView.Id, (int)ConstraintType.End, _referenceFitCardView.Id, (int)ConstraintType.Start, this.Context.GetPxValue(CardViewMarginStartEnd / 2));
            // Both cards use Spread width, so their horizontal size comes from the side
            // constraints that link them to the parent and to each other.
            constraintSet.ConstrainWidth(_currentFitCardView.Id, (int)Dimension.Spread);

            constraintSet.Connect(_referenceFitCardView.Id, (int)ConstraintType.Top, _navigationBar.Id, (int)ConstraintType.Bottom, this.Context.GetPxValue(CardViewMarginTop));
            constraintSet.Connect(_referenceFitCardView.Id, (int)ConstraintType.Bottom, _rightButton.Id, (int)ConstraintType.Top, this.Context.GetPxValue(CardViewMarginBottom));
            constraintSet.Connect(_referenceFitCardView.Id, (int)ConstraintType.Start, _currentFitCardView.Id, (int)ConstraintType.End, this.Context.GetPxValue(CardViewMarginStartEnd / 2));
            constraintSet.Connect(_referenceFitCardView.Id, (int)ConstraintType.End, (int)ParentId.Parent, (int)ConstraintType.End, this.Context.GetPxValue(CardViewMarginStartEnd));
            constraintSet.ConstrainWidth(_referenceFitCardView.Id, (int)Dimension.Spread);


        }

        /// <summary>
        /// Only horizontal constraints change here; the vertical ones from the normal layout carry
        /// over through the set cloned in DidSelect.
        /// </summary>
        void SetupCurrentImageExpandedConstraint(ConstraintSet constraintSet)
        {
            _expandedView = _currentFitCardView;
            constraintSet.Connect(_currentFitCardView.Id, (int)ConstraintType.Start, (int)ParentId.Parent, (int)ConstraintType.Start, this.Context.GetPxValue(CardViewMarginStartEnd));
            constraintSet.Connect(_currentFitCardView.Id, (int)ConstraintType.End, (int)ParentId.Parent, (int)ConstraintType.End, this.Context.GetPxValue(CardViewEdgeMargin));
            constraintSet.ConstrainWidth(_currentFitCardView.Id, (int)Dimension.Spread);

            constraintSet.Connect(_referenceFitCardView.Id, (int)ConstraintType.Start, _currentFitCardView.Id, (int)ConstraintType.End, this.Context.GetPxValue(CardViewMarginStartEnd));
            // With its end cleared and its width fixed to its present measured Width, the
            // reference card keeps its size and is pushed to the right of the expanded card.
            constraintSet.Clear(_referenceFitCardView.Id, (int)ConstraintType.End);

            constraintSet.ConstrainWidth(_referenceFitCardView.Id, _referenceFitCardView.Width);
        }

        /// <summary>
        /// Mirror for the reference card: the current card loses its start constraint, keeps its
        /// measured width and sits 8 left of the reference card, which spans from 60 off the parent
        /// start to 8 off the parent end.
        /// </summary>
        void SetupReferenceImageExpandedConstraint(ConstraintSet constraintSet)
        {
            _expandedView = _referenceFitCardView;
            constraintSet.Clear(_currentFitCardView.Id, (int)ConstraintType.Start);
            constraintSet.ConstrainWidth(_currentFitCardView.Id, _currentFitCardView.Width);
            constraintSet.Connect(_currentFitCardView.Id, (int)ConstraintType.End, _referenceFitCardView.Id, (int)ConstraintType.Start, this.Context.GetPxValue(CardViewMarginStartEnd));

            constraintSet.Connect(_referenceFitCardView.Id, (int)ConstraintType.Start, (int)ParentId.Parent, (int)ConstraintType.Start, this.Context.GetPxValue(CardViewEdgeMargin));
            constraintSet.Connect(_referenceFitCardView.Id, (int)ConstraintType.End, (int)ParentId.Parent, (int)ConstraintType.End, this.Context.GetPxValue(CardViewMarginStartEnd));
            constraintSet.ConstrainWidth(_referenceFitCardView.Id, (int)Dimension.Spread);
        }

        void OnDidSelectCurrentFitImage(object sender, EventArgs e) 
        { 
            // Tapping the expanded card collapses it; any other tap expands this card, including
            // when the other card was the expanded one.
            var setNormal = _expandedView == _currentFitCardView;
            DidSelect(SetupCurrentImageExpandedConstraint, setNormal);
        }

        void OnDidSelectReferenceFitImage(object sender, EventArgs e)
        {
            var setNormal = _expandedView == _referenceFitCardView;
            DidSelect(SetupReferenceImageExpandedConstraint, setNormal);
        }

        /// <summary>
        /// Clone copies the container's present constraints, so the expand methods only overwrite
        /// horizontal links. For example, with the current card expanded, a tap on the reference
        /// card gives setNormal false, and the reference expand is applied over the cloned
        /// expanded-current layout; the current card's fixed width is then its expanded Width.
        /// </summary>
        void DidSelect(Action<ConstraintSet> expandMethod, bool setNormal)
        {
            var constraintSet = new ConstraintSet();
            constraintSet.Clone(_container);

            if (setNormal)
            {
                SetupNormalImageConstraint(constraintSet);
            }
            else
            {
                expandMethod(constraintSet);
            }
            // Applies the new constraints to the container's children.
            constraintSet.ApplyTo(_container);
        }

        
    }
}
