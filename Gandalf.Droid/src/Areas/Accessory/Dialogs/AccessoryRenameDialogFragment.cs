/*
 * Rename dialog for an accessory. It puts one GNEditor in the inherited custom container and
 * copies each text change into NewNameWhileEditing on the view model, while the editor itself is
 * bound to the view model's Editor. The editor field is set in AddCustomContainerControlContent,
 * and OnViewCreated, Bind and both constraint methods dereference it, so that hook must have run
 * first. The container is stretched between the title and the divider, then the editor is placed
 * inside it with dp margins and a height taken from the view model.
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
    public class AccessoryRenameDialogFragment : AccessoryBaseDialogFragment<AccessoryRenameDialogFragment, AccessoryRenameDialogViewModel>
    {

        // Private Properties

        private GNEditor _editor;

        // Constructors

        public AccessoryRenameDialogFragment()
        {

        }
        /// <summary>
        /// Constructor used when the Android runtime wraps an existing Java object; it forwards to
        /// the base constructor.
        /// </summary>
        public AccessoryRenameDialogFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        // Override Methods

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // The base setup runs first; _editor must be non-null before the subscription below.
            base.OnViewCreated(view, savedInstanceState);

            // Unlike the password dialog, no clear button is turned on here; only the text-change
            // handler is attached.
            _editor.TextChanging += Editor_TextChanging;
        }

        // Virtual Methods

        private void Editor_TextChanging(object sender, string e)
        {
            // Every keystroke overwrites the in-progress name, so the view model sees the partial
            // text, not just the final one.
            ViewModel.NewNameWhileEditing = e;
        }
        protected override void AddCustomContainerControlContent(Context context)
        {
            // Width 0 lets the start/end constraints decide the width; the generated Id is what
            // the ConstraintSet connections refer to.
            _editor = new GNEditor(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, ViewGroup.LayoutParams.MatchParent),
            };

            _customContainer.AddView(_editor);
        }
        protected override void Bind(MvxFluentBindingDescriptionSet<AccessoryRenameDialogFragment, AccessoryRenameDialogViewModel> set)
        {
            base.Bind(set);
            // The fragment-specific binding is added after the base bindings in the same set.
            set.Bind(_editor).To(vm => vm.Editor);
        }
        protected override void SetupCustomConstraints(ConstraintLayout.Widget.ConstraintSet constraintSet)
        {
            // 0 stands for the parent. The container spans the width and sits vertically between
            // the title's bottom and the divider's top.
            constraintSet.Connect(_customContainer.Id, ConstraintLayout.Widget.ConstraintSet.Start, 0, ConstraintLayout.Widget.ConstraintSet.Start);
            constraintSet.Connect(_customContainer.Id, ConstraintLayout.Widget.ConstraintSet.End, 0, ConstraintLayout.Widget.ConstraintSet.End);
            constraintSet.Connect(_customContainer.Id, ConstraintLayout.Widget.ConstraintSet.Top, _titleLabel.Id, ConstraintLayout.Widget.ConstraintSet.Bottom);
            constraintSet.Connect(_customContainer.Id, ConstraintLayout.Widget.ConstraintSet.Bottom, _horizontalDivider.Id, ConstraintLayout.Widget.ConstraintSet.Top);
            // The container is placed first, then the inner editor constraints are applied.
            ApplyCustomConstraintsToCustomControl();
        }
        protected override void SetupCustomControlConstraints(ConstraintLayout.Widget.ConstraintSet constraintSet)
        {
            // Converts the view model's dp values to pixels, truncating. For example, 12 dp at
            // density 3.0 gives 36 px.
            var marginTop = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, ViewModel.EditorMarginTop, Resources.DisplayMetrics);
            var marginBottom = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, ViewModel.EditorMarginBottom, Resources.DisplayMetrics);
            var marginSide = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, ViewModel.EditorMarginSide, Resources.DisplayMetrics);
            var height = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, ViewModel.EditorHeight, Resources.DisplayMetrics);

            // Both vertical edges are anchored with margins and the height is fixed, so the editor
            // centers in the remaining space.
            constraintSet.Connect(_editor.Id, ConstraintLayout.Widget.ConstraintSet.Top, 0, ConstraintLayout.Widget.ConstraintSet.Top, marginTop);
            constraintSet.Connect(_editor.Id, ConstraintLayout.Widget.ConstraintSet.Start, 0, ConstraintLayout.Widget.ConstraintSet.Start, marginSide);
            constraintSet.Connect(_editor.Id, ConstraintLayout.Widget.ConstraintSet.End, 0, ConstraintLayout.Widget.ConstraintSet.End, marginSide);
            constraintSet.Connect(_editor.Id, ConstraintLayout.Widget.ConstraintSet.Bottom, 0, ConstraintLayout.Widget.ConstraintSet.Bottom, marginBottom);
            constraintSet.ConstrainHeight(_editor.Id, height);
        }
    }
}
