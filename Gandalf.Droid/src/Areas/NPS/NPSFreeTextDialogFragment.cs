/*
 * Builds an NPS dialog whose custom area holds a single GNEditor bound to the view model's Editor.
 * It fills the base dialog's hooks: content creation adds the editor to the custom container, and
 * the container is placed between the message label and the horizontal divider. The editor then
 * gets margins and a height taken from the view model in dp and converted to pixels.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.Droid.Areas.CustomViews;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Extensions;
using Gandalf.Transformers;
using Gandalf.ViewModels.NPS;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Areas.NPS
{

    public class NPSFreeTextDialogFragment : NPSBaseDialogFragment<NPSFreeTextDialogFragment, NPSFreeTextDialogViewModel>
    {
        /// <summary>
        /// Null until AddCustomContainerControlContent creates it; the binding and constraint hooks
        /// all use it.
        /// </summary>
        private GNEditor _editor;

        public NPSFreeTextDialogFragment()
        {
        }

        public NPSFreeTextDialogFragment(nint javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            // check custom constructor: https://forums.xamarin.com/discussion/113065/mandatory-call-to-constructor-with-javaref-and-transfer
        }

        protected override void AddCustomContainerControlContent(Context context)
        {
            // The generated id lets ConstraintSet refer to the editor, and a width of 0 leaves its
            // width to the start and end constraints.
            _editor = new(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, ViewGroup.LayoutParams.MatchParent)
            };
            _customContainer.AddView(_editor);
        }

        protected override void Bind(MvxFluentBindingDescriptionSet<NPSFreeTextDialogFragment, NPSFreeTextDialogViewModel> set)
        {
            base.Bind(set);
            set.Bind(_editor).To(vm => vm.Editor);

        }

        protected override void SetupCustomConstraints(ConstraintSet constraintSet)
        {
            constraintSet.Connect(_customContainer.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_customContainer.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            // The container spans the parent horizontally and fills the space from the message
            // label's bottom to the divider's top.
            constraintSet.Connect(_customContainer.Id, ConstraintSet.Top, _messageLabel.Id, ConstraintSet.Bottom);
            constraintSet.Connect(_customContainer.Id, ConstraintSet.Bottom, _horizontalDivider.Id, ConstraintSet.Top);
            ApplyCustomConstraintsToCustomControl();
        }

        protected override void SetupCustomControlConstraints(ConstraintSet constraintSet)
        {
            // The dp values are scaled by the display density and truncated; for example, 10 dp at
            // density 2.75 gives 27.5, which becomes 27 px.
            int topMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, ViewModel.EditorMarginTopBottom, Resources.DisplayMetrics);
            int sideMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, ViewModel.EditorMarginSide, Resources.DisplayMetrics);
            int editorHeight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, ViewModel.EditorHeight, Resources.DisplayMetrics);
            constraintSet.Connect(_editor.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top, topMargin);
            constraintSet.Connect(_editor.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start, sideMargin);
            constraintSet.Connect(_editor.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End, sideMargin);
            // The top-bottom margin is used on both vertical edges, and the height comes from
            // EditorHeight rather than from the space between the edges.
            constraintSet.Connect(_editor.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom, topMargin);
            constraintSet.ConstrainHeight(_editor.Id, editorHeight);
        }
    }
}
