/*
 * Firmware update steps screen. It adds a RecyclerView that lists the view model's Steps between
 * the title and the primary button. CreateRecyclerControls builds the view and its
 * MvxRecyclerAdapter and stores both in fields. BindRecyclerControls then binds the adapter's
 * ItemsSource, and SetupRecyclerControlConstraints stretches the list vertically. The overrides of
 * SetupTitleConstraints and SetupPrimaryButtonConstraints move the title under the image and pin
 * the button to the bottom, so the list's height is the space left between them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Android.Content;
using Android.Views;
using Gandalf.Accessory.FirmwareUpdate.ViewModels;
using Gandalf.Droid.Areas.Accessory.FirmwareUpdate.Base;
using Gandalf.Droid.Extensions;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AndroidX.ConstraintLayout.Widget;
using ConstraintLayout = AndroidX.ConstraintLayout;
using System.Buffers;
using Android.Content.Res;
using Android.Util;

namespace Gandalf.Droid.Areas.Accessory.FirmwareUpdate
{
    public class AccessoryFirmwareUpdateStepsFragment : BaseAccessoryFirmwareUpdateFragment<AccessoryFirmwareUpdateStepsFragment, AccessoryFirmwareUpdateStepsViewModel>
    { 
        // Protected Properties

        protected MvxRecyclerView _recyclerView;
        protected MvxRecyclerAdapter _recyclerAdapter;
        protected Guideline _topGuideline;
        

        // Overridden Methods

        protected override IEnumerable<View> CreateControls(Context context)
        {
            // Append is deferred, so _recyclerView and _recyclerAdapter stay null until the base
            // enumerates the controls.
            return
                 base.CreateControls(context)
                .Append(CreateRecyclerControls(context));
        }   
        protected override void Bind(MvxFluentBindingDescriptionSet<AccessoryFirmwareUpdateStepsFragment, AccessoryFirmwareUpdateStepsViewModel> set)
        {
            base.Bind(set);

            // Must run after CreateControls, since it binds the _recyclerAdapter field created
            // there.
            BindRecyclerControls(set);
        }
        protected override void SetupConstraints(ConstraintLayout.Widget.ConstraintSet constraintSet)
        {
            base.SetupConstraints(constraintSet);
            
            // The base constraints are set first; the recycler constraints reference the title and
            // primary button Ids.
            SetupRecyclerControlConstraints(constraintSet);
        }

        protected override void SetupPrimaryButtonConstraints(ConstraintLayout.Widget.ConstraintSet constraintSet)
        {
            // 40 dp converted to pixels and truncated; at density 2.625 this gives 105 px above
            // the parent's bottom.
            var bottomMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 40, Resources.DisplayMetrics);

            // The button's top links back to the list's bottom while the list's bottom links to
            // the button's top. These mutual links make the two a vertical chain.
            constraintSet.Connect(_primaryButton.Id, ConstraintLayout.Widget.ConstraintSet.Top, _recyclerView.Id, ConstraintLayout.Widget.ConstraintSet.Bottom);
            constraintSet.Connect(_primaryButton.Id, ConstraintLayout.Widget.ConstraintSet.Bottom, 0, ConstraintLayout.Widget.ConstraintSet.Bottom, bottomMargin);
            constraintSet.Connect(_primaryButton.Id, ConstraintLayout.Widget.ConstraintSet.Start, 0, ConstraintLayout.Widget.ConstraintSet.Start);
            constraintSet.Connect(_primaryButton.Id, ConstraintLayout.Widget.ConstraintSet.End, 0, ConstraintLayout.Widget.ConstraintSet.End);
            // The button takes 95% of the parent width, centered by the 0.5 bias.
            constraintSet.ConstrainPercentWidth(_primaryButton.Id, 0.95f);
            constraintSet.SetHorizontalBias(_primaryButton.Id, 0.5f);
        }
        protected override void SetupTitleConstraints(ConstraintLayout.Widget.ConstraintSet constraintSet)
        {
            var topMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 25, Resources.DisplayMetrics);

            // The title goes 25 dp below the image, is limited to 80% of the width, and is
            // centered.
            constraintSet.Connect(_titleLabel.Id, ConstraintLayout.Widget.ConstraintSet.Top, _imageView.Id, ConstraintLayout.Widget.ConstraintSet.Bottom, topMargin);
            constraintSet.Connect(_titleLabel.Id, ConstraintLayout.Widget.ConstraintSet.Start, 0, ConstraintLayout.Widget.ConstraintSet.Start);
            constraintSet.Connect(_titleLabel.Id, ConstraintLayout.Widget.ConstraintSet.End, 0, ConstraintLayout.Widget.ConstraintSet.End);
            constraintSet.ConstrainPercentWidth(_titleLabel.Id, 0.8f);
            constraintSet.SetHorizontalBias(_titleLabel.Id, 0.5f);
        }

        // Virtual Methods

        protected virtual View CreateRecyclerControls(Context context)
        {
            // LayoutParams(0, 0) sets both dimensions to match constraints, so the list's size
            // comes entirely from its four connections.
            _recyclerView = new MvxRecyclerView(context, null)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0),
                ItemTemplateId = Resource.Layout.view_car_ignition_step
            };

            // The adapter is built from the fragment's BindingContext. The as-cast yields null if
            // that context is not an IMvxAndroidBindingContext.
            _recyclerAdapter = new MvxRecyclerAdapter(BindingContext as IMvxAndroidBindingContext);
            _recyclerView.Adapter = _recyclerAdapter;
            // Disables the overscroll effect at the list edges.
            _recyclerView.OverScrollMode = OverScrollMode.Never;

            _recyclerView.ItemTemplateId = Resource.Layout.view_car_ignition_step;

            return _recyclerView;
        }
        protected virtual void BindRecyclerControls(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<AccessoryFirmwareUpdateStepsFragment, AccessoryFirmwareUpdateStepsViewModel> set)
        {
            // The adapter's ItemsSource follows Steps, and each item is rendered with the step
            // template set above.
            set
                .Bind(_recyclerAdapter)
                .For(v => v.ItemsSource)
                .To(vm => vm.Steps);
        }
        protected virtual void SetupRecyclerControlConstraints(ConstraintLayout.Widget.ConstraintSet constraintSet)
        {
            // The list starts 25 dp below the title's bottom.
            var topMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 25, Resources.DisplayMetrics);

            constraintSet.Connect(_recyclerView.Id, ConstraintLayout.Widget.ConstraintSet.Top, _titleLabel.Id, ConstraintLayout.Widget.ConstraintSet.Bottom, topMargin);
            constraintSet.Connect(_recyclerView.Id, ConstraintLayout.Widget.ConstraintSet.Start, 0, ConstraintLayout.Widget.ConstraintSet.Start);
            constraintSet.Connect(_recyclerView.Id, ConstraintLayout.Widget.ConstraintSet.End, 0, ConstraintLayout.Widget.ConstraintSet.End);
            // The list's bottom is tied to the button's top; together with the button's link back,
            // this forms the chain that gives the list the remaining height.
            constraintSet.Connect(_recyclerView.Id, ConstraintLayout.Widget.ConstraintSet.Bottom, _primaryButton.Id, ConstraintLayout.Widget.ConstraintSet.Top);
        }
    }
}
