/*
 * Extends the pairing fragment with a recycler that lists the view model's Steps and places it
 * between the title and the primary button. Controls, bindings and constraints are each done by
 * calling the base first and then adding the recycler step. The primary button placement is
 * replaced: the button is pinned near the bottom and chained to the list above it, so the list
 * takes the height between the title and the button. Subclasses only choose the fragment and view
 * model types, or override the virtual steps to change one part.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.Core.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using System.Linq;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.Accessory.Pairing.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System.Collections.Generic;

namespace Gandalf.Droid.Areas.Accessory.Pairing.Base
{
    /// <summary>
    /// The constraints tie the view model to BaseAccessoryPairingFlowStepsViewModel, which is what
    /// makes the Steps binding below compile for every subclass.
    /// </summary>
    public abstract class BaseAccessoryPairingFlowStepsFragment<TFragment, TViewModel> : BaseAccessoryPairingFragment<TFragment, TViewModel>
        where TFragment : BaseAccessoryPairingFragment<TFragment, TViewModel>
        where TViewModel : BaseAccessoryPairingFlowStepsViewModel
    {
        /// <summary>
        /// Protected so subclasses can rebind or reposition the list; both stay null until
        /// CreateRecyclerControls runs.
        /// </summary>
        protected MvxRecyclerView _recyclerView = default!;
        protected MvxRecyclerAdapter _recyclerAdapter = default!;


        protected override IEnumerable<View> CreateControls(Context context)
        {
            return base.CreateControls(context)
                .Append(CreateRecyclerControls(context));
        }

        protected virtual View CreateRecyclerControls(Context context)
        {
            _recyclerView = new MvxRecyclerView(context, null)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0),
                ItemTemplateId = AppStrings.Android.Shared.Resource.Layout.AccessoryPairingCellViewStep,
            };

            // The adapter uses the fragment's own binding context, so each step cell binds inside
            // the page's context.
            _recyclerAdapter = new MvxRecyclerAdapter((IMvxAndroidBindingContext)BindingContext);
            _recyclerView.Adapter = _recyclerAdapter;
            _recyclerView.OverScrollMode = OverScrollMode.Never;
            return _recyclerView;
        }

        protected override void Bind(MvxFluentBindingDescriptionSet<TFragment, TViewModel> set)
        {
            base.Bind(set);
            BindRecyclerControls(set);
        }

        protected virtual void BindRecyclerControls(MvxFluentBindingDescriptionSet<TFragment, TViewModel> set)
        {
            // Only the items are bound; there is no item click binding, so step rows are display
            // only.
            set.Bind(_recyclerAdapter).For(v => v.ItemsSource).To(vm => vm.Steps);
        }

        protected override void SetupConstraints(ConstraintSet constraintSet)
        {
            base.SetupConstraints(constraintSet);
            SetupRecyclerControlConstraints(constraintSet);
        }

        protected override void SetupPrimaryButtonConstraints(ConstraintSet constraintSet)
        {
            // 40 dp converted to pixels keeps the button above the bottom edge; at a density of
            // 2.0 the margin is 80 px.
            int primaryButtonMarginBottomInPixels = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 40, Resources!.DisplayMetrics!);

            // The button top is joined to the list bottom, and the list bottom is joined to the
            // button top further down, so the two form a vertical chain.
            constraintSet.Connect(_primaryButton!.Id, ConstraintSet.Top, _recyclerView!.Id, ConstraintSet.Bottom);
            constraintSet.Connect(_primaryButton.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom, primaryButtonMarginBottomInPixels);
            constraintSet.Connect(_primaryButton.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_primaryButton.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);

            // The button takes 95% of the parent's width, and a bias of 0.5 centers it between the
            // start and end edges.
            constraintSet.ConstrainPercentWidth(_primaryButton.Id, 0.95f);
            constraintSet.SetHorizontalBias(_primaryButton.Id, 0.5f);
        }

        protected virtual void SetupRecyclerControlConstraints(ConstraintSet constraintSet)
        {
            // 25 dp between the title and the first step; at a density of 2.0 this is 50 px.
            int recyclerMarginTopInPixels = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 25, Resources!.DisplayMetrics!);

            constraintSet.Connect(_recyclerView!.Id, ConstraintSet.Top, _titleLabel!.Id, ConstraintSet.Bottom, recyclerMarginTopInPixels);
            constraintSet.Connect(_recyclerView.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_recyclerView.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);

            // Ending the list at the button top caps the list's height, so long step lists scroll
            // inside it and do not push the button off screen.
            constraintSet.Connect(_recyclerView.Id, ConstraintSet.Bottom, _primaryButton!.Id, ConstraintSet.Top);
        }
    }
}
