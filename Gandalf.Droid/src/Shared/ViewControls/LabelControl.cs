/*
 * Binds a label's text, font style, text colour and UI test identifier to a LabelViewModel,
 * reading the text and the identifier from its nested Text object.
 */
namespace Gandalf.Droid.Shared.ViewControls
{
    using Android.Content;
    using Android.Runtime;
    using Android.Util;
    using Android.Views;
    using Gandalf.Droid.Cross.Bindings;
    using Gandalf.Droid.Shared.ViewControls.Base;
    using Gandalf.ViewModels.Common;
    using MvvmCross.Binding.BindingContext;

    [Register("gandalf/droid/shared/viewcontrols/LabelControl")]
    public class LabelControl : LabelBase<LabelControl, LabelViewModel>
    {
        public LabelControl(Context context)
            : base(context)
        {
        }

        public LabelControl(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
        public LabelControl(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<LabelControl, LabelViewModel> set)
        {
            set.Bind(this).For(t => t.Text).To(vm => vm.Text.Text);
            set.Bind(this).For("FontStyle").To(vm => vm.FontStyle);
            set.Bind(this).For("TextColor").To(vm => vm.CurrentColor);
            set.Bind(this).For(v => v.BindTestIdentifier()).To(vm => vm.Text.UITestID);
        }

        /// <summary>
        /// Creates a label in code with a freshly generated view id and a 0 by 0 layout size, so
        /// the caller must give it real layout parameters before it can take up any space.
        /// </summary>
        public static LabelControl CreateDefault(Context context)
        {
            return new LabelControl(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0),
            };
        }
    }
}
