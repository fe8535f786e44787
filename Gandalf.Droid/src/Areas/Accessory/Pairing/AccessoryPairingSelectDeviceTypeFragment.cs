/*
 * Builds a pairing screen that adds a recycler list under the inherited title, filled from the
 * view model's Items, with a tap on a row sent to DeviceTypeSelectedCommand. CreateControls
 * appends the recycler after the base controls, and both Bind and SetupConstraints run the base
 * step first and then the recycler step. Because the binding and constraint steps read
 * _recyclerAdapter and _recyclerView, CreateControls has to have run before either of them. The
 * title is chained to the recycler so the two are laid out as one packed vertical group below the
 * navigation bar.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.Droid.Areas.Accessory.Pairing.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System.Collections.Generic;
using System.Linq;
using Gandalf.Accessory.Pairing.ViewModels;

namespace Gandalf.Droid.Areas.Accessory.Pairing
{
    public class AccessoryPairingSelectDeviceTypeFragment : BaseAccessoryPairingFragment<AccessoryPairingSelectDeviceTypeFragment, AccessoryPairingSelectDeviceTypeViewModel>
    {   
        /// <summary>
        /// Both fields are null until CreateRecyclerControls assigns them; the default! only
        /// silences the nullable warning.
        /// </summary>
        private MvxRecyclerView _recyclerView = default!;
        private MvxRecyclerAdapter _recyclerAdapter = default!;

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
                ItemTemplateId = AppStrings.Android.Shared.Resource.Layout.HAS_BluetoothDeviceCellView
            };

            // The adapter shares the fragment's binding context, so each row created from the cell
            // template binds within the same MvvmCross context as the page.
            _recyclerAdapter = new MvxRecyclerAdapter((IMvxAndroidBindingContext)BindingContext);
            _recyclerView.Adapter = _recyclerAdapter;
            _recyclerView.OverScrollMode = OverScrollMode.Never;
            return _recyclerView;
        }

        protected override void Bind(MvxFluentBindingDescriptionSet<AccessoryPairingSelectDeviceTypeFragment, AccessoryPairingSelectDeviceTypeViewModel> set)
        {
            base.Bind(set);

            // Runs after base.Bind, so the inherited bindings are registered before the list
            // bindings are added to the same set.
            BindRecyclerControls(set);
        }

        protected virtual void BindRecyclerControls(MvxFluentBindingDescriptionSet<AccessoryPairingSelectDeviceTypeFragment, AccessoryPairingSelectDeviceTypeViewModel> set)
        {
            set.Bind(_recyclerAdapter)
                .For(v => v.ItemsSource)
                .To(vm => vm.Items);

            set.Bind(_recyclerAdapter)
                .For(v => v.ItemClick)
                .To(vm => vm.DeviceTypeSelectedCommand);
        }


        protected override void SetupConstraints(ConstraintSet constraintSet)
        {
            base.SetupConstraints(constraintSet);
            // Runs after the base constraints so the title already has its id and constraints when
            // the recycler is attached below it.
            SetupRecyclerConstraints(constraintSet);
        }

        protected override void SetupTitleConstraints(ConstraintSet constraintSet)
        {
            // Converts 75 dp to pixels using the screen density; at a density of 2.0 this gives
            // 150 px between the navigation bar and the title.
            var navigationBarMarginTopInPixels = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 75, Resources!.DisplayMetrics!);

            constraintSet.Connect(_titleLabel!.Id, ConstraintSet.Top, _navigationBar!.Id, ConstraintSet.Bottom, navigationBarMarginTopInPixels);
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);


            // The title bottom goes to the recycler top and the recycler top goes to the title
            // bottom, which makes the two a vertical chain. With packed style and a bias of 0.2,
            // any free space in the chain is split 20% above the group and 80% below it.
            constraintSet.Connect(_titleLabel.Id, ConstraintSet.Bottom, _recyclerView!.Id, ConstraintSet.Top);
            constraintSet.SetVerticalBias(_titleLabel.Id, 0.2f);
            constraintSet.SetVerticalChainStyle(_titleLabel.Id, ConstraintSet.ChainPacked);
            constraintSet.SetVerticalWeight(_titleLabel.Id, 1f);
        }

        protected virtual void SetupRecyclerConstraints(ConstraintSet constraintSet)
        {
            // 30 dp becomes the gap between title and list; at a density of 3.0 this is 90 px.
            var recyclerChainMarginTopInPixels = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 30, Resources!.DisplayMetrics!);


            constraintSet.Connect(_recyclerView!.Id, ConstraintSet.Top, _titleLabel!.Id, ConstraintSet.Bottom, recyclerChainMarginTopInPixels);
            constraintSet.Connect(_recyclerView.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_recyclerView.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            // The list runs down to the parent's bottom edge, so with its height of 0 it fills the
            // space left under the title.
            constraintSet.Connect(_recyclerView.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
        }
    }
}
