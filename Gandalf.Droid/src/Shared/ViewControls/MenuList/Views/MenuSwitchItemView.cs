/*
 * Builds a menu row that pairs a text label with an Android Switch and binds both to a
 * MenuItemSwitchViewModel. Each constructor runs Initialize, which creates the two children before
 * positioning them, because the label's layout rule needs the switch's id. Bindings wait in
 * OnFinishInflate until a data context is set, then are applied together as one set.
 */
using System.Linq.Expressions;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Shared.Controllers.RuleControllers.Implementation.AttatchedProperties;
using Gandalf.Droid.Extensions;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Shared.ViewControls.MenuList.Views
{
    /// <summary>
    /// Entry with a label and a switch whose checked state writes back to the SwitchViewModel.
    /// </summary>
    [Register("gandalf.droid.shared.viewcontrols.menulist.views.MenuSwitchItemView")]
    public class MenuSwitchItemView : BaseMenuItemView<MenuItemSwitchViewModel>
	{
		LabelControl _label;
		Android.Widget.Switch _switch;
		
		
		public MenuSwitchItemView(Context context) : base(context)
		{
            Initialize();
		}

		public MenuSwitchItemView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		public MenuSwitchItemView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}

		void Initialize()
		{
			_label = this.InitAndAdd<LabelControl>();
			// The id is needed because the label's LeftOf rule refers to the switch.
			_switch = this.InitAndAdd<Android.Widget.Switch>(Resource.Id.menu_item_switch);

			SetupLayout();
		}

		void SetupLayout()
		{
			// With MatchParent width plus the LeftOf rule, the label fills only the space between
			// the left edge and the switch. Its left margin is the shared first-view padding plus
			// GetPxValue(20).
			_label.AddRelativeLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
				  .AppendRule(LayoutRules.CenterVertical)
				  .AppendRule(LayoutRules.AlignParentLeft)
				  .AppendRule(LayoutRules.LeftOf, _switch.Id)
				  .AppendMargins(_firstViewLeftPadding  + Context.GetPxValue(20), 0, 0, 0);

			// The right margin keeps the switch inset from the row's right edge by the same
			// GetPxValue(20) used on the label's left.
			_switch.AddRelativeLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
				  .AppendRule(LayoutRules.CenterVertical)
				  .AppendRule(LayoutRules.AlignParentRight)
				  .AppendMargins(0, 0, Context.GetPxValue(20), 0);
			_switch.TintDefaultColors();
		}

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            this.DelayBind(() =>
            {
                // None of the bindings below take effect until set.Apply runs at the end.
                var set = this.CreateBindingSet<MenuSwitchItemView, MenuItemSwitchViewModel>();

                set.Bind(_label).To(vm => vm.TextModel);
                set.Bind(_switch).For(t => t.Enabled).To(vm => vm.SwitchViewModel.Enabled);
                // TwoWay means user toggles update SelectedValue. Enabled is one way only.
                set.Bind(_switch).For(t => t.Checked).To(vm => vm.SwitchViewModel.SelectedValue).TwoWay();
                set.Bind(_switch).For(v => v.BindTestIdentifier()).To(vm => vm.SwitchViewModel.UITestID);
                
                set.Apply();
            });
        }
    }
}
