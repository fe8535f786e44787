/*
 * Builds a vertical layout with an image view above a TSGAnimatedSoundIcon, creating both children
 * in every constructor through one shared setup method. The view stores no tint of its own and
 * forwards tint to the sound icon. Callers reach the two children through Image and AnimatedIcon
 * to configure them directly.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Android.Views;

namespace Gandalf.Droid.Areas.Home.Cards
{
	public class TSGAnimatedIcon : LinearLayout
	{
		/// <summary>
		/// Both children are created once during construction and never replaced, so the accessors
		/// always return the same instances.
		/// </summary>
		private ImageView _icon;
		private TSGAnimatedSoundIcon _animation;

		public TSGAnimatedIcon(Context context) : base(context)
		{
			Initialization();
		}

		public TSGAnimatedIcon(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialization();
		}

		public TSGAnimatedIcon(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			Initialization();
		}

		public TSGAnimatedIcon(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
			Initialization();
		}

		protected TSGAnimatedIcon(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			Initialization();
		}

		/// <summary>
		/// Icon sits above the sound-wave bars; the icon wraps its content and the wave takes the
		/// full width.
		/// </summary>
		private void Initialization()
		{
			Orientation = Orientation.Vertical;

			_icon = new ImageView(Context) { LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent) };
			_animation = new TSGAnimatedSoundIcon(Context) { LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent) };

			// Add order sets the vertical order in the layout: the icon first, then the wave.
			AddView(_icon);
			AddView(_animation);
		}

		/// <summary>
		/// Same effect as setting TintColor; only the wave bars are tinted, not the icon image.
		/// </summary>
		internal void SetTintColor(Android.Graphics.Color tintColor)
		{
			_animation.TintColor = tintColor;
		}

		#region Properties

		public Color TintColor
		{
			// Reads and writes go straight to the wave view, so this returns whatever tint that
			// view currently holds.
			get => _animation.TintColor;
			set => _animation.TintColor = value;
		}

		public ImageView Image => _icon;

		public TSGAnimatedSoundIcon AnimatedIcon => _animation;

		#endregion
	}
}
