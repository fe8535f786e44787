/*
 * Renders a menu group's header as a label with a left inset, the light theme's caption header
 * text style, vertical centering and the Background3 color. OnPrepareControl binds both the text
 * and the UI test identifier to the group's HeaderText.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls.Base;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Shared.ViewControls.MenuList.Views
{
    public class MenuHeader :LabelBase<MenuHeader, MenuItemGroupViewModel>
    {
        public MenuHeader(Context context) : base(context)
        {
            Initialize();
        }

        public MenuHeader(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public MenuHeader(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        void Initialize()
        {
            SetPadding(Context.GetPxValue(21), 0, 0, 0);
            this.SetTextStyle(SharedThemeManager.LightTheme.FontStyles.CaptionHeaderLeft);
            Gravity = GravityFlags.CenterVertical | GravityFlags.Left;
            // TextAlignment.Gravity hands text placement to the Gravity flags set on the line
            // above.
            this.TextAlignment = Android.Views.TextAlignment.Gravity;
            this.SetBackgroundColor(SharedThemeManager.LightTheme.Background3.ToDroidColor());
        }

        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<MenuHeader, MenuItemGroupViewModel> set)
        {
            set.Bind(this).For(t => t.Text).To(vm => vm.HeaderText.Text);
            set.Bind(this).For(v => v.BindTestIdentifier()).To(vm => vm.HeaderText.UITestID);
        }
    }
}
