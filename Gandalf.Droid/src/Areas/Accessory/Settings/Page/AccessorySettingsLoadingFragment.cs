/*
 * Shows an activity indicator on top of the base fragment's controls for the accessory settings
 * loading view model. CreateControls appends the indicator, and Bind binds its state and drives
 * its Visibility from IsProgressing through VisibilityValueConverter. SetupConstraints lays it
 * over the primary button from the base class. All three steps share _activityIndicator, so the
 * indicator must be created before binding and constraints run. The creation, binding and
 * constraint steps are virtual, so a subclass can replace each one.
 */
#nullable enable

using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Gandalf.Accessory.Settings.Page.Base;
using Gandalf.Accessory.Settings.FlowPages;
using Gandalf.Droid.Areas.Base;
using Gandalf.Droid.Cross.Converters;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Gandalf.Cross;
using ConstraintLayout = AndroidX.ConstraintLayout;

namespace Gandalf.Droid.Areas.Accessory.Settings.Page
{
    [MvxFragmentPresentation(typeof(AccessorySettingsRootViewModel), Resource.Id.content_frame)]
    public class AccessorySettingsLoadingFragment : BaseStandardFragment<AccessorySettingsLoadingFragment, AccessorySettingsLoadingViewModel>
    {
        #region Constructors

        public AccessorySettingsLoadingFragment() : base()
        {
        }

        #endregion

        #region Protected members

        /// <summary>
        /// Assigned by CreateActivityIndicatorControl. An override that does not assign it causes
        /// the bindings to be skipped and makes SetupProgressContainerConstraints throw on the
        /// null-forgiving access.
        /// </summary>
        protected GNActivityIndicator? _activityIndicator;

        #endregion

        #region Protected Methods

        protected override IEnumerable<View> CreateControls(Context context)
        {
            return base.CreateControls(context).Append(CreateActivityIndicatorControl(context));
        }

        protected virtual View CreateActivityIndicatorControl(Context context)
        {
            // A width of 0 lets the percent width set in SetupProgressContainerConstraints decide
            // the size, and the height follows the content.
            return _activityIndicator = new GNActivityIndicator(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
            };
        }

        protected override void Bind(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<AccessorySettingsLoadingFragment, AccessorySettingsLoadingViewModel> set)
        {
            base.Bind(set);
            BindProgressControls(set);
        }

        protected virtual void BindProgressControls(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<AccessorySettingsLoadingFragment, AccessorySettingsLoadingViewModel> set)
        {
            // Binding is skipped when no indicator was created, so a subclass without one still
            // binds the base controls.
            if (_activityIndicator != null)
            {
                set.Bind(_activityIndicator).To(vm => vm.ActivityIndicator);

                // IsProgressing passes through the converter into the indicator's Visibility, so
                // the indicator appears and disappears as the view model's progress state changes.
                set.Bind(_activityIndicator).For(v => v.Visibility).To(vm => vm.IsProgressing).WithConversion<VisibilityValueConverter>();
            }
        }

        protected override void SetupConstraints(AndroidX.ConstraintLayout.Widget.ConstraintSet constraintSet)
        {
            base.SetupConstraints(constraintSet);
            SetupProgressContainerConstraints(constraintSet);
        }

        protected virtual void SetupProgressContainerConstraints(AndroidX.ConstraintLayout.Widget.ConstraintSet constraintSet)
        {
            // Top and bottom both attach to the primary button's top and bottom, so the indicator
            // is centred vertically over the button. Left and right attach to the parent, which
            // centres it horizontally.
            constraintSet.Connect(_activityIndicator!.Id, AndroidX.ConstraintLayout.Widget.ConstraintSet.Top, _primaryButton.Id, AndroidX.ConstraintLayout.Widget.ConstraintSet.Top);
            constraintSet.Connect(_activityIndicator!.Id, AndroidX.ConstraintLayout.Widget.ConstraintSet.Bottom, _primaryButton.Id, AndroidX.ConstraintLayout.Widget.ConstraintSet.Bottom);
            constraintSet.Connect(_activityIndicator!.Id, AndroidX.ConstraintLayout.Widget.ConstraintSet.Left, AndroidX.ConstraintLayout.Widget.ConstraintSet.ParentId, AndroidX.ConstraintLayout.Widget.ConstraintSet.Left);
            constraintSet.Connect(_activityIndicator!.Id, AndroidX.ConstraintLayout.Widget.ConstraintSet.Right, AndroidX.ConstraintLayout.Widget.ConstraintSet.ParentId, AndroidX.ConstraintLayout.Widget.ConstraintSet.Right);
            // The indicator takes 70 percent of the parent's width, for example 700 px on a layout
            // 1000 px wide.
            constraintSet.ConstrainPercentWidth(_activityIndicator.Id, 0.7f);
        }

        #endregion
    }
}
