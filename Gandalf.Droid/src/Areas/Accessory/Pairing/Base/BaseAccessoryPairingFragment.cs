/*
 * Base for the pairing screens: it adds an activity indicator on top of the primary button, binds
 * it to the view model's ActivityIndicator, and shows or hides it from IsProgressing. Controls,
 * bindings and constraints each extend the BaseStandardFragment step by calling the base first.
 * The indicator is positioned using _primaryButton, so the base constraints must have set up that
 * button before this step runs.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using System.Linq;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.Accessory.Pairing.Base;
using Gandalf.Droid.Areas.Base;
using MvvmCross.Binding.BindingContext;
using System.Collections.Generic;
using Gandalf.Droid.Cross.Converters;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android;

namespace Gandalf.Droid.Areas.Accessory.Pairing.Base
{
    /// <summary>
    /// Places the fragment in the VS_Container view of the host presented for
    /// AccessoryPairingRootViewModel.
    /// </summary>
    [MvxFragmentPresentation(typeof(AccessoryPairingRootViewModel), AppStrings.Android.Shared.Resource.Id.VS_Container, false, int.MinValue, int.MinValue, int.MinValue, int.MinValue, int.MinValue, null, false, null, "", MvxPopBackStack.Inclusive, false)]
    public abstract class BaseAccessoryPairingFragment<TFragment, TViewModel> : BaseStandardFragment<TFragment, TViewModel>
        where TFragment : BaseAccessoryPairingFragment<TFragment, TViewModel>
        where TViewModel : BaseAccessoryPairingViewModel
    {
        /// <summary>
        /// Stays null until CreateActivityIndicatorControl runs; subclasses may replace that
        /// method.
        /// </summary>
        protected GNActivityIndicator _activityIndicator = default!;

        protected override IEnumerable<View> CreateControls(Context context)
        {
            return base.CreateControls(context)
                .Append(CreateActivityIndicatorControl(context));
        }

        protected virtual View CreateActivityIndicatorControl(Context context)
        {
            // The field is assigned and returned in a single expression. A width of 0 lets the
            // constraints set the width, and the height wraps the indicator.
            return _activityIndicator = new GNActivityIndicator(context!)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, LinearLayout.LayoutParams.WrapContent),
            };

        }

        protected override void Bind(MvxFluentBindingDescriptionSet<TFragment, TViewModel> set)
        {
            base.Bind(set);

            BindProgressControls(set);
        }


        protected virtual void BindProgressControls(MvxFluentBindingDescriptionSet<TFragment, TViewModel> set)
        {
            // Skips both bindings if an override of CreateActivityIndicatorControl never assigned
            // the field, so no binding is made on a null target.
            if (_activityIndicator != null)
            {
                // With no For target given, MvvmCross binds to the indicator's default binding
                // property.
                set.Bind(_activityIndicator)
                    .To(vm => vm.ActivityIndicator);

                // IsProgressing is turned into a View visibility value by
                // VisibilityValueConverter, so the indicator appears only while the view model
                // reports progress.
                set.Bind(_activityIndicator)
                    .For(v => v.Visibility)
                    .To(vm => vm.IsProgressing)
                    .WithConversion<VisibilityValueConverter>();
            }
        }

        protected override void SetupConstraints(ConstraintSet constraintSet)
        {
            base.SetupConstraints(constraintSet);
            SetupProgressContainerConstraints(constraintSet);
        }

        protected virtual void SetupProgressContainerConstraints(ConstraintSet constraintSet)
        {
            // Top and bottom are attached to the primary button's own top and bottom, which
            // centers the indicator vertically over the button. Start and end go to the parent,
            // and the width is set to 85% of the parent.
            constraintSet.Connect(_activityIndicator!.Id, ConstraintSet.Top, _primaryButton!.Id, ConstraintSet.Top);
            constraintSet.Connect(_activityIndicator.Id, ConstraintSet.Bottom, _primaryButton!.Id, ConstraintSet.Bottom);
            constraintSet.Connect(_activityIndicator.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_activityIndicator.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.ConstrainPercentWidth(_activityIndicator.Id, 0.85f);
        }


    }
}
