/*
 * Dialog for entering an Auracast password. It puts one GNEditor in the inherited custom
 * container, shows a clear button on it, and copies every text change into the view model's
 * Password. The editor field is created in AddCustomContainerControlContent, and OnViewCreated,
 * Bind and both constraint methods dereference it, so that hook must have run before any of them.
 * Layout takes two steps: the container is stretched between the title and the divider, then the
 * editor is placed inside it with dp margins and a height read from the view model.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using Gandalf.Accessory.Dialogs;
using Gandalf.Droid.Areas.Accessory.Base;
using Gandalf.Droid.Shared.ViewControls;
using MvvmCross.Binding.BindingContext;
using ConstraintLayout = AndroidX.ConstraintLayout;

namespace Gandalf.Droid.Areas.Accessory.Dialogs
{
    public class AccessoryAuracastPasswordEditFragment : AccessoryBaseDialogFragment<AccessoryAuracastPasswordEditFragment, AccessoryAuracastPasswordDialogViewModel>
    {

        // Private Properties

        private GNEditor _editor;

        // Constructors

        public AccessoryAuracastPasswordEditFragment()
        {

        }
        /// <summary>
        /// Constructor used when the Android runtime wraps an existing Java object; it forwards to
        /// the base constructor.
        /// </summary>
        public AccessoryAuracastPasswordEditFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        // Override Methods

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // The base call comes first; _editor must already be non-null when the lines below
            // run.
            base.OnViewCreated(view, savedInstanceState);
            _editor.SupportsClearButton = true;
            // Pushes the live text into the view model while the user types, not only on confirm.
            _editor.TextChanging += Editor_TextChanging;
        }

        // Virtual Methods

        private void Editor_TextChanging(object sender, string e)
        {
            // Stores the raw text for each change as it arrives; this handler applies no trimming
            // or validation.
            ViewModel.Password = e;
        }
        protected override void AddCustomContainerControlContent(Context context)
        {
            // Width 0 leaves the horizontal size to the start/end constraints set in
            // SetupCustomControlConstraints. The generated Id is the key every ConstraintSet call
            // uses.
            _editor = new GNEditor(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, ViewGroup.LayoutParams.MatchParent),
            };

            // The editor becomes a child of the inherited container, which SetupCustomConstraints
            // positions.
            _customContainer.AddView(_editor);
        }
        protected override void Bind(MvxFluentBindingDescriptionSet<AccessoryAuracastPasswordEditFragment, AccessoryAuracastPasswordDialogViewModel> set)
        {
            // The base bindings are registered before the editor binding is added to the same set.
            base.Bind(set);
            // Binds the editor's default binding target to the view model's Editor property.
            set.Bind(_editor).To(vm => vm.Editor);
        }
        protected override void SetupCustomConstraints(ConstraintLayout.Widget.ConstraintSet constraintSet)
        {
            // Connecting to 0 means the parent (ConstraintSet.ParentId). Start and end span the
            // container across the full width.
            constraintSet.Connect(_customContainer.Id, ConstraintLayout.Widget.ConstraintSet.Start, 0, ConstraintLayout.Widget.ConstraintSet.Start);
            constraintSet.Connect(_customContainer.Id, ConstraintLayout.Widget.ConstraintSet.End, 0, ConstraintLayout.Widget.ConstraintSet.End);
            // Vertically the container fills the gap from the title's bottom to the divider's top.
            constraintSet.Connect(_customContainer.Id, ConstraintLayout.Widget.ConstraintSet.Top, _titleLabel.Id, ConstraintLayout.Widget.ConstraintSet.Bottom);
            constraintSet.Connect(_customContainer.Id, ConstraintLayout.Widget.ConstraintSet.Bottom, _horizontalDivider.Id, ConstraintLayout.Widget.ConstraintSet.Top);
            // The container constraints are set first; this call then applies the inner editor
            // constraints.
            ApplyCustomConstraintsToCustomControl();
        }
        protected override void SetupCustomControlConstraints(ConstraintLayout.Widget.ConstraintSet constraintSet)
        {
            // The view model values are dp and are converted to pixels, and the int cast
            // truncates. For example, 16 dp at density 2.0 gives 32 px, and 10 dp at 2.625 gives
            // 26.25, stored as 26.
            var marginTop = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, ViewModel.EditorMarginTop, Resources.DisplayMetrics);
            var marginBottom = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, ViewModel.EditorMarginBottom, Resources.DisplayMetrics);
            var marginSide = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, ViewModel.EditorMarginSide, Resources.DisplayMetrics);
            var height = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, ViewModel.EditorHeight, Resources.DisplayMetrics);

            // The top and bottom are both anchored and a fixed height is set, so the editor is
            // centered between the two margins instead of stretching.
            constraintSet.Connect(_editor.Id, ConstraintLayout.Widget.ConstraintSet.Top, 0, ConstraintLayout.Widget.ConstraintSet.Top, marginTop);
            constraintSet.Connect(_editor.Id, ConstraintLayout.Widget.ConstraintSet.Start, 0, ConstraintLayout.Widget.ConstraintSet.Start, marginSide);
            constraintSet.Connect(_editor.Id, ConstraintLayout.Widget.ConstraintSet.End, 0, ConstraintLayout.Widget.ConstraintSet.End, marginSide);
            constraintSet.Connect(_editor.Id, ConstraintLayout.Widget.ConstraintSet.Bottom, 0, ConstraintLayout.Widget.ConstraintSet.Bottom, marginBottom);
            constraintSet.ConstrainHeight(_editor.Id, height);
        }
    }
}
