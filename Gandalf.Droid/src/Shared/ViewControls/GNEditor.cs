/*
 * Builds a bordered text editor as a frame that stacks three children: the edit box, a clear
 * button and a character counter, with later children drawn over earlier ones. Visual constants
 * come from EditorViewModel statics at construction. Text, hint, sizes, colours, counter format
 * and limits arrive through the bindings set in OnPrepareControl. OnApplyCalled then uses those
 * bound values to switch to the single-line layout, install the length filters and write the first
 * counter text. Every text change raises TextChanging, refreshes the counter and, when enabled,
 * toggles the clear button.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content.Resources;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.Droid.Shared.ViewControls.Filters;
using Gandalf.ViewModels.Common;
using MvvmCross.Binding.BindingContext;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gandalf.Droid.Shared.ViewControls
{
    public class GNEditor : FrameLayoutBase<GNEditor, EditorViewModel>
    {
        private EditText _editText; 
        private LabelControl _counter;
        private ImageView _clearButton;
        /// <summary>
        /// Limit passed to ByteLengthInputFilter, where int.MaxValue means no byte filter is
        /// installed. It is read only in AddInputFilters, so changing it after OnApplyCalled does
        /// not affect input.
        /// </summary>
        public int MaxByteLength { get; set; }
        /// <summary>
        /// Character limit for InputFilterLengthFilter and the second argument of the counter
        /// format; int.MaxValue means no length filter is installed.
        /// </summary>
        public int MaxLength { get; set; }
        /// <summary>
        /// Composite format string with {0} as the current length and {1} as MaxLength; when it is
        /// null or empty the counter text is never set.
        /// </summary>
        public string CounterFormat { get; set; }
        public bool IsSingleLine { get; set; }
        /// <summary>
        /// Not bound; while it is false the clear button stays Gone, because only
        /// AdjustClearButtonVisibility ever makes it visible.
        /// </summary>
        public bool SupportsClearButton { get; set; }
        /// <summary>
        /// Raised with the full new text on every edit-box change, before the counter and clear
        /// button are refreshed.
        /// </summary>
        public event EventHandler<string> TextChanging;

        public GNEditor(Context context) : base(context)
        {
            Initialize(context);
        }
        private void Initialize(Context context)
        {
            // Order matters: FrameLayout draws later children on top, so the clear button and the
            // counter overlay the edit box.
            AddView(CreateEditBoxControl(context));
            AddView(CreateClearButtonView(context));
            AddView(CreateCounterControl(context));
        }


        private EditText CreateEditBoxControl(Context context)
        {
            // The background is a rounded rectangle with a border stroke; corner radius and stroke
            // width go through GetPxValue before use.
            var gradientDrawable = new GradientDrawable();
            gradientDrawable.SetShape(ShapeType.Rectangle);
            gradientDrawable.SetCornerRadius ((float) Context.GetPxValue(EditorViewModel.CornerRadius));
            gradientDrawable.SetStroke(Context.GetPxValue(EditorViewModel.BorderWidth),
                EditorViewModel.BorderColor.ToDroidColor());

            _editText = new EditText(context)
            {
                Id = GenerateViewId(),
                LayoutParameters = new FrameLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent),
                ImportantForAutofill = ImportantForAutofill.No,
                Background = gradientDrawable,
                Gravity = GravityFlags.Left,
            };
            //set the cursor color
            if (H.Mobile.Platform.IsAndroid_10_OrAbove)
            {
                //https://developer.android.com/reference/android/widget/TextView#setTextCursorDrawable(int)
                _editText.SetTextCursorDrawable(Resource.Drawable.cursor);
            }
            else
            {
                // Before Android 10 there is no public setter for the cursor drawable. So the
                // private int field mCursorDrawableRes ("I" signature) of the EditText class is
                // looked up through JNI and written on this instance's handle.
                IntPtr fCursorDrawableRes = Android.Runtime.JNIEnv.GetFieldID(
                    Android.Runtime.JNIEnv.FindClass(typeof(Android.Widget.EditText)),
                    "mCursorDrawableRes",
                    "I");
                Android.Runtime.JNIEnv.SetField(_editText.Handle, fCursorDrawableRes, Resource.Drawable.cursor);
            }

            _editText.SetHintTextColor(EditorViewModel.PlaceholderTextColor.ToDroidColor());

            // Subscribed here so the counter and clear button follow every change, including
            // programmatic ones such as binding updates or the clear button's reset.
            _editText.TextChanged += EditText_TextChanged;

            return _editText;
        }
        private View CreateClearButtonView(Context context)
        {
            _clearButton = new ImageView(context)
            {
                Id = GenerateViewId(),
                LayoutParameters = new FrameLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent)
                {
                    Gravity = GravityFlags.CenterVertical | GravityFlags.End,
                    MarginEnd = Context.GetPxValue(8)
                },
            };
            _clearButton.SetImageDrawable(ResourcesCompat.GetDrawable(context.Resources, Resource.Drawable.ic_cancel_dark, null));
            _clearButton.ImageTintList = Android.Content.Res.ColorStateList.ValueOf(new Android.Graphics.Color(123, 47, 47));
            _clearButton.Click += (sender, e) =>
            {
                // Setting empty text fires TextChanged, which updates the counter and hides this
                // button again.
                _editText.Text = string.Empty;
            };
            // Starts hidden and becomes visible only once text is present and SupportsClearButton
            // is true.
            _clearButton.Visibility = ViewStates.Gone;
            return _clearButton;
        }

        private LabelControl CreateCounterControl(Context context)
        {
            // Default placement is the bottom end corner; SetupSingleLineLayout replaces these
            // parameters to centre the counter vertically.
            var counterLayoutParams = new FrameLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent)
            {
                Gravity = GravityFlags.Bottom | GravityFlags.End,
                MarginEnd = Context.GetPxValue(EditorViewModel.CounterMarginRight),
                BottomMargin = Context.GetPxValue(EditorViewModel.CounterMarginBottom)
            };
            _counter = new LabelControl(context)
            {
                Id = GenerateViewId(),
                LayoutParameters = counterLayoutParams,
            };
            _counter.SetTextColor(EditorViewModel.PlaceholderTextColor.ToDroidColor());
            return _counter;
        }

        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<GNEditor, EditorViewModel> set)
        {
            set.Bind(_editText).For(et => et.Text).To(vm => vm.InnerText);
            set.Bind(_editText).For(et => et.Hint).To(vm => vm.PlaceholderText.Text);
            set.Bind(_editText).For(et => et.TextSize).To(vm => vm.FontSize);
            set.Bind(_editText).For("TextColor").To(vm => vm.TextColor);

            set.Bind(_counter).For(c => c.Visibility).To(vm => vm.ShowCounter).WithConversion("Visibility");
            set.Bind(_counter).For(c => c.TextSize).To(vm => vm.FontSize);

            set.Bind(this).For(e => e.CounterFormat).To(vm => vm.CounterFormat);
            set.Bind(this).For(e => e.MaxByteLength).To(vm => vm.MaxByteLength);
            set.Bind(this).For(e => e.MaxLength).To(vm => vm.MaxLength);
            set.Bind(this).For(e => e.IsSingleLine).To(vm => vm.IsSingleLine);
        }

        protected override void OnApplyCalled()
        {
            // The base call comes first, then the three steps that read values set by the bindings
            // in OnPrepareControl, so they see the bound IsSingleLine, limits and CounterFormat.
            base.OnApplyCalled(); 
            SetupSingleLineLayout();
            AddInputFilters();
            SetCounterText();
        }

        private void EditText_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextChanging?.Invoke(this, e.Text.ToString());
            SetCounterText();
            AdjustClearButtonVisibility();
        }

        private void SetCounterText(int? count = null)
        {
            if (string.IsNullOrEmpty(CounterFormat))
            {
                return;
            }
            // With no explicit count the current text length is used. Example: format "{0}/{1}",
            // text "abc" and MaxLength 50 give "3/50".
            if (count == null)
            {
                count = _editText.Text.Length;
            }
            _counter.Text = string.Format(CounterFormat, count, MaxLength);
        }

        private void AdjustClearButtonVisibility()
        {
            if (SupportsClearButton)
            {
                 _clearButton.Visibility = string.IsNullOrEmpty(_editText.Text) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        private void AddInputFilters()
        {
            var filters = new List<IInputFilter>();
            // SetFilters replaces any existing filters, so a second call rebuilds them rather than
            // stacking them; with both limits at int.MaxValue the edit box ends up with no
            // filters.
            if (MaxByteLength != int.MaxValue)
            {
                filters.Add(new ByteLengthInputFilter(MaxByteLength));
            }
            if (MaxLength != int.MaxValue)
            {
                filters.Add(new InputFilterLengthFilter(MaxLength));
            }
            _editText.SetFilters(filters.ToArray());
        }

        private void SetupSingleLineLayout()
        {
            if (!IsSingleLine)
            {
                return;
            }
            // Right padding reserves room for the counter, which is moved to the vertical centre
            // below, so text does not run underneath it. Top and bottom padding are zeroed so that
            // CenterVertical centres the line.
            _editText.SetSingleLine(true);
            _editText.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;
            _editText.SetPadding(_editText.PaddingLeft, 0, Context.GetPxValue(EditorViewModel.SingleLineCounterRightInset), 0);
            _counter.LayoutParameters = new FrameLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent)
            {
                MarginStart = 0,
                TopMargin = 0,
                BottomMargin = 0,
                MarginEnd = Context.GetPxValue(EditorViewModel.CounterMarginRight),
                Gravity = GravityFlags.Right | GravityFlags.CenterVertical,
            };
        }
    }
}
