/*
 * Lays out pairing-flow screens that list steps: a recycler view fills the space between the title
 * and the primary button, and each item of the view model's Steps collection is drawn with the
 * view_pairing_flow_step layout. Controls, bindings and constraints extend the base stages after
 * calling them, so the activity indicator from BasePairingFlowFragment stays in place. The adapter
 * is built while creating controls and bound to Steps in BindRecyclerControls, so creation must
 * come before binding.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.PairingFlow.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Gandalf.Droid.Areas.PairingFlow
{
    /// <summary>
    /// A base pairing flow steps fragment.
    /// </summary>
    public class BasePairingFlowStepsFragment<TFragment, TViewModel> : BasePairingFlowFragment<TFragment, TViewModel> 
        where TFragment : BasePairingFlowStepsFragment<TFragment, TViewModel>
        where TViewModel : BasePairingFlowStepsViewModel
    {
        #region Protected Controls
        
        protected MvxRecyclerView _recyclerView;
        protected MvxRecyclerAdapter _recyclerAdapter;
        
        #endregion
        
        #region Controls

        protected override IEnumerable<View> CreateControls(Context context)
        {
            return base.CreateControls(context).Append(CreateRecyclerControls(context));
        }

        protected virtual View CreateRecyclerControls(Context context)
        {
            // Width and height 0 let the constraints size the view: full width between the
            // parent's edges and the height left over between title and button.
            _recyclerView = new MvxRecyclerView(context, null)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0,
                                                              0),
                ItemTemplateId = Resource.Layout.view_pairing_flow_step
            };
            
            // The adapter shares the fragment's binding context so item views can bind to each
            // step; BindRecyclerControls relies on it already existing.
            _recyclerAdapter = new MvxRecyclerAdapter((IMvxAndroidBindingContext)BindingContext);
            _recyclerView.Adapter = _recyclerAdapter;
            _recyclerView.OverScrollMode = OverScrollMode.Never;

            return _recyclerView;
        }
        
        #endregion
        
        #region Bindings
        
        protected override void Bind(MvxFluentBindingDescriptionSet<TFragment, TViewModel> set)
        {
            base.Bind(set);
            
            BindRecyclerControls(set);
        }

        protected virtual void BindRecyclerControls(MvxFluentBindingDescriptionSet<TFragment, TViewModel> set)
        {
            set.Bind(_recyclerAdapter).For(v => v.ItemsSource).To(vm => vm.Steps);
        }
        
        #endregion
        
        #region Contraints
        
        /// <summary>
        /// Sets the constraints.
        /// </summary>
        protected override void SetupConstraints(ConstraintSet constraintSet)
        {
            base.SetupConstraints(constraintSet);
            
            SetupRecyclerControlConstraints(constraintSet);
        }
        
        protected override void SetupPrimaryButtonConstraints(ConstraintSet constraintSet)
        {
            // Converts 40 dp to pixels for the current density, truncating the result: at density
            // 2.625, 40 × 2.625 = 105 px.
            var marginBottom = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 40f, Resources.DisplayMetrics);
            
            // The button's top and the recycler's bottom point at each other, linking the two
            // vertically; with its bottom pinned 40 dp above the parent's bottom, the button stays
            // low and the recycler takes the rest of the height.
            constraintSet.Connect(_primaryButton.Id, ConstraintSet.Top, _recyclerView.Id, ConstraintSet.Bottom);
            constraintSet.Connect(_primaryButton.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom, marginBottom);
            constraintSet.Connect(_primaryButton.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_primaryButton.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            // 95% of the parent width, centred by the 0.5 bias.
            constraintSet.ConstrainPercentWidth(_primaryButton.Id, 0.95f);
            constraintSet.SetHorizontalBias(_primaryButton.Id, 0.5f);
        }
        
        protected virtual void SetupRecyclerControlConstraints(ConstraintSet constraintSet)
        {
            // 25 dp becomes 65 px at density 2.625, because the cast truncates 65.625.
            var marginTop = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 25f, Resources.DisplayMetrics);
            
            constraintSet.Connect(_recyclerView.Id, ConstraintSet.Top, _titleLabel.Id, ConstraintSet.Bottom, marginTop);
            constraintSet.Connect(_recyclerView.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_recyclerView.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.Connect(_recyclerView.Id, ConstraintSet.Bottom, _primaryButton.Id, ConstraintSet.Top);
        }
        
        #endregion
    }
}
