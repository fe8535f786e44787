/*
 * Shows a single message as a label bound to a MessagePageElementViewModel, covering text, color,
 * background, font style and a trailing indent. It starts with 10 dp side padding and a 4 dp
 * bottom padding. It collapses to that bottom padding when the bound text is blank. Each change to
 * the bound trailing indent passes through Trailing and replaces the end padding.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using MvvmCross.Binding.BindingContext;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.Droid.Shared.ViewControls.Base;

namespace Gandalf.Droid.Areas.Personal.ROS.CellViews
{
    public class MessageControl : LabelBase<MessageControl, MessagePageElementViewModel>
    {
        int _topBottomPadding;
        int _trailing;

        public MessageControl(Context context) : base(context)
        {
            Initialize();
        }

        public MessageControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public MessageControl(Context context,
            IAttributeSet attrs,
            int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        void Initialize()
        {
            var sideMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, Context.Resources.DisplayMetrics);
            _topBottomPadding = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 4, Context.Resources.DisplayMetrics);
            // Zero top padding and 4 dp bottom padding; the bottom value is kept in a field so
            // OnMeasure can reuse it as the collapsed height.
            SetPadding(sideMargin, 0, sideMargin, _topBottomPadding);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            // Before a DataContext is set, the normal measured height is kept; once bound, blank
            // or whitespace text shrinks the label to the 4 dp bottom padding.
            if (DataContext != null && string.IsNullOrWhiteSpace(Text))
            {
                SetMeasuredDimension(MeasuredWidth, _topBottomPadding);
            }
        }
        protected override void OnPrepareControl(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<MessageControl, MessagePageElementViewModel> set)
        {
            set.Bind(this).For(t => t.Text).To(vm => vm.Message.Text.Text);
            set.Bind(this).For(v => v.BindTestIdentifier()).To(vm => vm.Message.Text.UITestID);
            set.Bind(this).For("TextColor").To(vm => vm.Message.CurrentColor);
            set.Bind(this).For("BackgroundColor").To(vm => vm.BackgroundColor);
            set.Bind(this).For("FontStyle").To(vm => vm.Message.FontStyle);
            // TailIndent comes from the message's font style and reaches the padding through
            // Trailing.
            set.Bind(this).For(t => t.Trailing).To(vm => vm.Message.FontStyle.TailIndent);
        }

        void UpdateEndMargin(int newEndMargin)
        {
            // The converted trailing value is negated and replaces the right padding, overriding
            // the 10 dp side margin from Initialize; start, top and bottom padding stay the same.
            SetPadding(PaddingStart, PaddingTop, Context.GetPxValue(newEndMargin) * -1, PaddingBottom);
        }

        public int Trailing
        {
            get => _trailing;
            // SetProperty stores the value and passes it to UpdateEndMargin, so each bound
            // TailIndent change updates the padding.
            set => this.SetProperty(ref _trailing, value, UpdateEndMargin);
        }
    }
}
