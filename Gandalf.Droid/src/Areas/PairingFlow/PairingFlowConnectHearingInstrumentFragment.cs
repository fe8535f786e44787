/*
 * Lays out the hearing-instrument connection screen from top to bottom as navigation bar, video,
 * then title, with the primary button pinned near the bottom. The button stays hidden unless the
 * view model's PrimaryActionVisible is true. The video and title overrides anchor to each other,
 * so changing one usually needs the other changed too.
 */
using Gandalf.Droid.Cross.Converters;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.PairingFlow.ViewModels;
using MvvmCross.Binding.BindingContext;
using Android.Util;
using AndroidX.ConstraintLayout.Widget;

namespace Gandalf.Droid.Areas.PairingFlow
{
    public class PairingFlowConnectHearingInstrumentFragment : BasePairingFlowFragment<PairingFlowConnectHearingInstrumentFragment, PairingFlowConnectHearingInstrumentViewModel>
    {
        #region Bindings

        protected override void Bind(MvxFluentBindingDescriptionSet<PairingFlowConnectHearingInstrumentFragment, PairingFlowConnectHearingInstrumentViewModel> set)
        {
            base.Bind(set);
            
            // Added after the base bindings, so the button's visibility follows
            // PrimaryActionVisible through VisibilityValueConverter.
            set.Bind(_primaryButton).For(v => v.Visibility).To(vm => vm.PrimaryActionVisible).WithConversion<VisibilityValueConverter>();
        }
        
        #endregion
        
        #region Contraints
        
        protected override void SetupTitleConstraints(ConstraintSet constraintSet)
        {
            var marginTop = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 40f, Resources.DisplayMetrics);
            
            // The title's top points to the video's bottom while the video's bottom points to the
            // title's top, linking the two vertically.
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.Top, _videoView.Id, ConstraintSet.Bottom, marginTop);
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            // 80% of the parent width, centred by the 0.5 bias; on a 1080 px wide parent that is
            // 864 px.
            constraintSet.ConstrainPercentWidth(_titleLabel.Id, 0.8f);
            constraintSet.SetHorizontalBias(_titleLabel.Id, 0.5f);
        }
        
        protected override void SetupPrimaryButtonConstraints(ConstraintSet constraintSet)
        {
            var marginBottom = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 40f, Resources.DisplayMetrics);
            
            // Only the bottom is anchored, 40 dp above the parent's bottom, so the button's
            // position does not depend on the video or the title.
            constraintSet.Connect(_primaryButton.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom, marginBottom);
            constraintSet.Connect(_primaryButton.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_primaryButton.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.ConstrainPercentWidth(_primaryButton.Id, 0.95f);
            constraintSet.SetHorizontalBias(_primaryButton.Id, 0.5f);
        }
        
        protected override void SetupVideoConstraints(ConstraintSet constraintSet)
        {
            var marginTop = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 50f, Resources.DisplayMetrics);
            
            constraintSet.Connect(_videoView.Id, ConstraintSet.Top, _navigationBar.Id, ConstraintSet.Bottom, marginTop);
            // Asks for 30% of the parent's height; on a 2000 px tall parent that is 600 px.
            constraintSet.ConstrainPercentHeight(_videoView.Id, 0.3f);
            constraintSet.Connect(_videoView.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_videoView.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.Connect(_videoView.Id, ConstraintSet.Bottom, _titleLabel.Id, ConstraintSet.Top);
        }
        
        #endregion
    }
}
