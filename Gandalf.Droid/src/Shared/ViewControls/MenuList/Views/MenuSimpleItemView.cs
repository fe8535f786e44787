/*
 * Shows a standard menu row: a badge, a left icon, a label beside it and an optional right icon,
 * placed in a relative layout. Initialize creates the children, and all but the badge follow the
 * row's pressed state. After inflation, a delayed binding set connects them to the
 * MenuItemViewModel. Binding the icon names into IconName and IconRightName reapplies the label's
 * pressed colors whenever an icon changes, and UserDisabled dims all four children.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Shared.Controllers.RuleControllers.Implementation.AttatchedProperties;
using Gandalf.Droid.Extensions;
using Utils.Helpers;

namespace Gandalf.Droid.Shared.ViewControls.MenuList.Views
{
    [Register("gandalf.droid.shared.viewcontrols.menulist.views.MenuSimpleItemView")]
    public class MenuSimpleItemView : BaseMenuItemView<MenuItemViewModel>
	{
		private ImageControl _icon;
        private ImageControl _iconRight;
        private LabelControl _label;
        private GNBadge _badge;
        private bool _userDisabled;
        private string _iconName;
        private string _iconRightName;

        public MenuSimpleItemView(Context context) : base(context)
		{
            Initialize();
		}

		public MenuSimpleItemView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		public MenuSimpleItemView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}

		void Initialize()
		{
            _badge = this.InitAndAdd<GNBadge>();
            // The left icon gets a fixed id because the label's RightOf rule refers to it.
            _icon = this.InitAndAdd<ImageControl>(Resource.Id.menu_item_icon);
            _iconRight = this.InitAndAdd<ImageControl>();
            _label = this.InitAndAdd<LabelControl>();
            // DuplicateParentStateEnabled makes these children take on the row's pressed state, so
            // their color lists react when the whole row is touched.
            _icon.DuplicateParentStateEnabled = true;
            _iconRight.DuplicateParentStateEnabled = true;
            _label.DuplicateParentStateEnabled = true;
            SetupLayout();
		}

		void SetupLayout()
		{
			_badge.AddRelativeLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
				  .AppendRule(LayoutRules.CenterVertical)
				  .AppendMargins(Context.GetPxValue(4), 0, Context.GetPxValue(8), 0);

			// The icon carries the shared first-view left offset, so its left edge matches the
			// other menu rows.
			_icon.AddRelativeLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
				  .AppendRule(LayoutRules.CenterVertical)
				  .AppendMargins(_firstViewLeftPadding, 0, Context.GetPxValue(20), 0);

			_label.AddRelativeLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
				  .AppendRule(LayoutRules.CenterVertical)
				  .AppendRule(LayoutRules.RightOf, _icon.Id)
				  .AppendMargins(0, 0, Context.GetPxValue(20), 0);

            _iconRight.AddRelativeLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
                  .AppendRule(LayoutRules.CenterVertical)
                  .AppendRule(LayoutRules.AlignParentRight)
                  .AppendMargins(0, 0, Context.GetPxValue(20), 0);
        }

		void SetupColorStates()
		{
            var colorList = GetPressedColorStates();
            _label.SetTextColor(colorList);
		}

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<MenuSimpleItemView, MenuItemViewModel>();

                set.Bind(_label).To(vm => vm.TextModel);

                set.Bind(_icon).For("ImageSrc").To(vm => vm.Icon.IconName);
                set.Bind(_icon).For("Tint").To(vm => vm.Icon.NormalColor);
                set.Bind(_icon).For(v => v.BindTestIdentifier()).To(vm => vm.Icon.UITestID);
                
                // Binding the same icon name into this view makes the IconName setter rerun
                // SetupColorStates whenever the icon changes.
                set.Bind().For(t => t.IconName).To(vm => vm.Icon.IconName);

                set.Bind(_iconRight).For("ImageSrc").To(vm => vm.IconRight.IconName);
                set.Bind(_iconRight).For("Tint").To(vm => vm.IconRight.NormalColor);
                set.Bind().For(t => t.IconRightName).To(vm => vm.IconRight.IconName);
                
                set.Bind(_badge).To(vm => vm.Badge);
                // The badge's visibility follows ShowBadge on its own, separate from the badge's
                // value.
                set.Bind(_badge).For("Visible").To(vm => vm.ShowBadge);
                
                set.Bind().For(t => t.UserDisabled).To(vm => vm.UserDisabled);
            
                set.Apply();
            });
        }


        public string IconName
		{
			get { return _iconName; }
            set {
                // SetProperty gets a callback that reapplies the pressed color list to the label.
                this.SetProperty(ref _iconName, value, 
                    obj =>
                    {
                        SetupColorStates();
                    }
                );
            }
		}

        public string IconRightName
        {
            get { return _iconRightName; }
            set {
                this.SetProperty(ref _iconRightName, value,
                    obj =>
                    {
                        SetupColorStates();
                    }
                );
            }
        }

        public bool UserDisabled
        {
            get { return _userDisabled; }
            set
            {
                _userDisabled = value;

                // Only opacity changes here: each child goes to 0.3 when disabled and back to 1
                // otherwise, and Clickable stays as it was.
                _badge.Alpha = _userDisabled ? 0.3f : 1;
                _icon.Alpha = _userDisabled ? 0.3f : 1;
                _label.Alpha = _userDisabled ? 0.3f : 1;
                _iconRight.Alpha = _userDisabled ? 0.3f : 1;
            }
        }
	}
}
