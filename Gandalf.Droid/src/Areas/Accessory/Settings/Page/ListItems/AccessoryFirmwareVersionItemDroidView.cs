/*
 * Draws one settings list row as a ConstraintLayout holding a single label, bound to the view
 * model's Label. Through ICustomConstraintLayout it supplies its controls, constraints and
 * bindings, and the constructor calls InitializeCustomView. _label is assigned only while the
 * CreateControls sequence is being enumerated, so that must happen before SetupConstraints or
 * SetupBindings use it. DataContext reads and writes go straight through to BindingContext.
 */
using Android.Content;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.Accessory.Settings.Page.ListItems;
using Gandalf.Droid.Cross.CustomViewTemplate;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using MvvmCross.Binding.BindingContext;
using System.Collections.Generic;

namespace Gandalf.Droid.Areas.Accessory.Settings.Page.ListItems
{
    public class AccessoryFirmwareVersionItemDroidView : ConstraintLayout, ICustomConstraintLayout<AccessoryFirmwareVersionItemDroidView, AccessoryFirmwareVersionItemViewModel>
    {
        /// <summary>
        /// Null until the CreateControls sequence is enumerated.
        /// </summary>
        private LabelControl _label;

        public void Initialize()
        {

        }

        public void SetupBindings(MvxFluentBindingDescriptionSet<AccessoryFirmwareVersionItemDroidView, AccessoryFirmwareVersionItemViewModel> set)
        {
            set.Bind(_label).To(vm => vm.Label);
        }

        public IEnumerable<View> CreateControls(Context context)
        {
            // The iterator runs lazily, so the field is assigned only once a caller enumerates the
            // sequence, not when CreateControls is called.
            yield return _label = LabelControl.CreateDefault(context);
        }

        public void SetupConstraints(ConstraintSet set)
        {
            // Top and bottom margins of 40 and 20 come from Context.GetPxValue, and the height is
            // fixed at GetPxValue(40), so the row's height is fixed by these three values.
            set.Connect(_label.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top, Context.GetPxValue(40));
            set.Connect(_label.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom, Context.GetPxValue(20));
            set.Connect(_label.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            set.Connect(_label.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            set.ConstrainHeight(_label.Id, Context.GetPxValue(40));
        }

        public IMvxBindingContext? BindingContext { get; set; }

        /// <summary>
        /// BindingContext must be set before DataContext is read or written, because both accessors
        /// go through it directly.
        /// </summary>
        public object? DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public AccessoryFirmwareVersionItemDroidView(Context context) : base(context)
        {
            this.InitializeCustomView();
        }
    }
}
