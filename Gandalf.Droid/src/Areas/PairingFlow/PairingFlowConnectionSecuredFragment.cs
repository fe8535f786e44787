/*
 * Shows a secure-connection image as a small overlay on the base fragment's _imageView, choosing
 * the image by resource name from the view model's SecureImagePath. Controls, bindings and
 * constraints each run the base stage first and then add the overlay step. The primary button is
 * pinned near the bottom without reference to the other views. The overlay's constraints reference
 * _imageView, so that view must exist when SetupConstraints runs.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using FFImageLoading.Cross;
using Gandalf.Droid.Cross.Converters;
using Gandalf.Droid.Shared;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.PairingFlow.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;

namespace Gandalf.Droid.Areas.PairingFlow
{
    /// <summary>
    /// A pairing flow fragment that shows the secured connection image.
    /// </summary>
    public class PairingFlowConnectionSecuredFragment : BasePairingFlowFragment<PairingFlowConnectionSecuredFragment, PairingFlowConnectionSecuredViewModel>
    {
        #region Private Controls
        
        /// <summary>
        /// Created in CreateSecureImageControls; the bindings and constraints read it afterwards.
        /// </summary>
        private MvxCachedImageView _secureImageView;
        
        #endregion
        
        #region Controls

        protected override IEnumerable<View> CreateControls(Context context)
        {
            return base.CreateControls(context).Append(CreateSecureImageControls(context));
        }

        protected virtual View CreateSecureImageControls(Context context)
        {
            // Width and height 0 leave both to the constraints: the height follows _imageView's
            // top and bottom, and the width is set as a percentage of the parent.
            _secureImageView = new MvxCachedImageView(context)
            {
                Id = View.GenerateViewId(), 
                LayoutParameters = new ViewGroup.LayoutParams(0, 
                                                              0)
            };
            
            return _secureImageView;
        }
        
        #endregion
        
        #region Bindings

        protected override void Bind(MvxFluentBindingDescriptionSet<PairingFlowConnectionSecuredFragment, PairingFlowConnectionSecuredViewModel> set)
        {
            base.Bind(set);
            
            BindSecureImage(set);
        }

        protected virtual void BindSecureImage(MvxFluentBindingDescriptionSet<PairingFlowConnectionSecuredFragment, PairingFlowConnectionSecuredViewModel> set)
        {
            // Setup the bindings to display the correct asset
            set.Bind(_secureImageView).For(v => v.BindResourceName()).To(vm => vm.SecureImagePath);

            // Also bind the Activity Indicator
            set.Bind(_activityIndicator).To(vm => vm.ActivityIndicator);
            // Uses the same ActivityIndicator and IsProgressing properties as
            // BasePairingFlowFragment.BindProgressControls.
            set.Bind(_activityIndicator).For(v => v.Visibility).To(vm => vm.IsProgressing).WithConversion<VisibilityValueConverter>();
        }
        
        #endregion

        #region Contraints

        protected override void SetupConstraints(ConstraintSet constraintSet)
        {
            base.SetupConstraints(constraintSet);
            
            SetupSecureImageConstraints(constraintSet);
        }

        protected override void SetupPrimaryButtonConstraints(ConstraintSet constraintSet)
        {
            var marginBottom = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 40f, Resources.DisplayMetrics);
            
            // Only the bottom is anchored, 40 dp above the parent's bottom, with 95% width centred
            // by the 0.5 bias.
            constraintSet.Connect(_primaryButton.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom, marginBottom);
            constraintSet.Connect(_primaryButton.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_primaryButton.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.ConstrainPercentWidth(_primaryButton.Id, 0.95f);
            constraintSet.SetHorizontalBias(_primaryButton.Id, 0.5f);
        }

        protected virtual void SetupSecureImageConstraints(ConstraintSet constraintSet)
        {
            // Tying all four edges to _imageView's edges centres the overlay on that image.
            constraintSet.Connect(_secureImageView.Id, ConstraintSet.Top, _imageView.Id, ConstraintSet.Top);
            constraintSet.Connect(_secureImageView.Id, ConstraintSet.Start, _imageView.Id, ConstraintSet.Start);
            constraintSet.Connect(_secureImageView.Id, ConstraintSet.Bottom, _imageView.Id, ConstraintSet.Bottom);
            constraintSet.Connect(_secureImageView.Id, ConstraintSet.End, _imageView.Id, ConstraintSet.End);
            // 15% of the parent width, for example 162 px on a 1080 px wide parent.
            constraintSet.ConstrainPercentWidth(_secureImageView.Id, 0.15f);
        }
        
        #endregion
    }
}
