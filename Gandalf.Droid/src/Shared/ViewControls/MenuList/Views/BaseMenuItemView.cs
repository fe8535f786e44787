/*
 * Gives menu row views a shared setup: each constructor runs Initialize. Initialize sets full
 * width, wrap-content height, vertical padding of GetPxValue(10) and clickability, and stores a
 * GetPxValue(30) offset for subclasses to use on their first child.
 */
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.Graphics;
using MvvmCross.ViewModels;

namespace Gandalf.Droid.Shared.ViewControls.MenuList.Views
{
	public abstract class BaseMenuItemView <T> : GNRelativeLayout<T> where T : class, IMvxViewModel 
	{
		/// <summary>
		/// Set in Initialize; subclasses apply it as the left margin of their leftmost child so
		/// that rows line up.
		/// </summary>
		protected int _firstViewLeftPadding;

        protected BaseMenuItemView(Context context) : base(context)
		{
            Initialize();
		}
		
		protected BaseMenuItemView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		protected BaseMenuItemView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}

		void Initialize()
		{
			this.AddLinearLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			this.SetPadding(0, Context.GetPxValue(10), 0, Context.GetPxValue(10));
			_firstViewLeftPadding = Context.GetPxValue(30);
            Clickable = true;
        }

		/// <summary>
		/// Builds one text color list for the pressed and normal states from the light theme's
		/// Element and Divider colors.
		/// </summary>
		protected ColorStateList GetPressedColorStates()
		{
            return ColorStateListFactory.CreatePressedList(SharedThemeManager.LightTheme.Element, SharedThemeManager.LightTheme.Divider);
		}
	}
}
