/*
 * Hearing-instrument type selection screen. It adds a bound recycler list to the base pairing
 * controls and forwards row taps to the view model. The recycler and its adapter are created in
 * CreateRecyclerControls, and Bind connects the adapter to the view model's Items and
 * InstrumentTypeSelectedCommand. SetupTitleConstraints and SetupRecyclerConstraints link the title
 * and the list into one vertical chain below the navigation bar. CreateControls must run first,
 * because every later step uses _recyclerView or _recyclerAdapter.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.PairingFlow.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.LifeCycle;

namespace Gandalf.Droid.Areas.PairingFlow
{
    public class PairingFlowSelectHearingInstrumentTypeFragment : BasePairingFlowFragment<PairingFlowSelectHearingInstrumentTypeFragment, PairingFlowSelectHearingInstrumentTypeViewModel>
    {
        private MvxRecyclerView _recyclerView;
        private MvxRecyclerAdapter _recyclerAdapter;

        protected override IEnumerable<View> CreateControls(Context context)
        {
            return base.CreateControls(context).Append(CreateRecyclerControls(context));
        }

        protected virtual View CreateRecyclerControls(Context context)
        {
            // The size is 0 by 0 so the constraints decide the width and height. Each row is
            // inflated from the hearing-instrument-type cell template.
            _recyclerView = new MvxRecyclerView(context, null)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0),
                ItemTemplateId = Resource.Layout.cell_pairing_flowselect_hearing_instrument_type_item
            };
            // The adapter is built from this fragment's binding context, so the row bindings
            // resolve against the same MvvmCross context.
            _recyclerAdapter = new MvxRecyclerAdapter((IMvxAndroidBindingContext)this.BindingContext);
           _recyclerView.Adapter = this._recyclerAdapter;
            // Disables the overscroll glow and bounce when the user drags past either end of the
            // list.
            _recyclerView.OverScrollMode = OverScrollMode.Never;

            return _recyclerView;
        }

        protected override void Bind(MvxFluentBindingDescriptionSet<PairingFlowSelectHearingInstrumentTypeFragment, PairingFlowSelectHearingInstrumentTypeViewModel> set)
        {
            base.Bind(set);
            BindRecyclerControls(set);
        }

        protected virtual void BindRecyclerControls(MvxFluentBindingDescriptionSet<PairingFlowSelectHearingInstrumentTypeFragment, PairingFlowSelectHearingInstrumentTypeViewModel> set)
        {
            // Each entry in Items becomes one row in the list.
            set.Bind(_recyclerAdapter).For(v => v.ItemsSource).To(vm => vm.Items);
            // Tapping a row runs InstrumentTypeSelectedCommand with that row's item.
            set.Bind(_recyclerAdapter).For(v => v.ItemClick).To(vm => vm.InstrumentTypeSelectedCommand);
        }

        protected override void SetupConstraints(ConstraintSet constraintSet)
        {
            base.SetupConstraints(constraintSet);

            SetupRecyclerConstraints(constraintSet);
        }

        protected override void SetupTitleConstraints(ConstraintSet constraintSet)
        {
            var titleTopMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 75, Resources.DisplayMetrics);

            // The title is 75 dp below the navigation bar, about 225 px at density 3.0.
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.Top, _navigationBar.Id, ConstraintSet.Bottom, titleTopMargin);
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            // The title's bottom is tied to the recycler's top, and the recycler's top is tied
            // back to the title's bottom. This forms a vertical chain headed by the title.
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.Bottom, _recyclerView.Id, ConstraintSet.Top);
            constraintSet.SetVerticalBias(_titleLabel.Id, 0.2f);
            // A packed chain keeps the title and list together. The 0.2 bias set on the chain head
            // moves the pair 20% into the free space, so with 500 px to spare they move down 100
            // px.
            constraintSet.SetVerticalChainStyle(_titleLabel.Id, ConstraintSet.ChainPacked);
            constraintSet.SetVerticalWeight(_titleLabel.Id, 1.0f);

        }

        protected virtual void SetupRecyclerConstraints(ConstraintSet constraintSet)
        {
            // Adds a 30 dp gap between the title and the list. The list then runs to the parent's
            // bottom edge, and that link closes the chain.
            var recyclerTopMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 30, Resources.DisplayMetrics);

            constraintSet.Connect(_recyclerView.Id, ConstraintSet.Top, _titleLabel.Id, ConstraintSet.Bottom, recyclerTopMargin);
            constraintSet.Connect(_recyclerView.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_recyclerView.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.Connect(_recyclerView.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
        }
    }
}
