/*
 * Adds a shared activity indicator to every pairing-flow screen on top of the standard fragment's
 * controls, bindings and constraints. Each stage (creating controls, binding, setting constraints)
 * calls the base stage first and then adds the indicator step, so subclasses that chain the same
 * way stack their additions. The indicator is created in CreateActivityIndicatorControl and kept
 * in _activityIndicator, which the binding and constraint steps read, so controls must be created
 * before Bind or SetupConstraints run.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.Droid.Areas.Base;
using Gandalf.Droid.Cross.Converters;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.PairingFlow.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.PairingFlow
{
    /// <summary>
    /// A base pairing flow fragment.
    /// </summary>
    [MvxFragmentPresentation(typeof(PairingFlowRootViewModel), Resource.Id.content_layout, false)]
    public abstract class BasePairingFlowFragment<TFragment, TViewModel> : BaseStandardFragment<TFragment, TViewModel>, IPairingFlowView 
        where TFragment : BasePairingFlowFragment<TFragment, TViewModel> 
        where TViewModel : BasePairingFlowViewModel
    {
        #region Protected Controls

        /// <summary>
        /// Set as a side effect of CreateActivityIndicatorControl; stays null if an override
        /// returns a view without assigning it.
        /// </summary>
        protected GNActivityIndicator _activityIndicator;
        
        #endregion

        #region Controls

        protected override IEnumerable<View> CreateControls(Context context)
        {
            return base.CreateControls(context).Append(CreateActivityIndicatorControl(context));
        }

        protected virtual View CreateActivityIndicatorControl(Context context)
        {
            // Width 0 lets the ConstraintSet decide it, here 95% of the parent; the assignment
            // expression stores the view in the field and returns it in one step.
            return _activityIndicator = new GNActivityIndicator(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 
                                                              ViewGroup.LayoutParams.WrapContent)
            };
        }
        
        #endregion
        
        #region Bindings
        
        protected override void Bind(MvxFluentBindingDescriptionSet<TFragment, TViewModel> set)
        {
            base.Bind(set);
            
            BindProgressControls(set);
        }

        protected virtual void BindProgressControls(MvxFluentBindingDescriptionSet<TFragment, TViewModel> set)
        {
            // Skips both indicator bindings when no indicator was assigned, leaving the other
            // bindings in place.
            if (_activityIndicator == null) return;
            
            set.Bind(_activityIndicator).To(vm => vm.ActivityIndicator);
            // VisibilityValueConverter maps IsProgressing to Visibility, so the indicator shows
            // only while the view model reports progress.
            set.Bind(_activityIndicator).For(v => v.Visibility).To(vm => vm.IsProgressing).WithConversion<VisibilityValueConverter>();
        }
        
        #endregion
        
        #region Contraints

        /// <summary>
        /// Sets the constraints.
        /// </summary>
        protected override void SetupConstraints(ConstraintSet constraintSet)
        {
            base.SetupConstraints(constraintSet);

            SetupProgressContainerConstraints(constraintSet);
        }

        protected virtual void SetupProgressContainerConstraints(ConstraintSet constraintSet)
        {
            // Top and bottom are tied to the primary button's, so the indicator is vertically
            // centred on the button and overlaps it.
            constraintSet.Connect(_activityIndicator.Id, ConstraintSet.Top, _primaryButton.Id, ConstraintSet.Top);
            constraintSet.Connect(_activityIndicator.Id, ConstraintSet.Bottom, _primaryButton.Id, ConstraintSet.Bottom);
            constraintSet.Connect(_activityIndicator.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_activityIndicator.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.ConstrainPercentWidth(_activityIndicator.Id, 0.95f);
        }
        
        #endregion
    }
}
