/*
 * Hosts a single-line EditText whose text is bound two-way to a text-entry page element view
 * model, along with its test id, font style, background colour and a maximum length. A change to
 * MaxLength replaces the field's input filters with a length filter. The custom cursor drawable is
 * applied through JNI access to a private TextView field.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Gandalf.Common.Model.Common.Constants;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Areas.Personal.ROS.CellViews
{
    public class TextEntryView : FrameLayoutBase<TextEntryView, BaseTextEntryPageElementViewModel>
    {
        #region Private Members
        private EditText _textInput;
        private int _maxLength;

        private readonly int LeftRightMargin;
        private readonly int TopBottomMargin;
        #endregion

        #region Construction
        public TextEntryView(Context context) :
            base(context)
        {
            // GetPxValue converts the 20 and 10 units to pixels, which are applied as padding on
            // the frame rather than as margins on the EditText.
            LeftRightMargin = Context.GetPxValue(20);
            TopBottomMargin = Context.GetPxValue(10);
            this.AddFrameLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            this.SetPadding(LeftRightMargin, TopBottomMargin, LeftRightMargin, TopBottomMargin);
            Initialize();
        }

        private void Initialize()
        {
            _textInput = this.InitAndAdd<EditText>();
            _textInput.SetSingleLine();
            _textInput.AddFrameLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
                .AppendGravity(GravityFlags.CenterVertical);

            try
            {
                // Looks up TextView's private int field by name with the JNI signature "I", then
                // writes the cursor drawable resource id into it on this EditText's handle.
                var mCursorDrawableResField = Android.Runtime.JNIEnv.GetFieldID(Android.Runtime.JNIEnv.FindClass(typeof(TextView)), "mCursorDrawableRes", "I");
                Android.Runtime.JNIEnv.SetField(_textInput.Handle, mCursorDrawableResField, Resource.Drawable.cursor);
            }
            catch (Exception)
            {
                // At times if the user has the font size extra large, the cursor will be really big. In this case,
                // we want to just use the default color and just ignore the error.
            }
        }
        #endregion

        #region Bindings
        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<TextEntryView, BaseTextEntryPageElementViewModel> set)
        {
            // TwoWay writes typed text back into InnerText.
            set.Bind(_textInput).For(et => et.Text).To(vm => vm.TextViewModel.InnerText).TwoWay();
            set.Bind(_textInput).For(v => v.BindTestIdentifier()).To(vm => vm.TextViewModel.Text.UITestID);
            set.Bind(_textInput).For("FontStyle").To(vm => vm.TextViewModel.FontStyle);
            set.Bind(_textInput).For("BackgroundColor").To(vm => vm.TextBackgroundColor);
            // Bound on the view rather than the EditText, so this property's setter can rebuild
            // the input filter.
            set.Bind(this).For(v => v.MaxLength).To(vm => vm.MaxLength);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Replaces every input filter on the field with a single LengthFilter, which cuts typed or
        /// pasted text beyond newMaxLength characters.
        /// </summary>
        private void UpdateMaxLength(int newMaxLength)
        {
            _textInput.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(newMaxLength) });
        }
        #endregion

        #region Public Properties
        public int MaxLength
        {
            get => _maxLength;
            // SetProperty stores the value and receives UpdateMaxLength as its callback.
            set => this.SetProperty(ref _maxLength, value, UpdateMaxLength);
        }
        #endregion
    }
}
