/*
 * A password-entry dialog with one clearable editor that writes every text change straight into
 * the view model's Password. The editor is created and added to the base dialog's custom container
 * in AddCustomContainerControlContent, then configured and hooked up in OnViewCreated. Bind ties
 * the editor to the view model's Editor. SetupCustomConstraints places the container between the
 * title and the divider, and SetupCustomControlConstraints sizes the editor from dp values in the
 * view model.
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
    /// <summary>
    /// Dialog for entering a broadcast audio password with a clearable editor.
    /// </summary>
    public class EnterAuracastPasswordFragment : AccessoryBaseDialogFragment<EnterAuracastPasswordFragment, EnterAuracastPasswordViewModel>
    {

        // Private Properties

        private GNEditor _editor;

        // Constructors

        public EnterAuracastPasswordFragment()
        {

        }
        /// <summary>
        /// Passes the JNI handle and ownership straight to the base so the managed wrapper can
        /// attach to an existing Java object.
        /// </summary>
        public EnterAuracastPasswordFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        // Override Methods

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Set after the base has built the view, since the editor is created there.
            _editor.SupportsClearButton = true;
            _editor.TextChanging += Editor_TextChanging;
        }

        // Virtual Methods

        private void Editor_TextChanging(object sender, string e)
        {
            // Every change in the editor updates the view model password immediately.
            ViewModel.Password = e;
        }
        protected override void AddCustomContainerControlContent(Context context)
        {
            // Width 0 so the editor's width comes from its side constraints.
            _editor = new GNEditor(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, ViewGroup.LayoutParams.MatchParent),
            };

            // Because the editor's parent is the container, the connections to id 0 in
            // SetupCustomControlConstraints refer to the container, not the dialog root.
            _customContainer.AddView(_editor);
        }
        protected override void Bind(MvxFluentBindingDescriptionSet<EnterAuracastPasswordFragment, EnterAuracastPasswordViewModel> set)
        {
            base.Bind(set);
            // This binds the editor control as a whole; Password is kept current by the
            // TextChanging handler, not by this binding.
            set.Bind(_editor).To(vm => vm.Editor);
        }
        protected override void SetupCustomConstraints(ConstraintLayout.Widget.ConstraintSet constraintSet)
        {
            // Id 0 is the constraint parent, so the container stretches across the full dialog
            // width.
            constraintSet.Connect(_customContainer.Id, ConstraintLayout.Widget.ConstraintSet.Start, 0, ConstraintLayout.Widget.ConstraintSet.Start);
            constraintSet.Connect(_customContainer.Id, ConstraintLayout.Widget.ConstraintSet.End, 0, ConstraintLayout.Widget.ConstraintSet.End);
            // Container sits between the title and the divider.
            constraintSet.Connect(_customContainer.Id, ConstraintLayout.Widget.ConstraintSet.Top, _titleLabel.Id, ConstraintLayout.Widget.ConstraintSet.Bottom);
            constraintSet.Connect(_customContainer.Id, ConstraintLayout.Widget.ConstraintSet.Bottom, _horizontalDivider.Id, ConstraintLayout.Widget.ConstraintSet.Top);
            // Runs only after the container's four edges are connected, so the editor's
            // constraints are applied inside an already placed container.
            ApplyCustomConstraintsToCustomControl();
        }

        protected override void SetupCustomControlConstraints(ConstraintLayout.Widget.ConstraintSet constraintSet)
        {
            // Editor margins and height come from the view model in dp and are converted to
            // pixels.
            var marginTop = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, ViewModel.EditorMarginTop, Resources.DisplayMetrics);
            var marginBottom = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, ViewModel.EditorMarginBottom, Resources.DisplayMetrics);
            var marginSide = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, ViewModel.EditorMarginSide, Resources.DisplayMetrics);
            // ApplyDimension multiplies by the display density and the int cast drops any
            // fraction, so 15 dp at density 1.5 gives 22.5, stored as 22 px.
            var height = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, ViewModel.EditorHeight, Resources.DisplayMetrics);

            constraintSet.Connect(_editor.Id, ConstraintLayout.Widget.ConstraintSet.Top, 0, ConstraintLayout.Widget.ConstraintSet.Top, marginTop);
            constraintSet.Connect(_editor.Id, ConstraintLayout.Widget.ConstraintSet.Start, 0, ConstraintLayout.Widget.ConstraintSet.Start, marginSide);
            // With width 0, the editor's width becomes the container width minus twice marginSide.
            constraintSet.Connect(_editor.Id, ConstraintLayout.Widget.ConstraintSet.End, 0, ConstraintLayout.Widget.ConstraintSet.End, marginSide);
            constraintSet.Connect(_editor.Id, ConstraintLayout.Widget.ConstraintSet.Bottom, 0, ConstraintLayout.Widget.ConstraintSet.Bottom, marginBottom);
            // The fixed pixel height replaces the MatchParent height from the layout params; with
            // both top and bottom connected, ConstraintLayout's default bias of 0.5 centres the
            // editor between the two margins when spare room remains.
            constraintSet.ConstrainHeight(_editor.Id, height);
        }
    }
}
