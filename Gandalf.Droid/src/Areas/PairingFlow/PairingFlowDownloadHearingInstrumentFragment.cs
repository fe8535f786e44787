/*
 * Download-progress pairing screen. Below the navigation bar it adds a container holding a
 * circular-style progress bar, a progress label and a success icon, then binds them to the view
 * model. All three children are centred in the same RelativeLayout, so they overlap. The bindings
 * decide which of them show: the label or the success icon, depending on whether a success image
 * path is set. The title hangs below the container, and the primary button is pinned near the
 * bottom. CreateControls must run before Bind and SetupConstraints, because both use the fields it
 * assigns.
 */
using System.Collections.Generic;
using Android.Views;
using Android.Content;
using Gandalf.PairingFlow.ViewModels;
using Android.Widget;
using FFImageLoading.Cross;
using MvvmCross.Binding.BindingContext;
using Gandalf.Droid.Cross.Converters;
using MvvmCross.Platforms.Android.Binding;
using Android.Util;
using AndroidX.ConstraintLayout.Widget;
using Android.Graphics.Drawables;
using Gandalf.Droid.Shared.ViewControls;
using System.Linq;

namespace Gandalf.Droid.Areas.PairingFlow
{
    public class PairingFlowDownloadHearingInstrumentFragment : BasePairingFlowFragment<PairingFlowDownloadHearingInstrumentFragment, PairingFlowDownloadHearingInstrumentViewModel>
    {
        /// <summary>
        /// Container for the progress bar, label and success image. Its visibility is bound to
        /// ShowDownloadContainer, and the title is placed relative to it.
        /// </summary>
        protected RelativeLayout _downloadProgressContainer;
        protected ProgressBar _downloadProgressBar;
        protected MvxCachedImageView _downloadSuccessImage;
        protected LabelControl _downloadProgressText;

        protected override IEnumerable<View> CreateControls(Context context)
        {
            return base.CreateControls(context).Append(CreateDownloadProgressControls(context));
        }

        protected virtual View CreateDownloadProgressControls(Context context)
        {
            // Created with a 0 by 0 size so its actual size comes from the start, end and
            // percent-height constraints in SetupDownloadProgressConstraints.
            _downloadProgressContainer = new RelativeLayout(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0)
            };

            // Gravity centre, together with the CenterInParent rules on each child, stacks the
            // bar, label and icon at one central point.
            _downloadProgressContainer.SetGravity(GravityFlags.Center);

            // The progress drawable draws the filled part and the background drawable draws the
            // unfilled track behind it.
            var drawable = context.GetDrawable(Resource.Drawable.download_progress_gray_style);
            var background = context.GetDrawable(Resource.Drawable.progress_big_gray_style);

            // 100 dp square for the progress bar, about 263 px at density 2.625, cast to int.
            var imageSize = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 100, Resources.DisplayMetrics);

            // Uses the horizontal style with Indeterminate false so Progress is drawn as a
            // determinate value. The custom drawables replace the default bar look.
            _downloadProgressBar = new ProgressBar(context, null, 0, Android.Resource.Attribute.ProgressBarStyleHorizontal)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new RelativeLayout.LayoutParams(imageSize, imageSize),
                Indeterminate = false,
                ProgressDrawable = drawable,
                Background = background
            };

            // Reads back the RelativeLayout params set just above, adds CenterInParent, and
            // assigns them again so the rule is applied.
            var imageLayoutParams = (RelativeLayout.LayoutParams)_downloadProgressBar.LayoutParameters;
            imageLayoutParams.AddRule(LayoutRules.CenterInParent);
            _downloadProgressBar.LayoutParameters = imageLayoutParams;

            // WrapContent keeps the label only as large as its text, so it fits inside the 100 dp
            // progress bar when both are centred.
            _downloadProgressText = new LabelControl(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            };

            var labelLayoutParams = (RelativeLayout.LayoutParams)_downloadProgressText.LayoutParameters;
            labelLayoutParams.AddRule(LayoutRules.CenterInParent);
            _downloadProgressText.LayoutParameters = labelLayoutParams;

            // 24 dp square for the success icon, 48 px at density 2.0, which is much smaller than
            // the progress bar it sits on.
            var successimageSize = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 24, Resources.DisplayMetrics);

            _downloadSuccessImage = new MvxCachedImageView(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new RelativeLayout.LayoutParams(successimageSize, successimageSize)
            };

            var successimageLayoutParams = (RelativeLayout.LayoutParams)_downloadSuccessImage.LayoutParameters;
            successimageLayoutParams.AddRule(LayoutRules.CenterInParent);
            _downloadSuccessImage.LayoutParameters = successimageLayoutParams;

            // The add order sets the drawing order: the bar is at the bottom, then the label, then
            // the success icon on top.
            _downloadProgressContainer.AddView(_downloadProgressBar);
            _downloadProgressContainer.AddView(_downloadProgressText);
            _downloadProgressContainer.AddView(_downloadSuccessImage);

            return _downloadProgressContainer;
        }

        protected override void Bind(MvxFluentBindingDescriptionSet<PairingFlowDownloadHearingInstrumentFragment, PairingFlowDownloadHearingInstrumentViewModel> set)
        {
            // The base bindings are added first, then the download-progress bindings, so both sets
            // live in the same binding set.
            base.Bind(set);
            BindDownloadProgress(set);
        }

        protected virtual void BindDownloadProgress(MvxFluentBindingDescriptionSet<PairingFlowDownloadHearingInstrumentFragment, PairingFlowDownloadHearingInstrumentViewModel> set)
        {
            set.Bind(_downloadProgressContainer).For(v => v.Visibility).To(vm => vm.ShowDownloadContainer).WithConversion<VisibilityValueConverter>();
            // The default ProgressBar maximum is 100 and Max is not changed here, so a percentage
            // value of 40 fills 40% of the bar.
            set.Bind(_downloadProgressBar).For(v => v.Progress).To(vm => vm.DownloadProgressPercentage);
            set.Bind(_downloadProgressText).To(vm => vm.DownloadProgressText);
            // The label's Hidden state and the icon's Visible state are both bound to
            // DownloadSuccessImagePath. When the path is set, the text hides and the icon shows in
            // its place.
            set.Bind(_downloadProgressText).For(v => v.BindHidden()).To(vm => vm.DownloadSuccessImagePath);
            // The same path also picks the drawable resource shown by the success icon, by
            // resource name.
            set.Bind(_downloadSuccessImage).For(v => v.BindResourceName()).To(vm => vm.DownloadSuccessImagePath);
            set.Bind(_downloadSuccessImage).For(v => v.BindVisible()).To(vm => vm.DownloadSuccessImagePath);
        }

        protected override void SetupConstraints(ConstraintSet constraintSet)
        {
            // The base constraints are applied first, and then the container is placed below the
            // navigation bar.
            base.SetupConstraints(constraintSet);

            SetupDownloadProgressConstraints(constraintSet);
        }

        protected override void SetupTitleConstraints(ConstraintSet constraintSet)
        {
            var titleTopMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 25, Resources.DisplayMetrics);

            // The title sits 25 dp below the progress container, is 80% of the width and is
            // centred.
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.Top, _downloadProgressContainer.Id, ConstraintSet.Bottom, titleTopMargin);
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.ConstrainPercentWidth(_titleLabel.Id, 0.8f);
            constraintSet.SetHorizontalBias(_titleLabel.Id, 0.5f);
        }

        protected override void SetupPrimaryButtonConstraints(ConstraintSet constraintSet)
        {
            // The primary button is 40 dp above the parent's bottom edge, 80 px at density 2.0,
            // with a width of 95% of the parent and centred.
            var primaryBtnBottomMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 40, Resources.DisplayMetrics);

            constraintSet.Connect(_primaryButton.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom, primaryBtnBottomMargin);
            constraintSet.Connect(_primaryButton.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_primaryButton.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.ConstrainPercentWidth(_primaryButton.Id, 0.95f);
            constraintSet.SetHorizontalBias(_primaryButton.Id, 0.5f);
        }

        protected virtual void SetupDownloadProgressConstraints(ConstraintSet constraintSet)
        {
            // The container spans the full width below the navigation bar, and its height is 30%
            // of the parent's height.
            constraintSet.Connect(_downloadProgressContainer.Id, ConstraintSet.Top, _navigationBar.Id, ConstraintSet.Bottom);
            constraintSet.Connect(_downloadProgressContainer.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_downloadProgressContainer.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.ConstrainPercentHeight(_downloadProgressContainer.Id, 0.3f);

            constraintSet.Connect(_downloadProgressBar.Id, ConstraintSet.Top, _navigationBar.Id, ConstraintSet.Bottom);
            constraintSet.Connect(_downloadProgressBar.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_downloadProgressBar.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.Connect(_downloadProgressBar.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
        }
    }
}
