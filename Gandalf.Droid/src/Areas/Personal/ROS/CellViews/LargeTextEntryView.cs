/*
 * Hosts a multiline text box for a LargeTextEntryPageElementViewModel inside padded frame content,
 * with a rectangular GradientDrawable as the box background. The text is bound two-way, while
 * hint, font, length limit, border color and fill color come from the model. The bound MaxLength,
 * BorderColor and TextEntryBackgroundColor properties each pass new values to an update method
 * that either changes the EditText filters or restyles the shared drawable in place. The
 * constructor creates the drawable before Initialize, which installs it as the EditText
 * background.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.Droid.Shared.ViewControls.Base;

namespace Gandalf.Droid.Areas.Personal.ROS.CellViews
{
    public class LargeTextEntryView : FrameLayoutBase<LargeTextEntryView, LargeTextEntryPageElementViewModel>
    {
        EditText _textInput;
        int _maxLength;
        /// <summary>
        /// Shared background of the EditText, so stroke and fill changes made later show on the
        /// text box without reassigning it.
        /// </summary>
        GradientDrawable _borderDrawable;
        Color _borderColor;
        Color _textEntryBackgroundColor;


        public LargeTextEntryView(Context context) : base(context)
        {
            var sidePadding = Context.GetPxValue(20);
            var topBottomPadding = Context.GetPxValue(10);
            this.AddFrameLayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            this.SetPadding(sidePadding, topBottomPadding, sidePadding, topBottomPadding);
            // This must run before Initialize, which assigns the drawable as the EditText
            // background.
            _borderDrawable = new GradientDrawable();
            _borderDrawable.SetShape(ShapeType.Rectangle);
            Initialize();
        }

        void Initialize()
        {
            _textInput = this.InitAndAdd<EditText>(LayoutParams.MatchParent);
            _textInput.Background = _borderDrawable;
            // Plain text input that capitalizes the start of each sentence and accepts line
            // breaks.
            _textInput.InputType = global::Android.Text.InputTypes.ClassText | global::Android.Text.InputTypes.TextFlagCapSentences | global::Android.Text.InputTypes.TextFlagMultiLine;
            _textInput.SetHintTextColor(SharedThemeManager.LightTheme.BackgroundDialog2.ToDroidColor());
            // Turning horizontal scrolling off makes long lines wrap instead of extending
            // sideways.
            _textInput.SetHorizontallyScrolling(false);
            _textInput.VerticalFadingEdgeEnabled = true;
            _textInput.SetMaxLines(50);//value is arbitrary for now to allow scroll in EditText, no need to change
            _textInput.AddFrameLayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent).AppendGravity(GravityFlags.CenterVertical);
            // A minimum of 250 dp keeps the box tall even when it is empty.
            _textInput.SetMinHeight(Context.GetPxValue(250));
            try
            {
                // JNI reflection writes the private TextView field mCursorDrawableRes to point at
                // the app's cursor drawable; if the lookup or write throws, the exception is
                // swallowed and the control keeps its default cursor.
                IntPtr cursorRef = global::Android.Runtime.JNIEnv.GetFieldID(global::Android.Runtime.JNIEnv.FindClass(typeof(TextView)), "mCursorDrawableRes", "I");
                global::Android.Runtime.JNIEnv.SetField(_textInput.Handle, cursorRef, Resource.Drawable.cursor);
            }
            catch (Exception)
            {
            }
        }

        protected override void OnPrepareControl(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<LargeTextEntryView, LargeTextEntryPageElementViewModel> set)
        {
            // TwoWay makes text the user types flow back into InnerText, as well as model changes
            // flowing into the box.
            set.Bind(_textInput).For(et => et.Text).To(vm => vm.TextViewModel.InnerText).TwoWay();
            set.Bind(_textInput).For(v => v.BindTestIdentifier()).To(vm => vm.TextViewModel.Text.UITestID);
            set.Bind(_textInput).For("FontStyle").To(vm => vm.TextViewModel.FontStyle);
            set.Bind(_textInput).For(v => v.Hint).To(vm => vm.TemplateText.Text.Text);
            // Bind() with no target binds these view-level properties, whose setters forward to
            // the update methods.
            set.Bind().For(v => v.MaxLength).To(vm => vm.MaxLength);
            set.Bind().For(v => v.BorderColor).To(vm => vm.TintColor);
            set.Bind().For(v => v.TextEntryBackgroundColor).To(vm => vm.TextBackgroundColor);
        }

        void UpdateMaxLength(int newMaxLength)
        {
            // This replaces every existing filter with a single length filter, so typed or pasted
            // text stops at newMaxLength characters; a value of 0 would reject all input.
            _textInput.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(newMaxLength) });
        }

        void UpdateBorderColor(Color newBorderColor)
        {
            // The border is a 1 dp stroke in the new color, drawn on the shared drawable.
            _borderDrawable.SetStroke(Context.GetPxValue(1), newBorderColor);
        }

        void UpdateBackgroundColor(Color newBackgroundColor)
        {
            // SetColor takes a packed ARGB int, so the Color is cast before it fills the box.
            _borderDrawable.SetColor((int)newBackgroundColor);
        }

        public int MaxLength
        {
            get => _maxLength;
            set => this.SetProperty(ref _maxLength, value, UpdateMaxLength);
        }

        public Color BorderColor
        {
            get => _borderColor;
            set => this.SetProperty(ref _borderColor, value, UpdateBorderColor);
        }

        public Color TextEntryBackgroundColor
        {
            get => _textEntryBackgroundColor;
            set => this.SetProperty(ref _textEntryBackgroundColor, value, UpdateBackgroundColor);
        }
    }
}
