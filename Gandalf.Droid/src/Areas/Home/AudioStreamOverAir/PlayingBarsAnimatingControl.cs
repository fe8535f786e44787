/*
 * Draws a small playing indicator of six thin green bars that pulse without end. GreenBar owns one
 * bar view and loops its vertical scale between 1 and the ratio of its second height to its first,
 * one second per leg, until Stop cancels it. PlayingBarsAnimatingControl creates the six bars and
 * spreads them side by side in a horizontal constraint chain, each centred vertically. It starts
 * the loops when built, restarts them when attached to a window and stops them when detached.
 */
using System.Collections.Generic;
using Android.Animation;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Views.Animations;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.Droid.Areas.Base;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Extensions;
using Java.Lang;

namespace Gandalf.Droid.Areas.Home.AudioStreamOverAir
{
	/// <summary>
	/// A single 2 dp level bar that keeps scaling between its first and second heights until stopped.
	/// </summary>
	internal class GreenBar
	{
		/// <summary>
		/// Bar width in the same units as the heights, converted to pixels by GetPxValue in Create.
		/// </summary>
		const float BarWidth = 2;

		/// <summary>
		/// Target ScaleY for the forward leg. For example, 11.67 and 6.67 give about 1.75 once
		/// converted to pixels, so the bar grows to 1.75 times its laid-out height; a ratio below 1
		/// makes it shrink instead.
		/// </summary>
		float _scale;

		public View View { get; private set; }

		/// <summary>
		/// The view is laid out at the first height, and the second height exists only as the scale
		/// factor, so the bar's layout size never changes.
		/// </summary>
		public static GreenBar Create(Context context, float firstHeight, float secondHeight)
		{
			var width = context.GetPxValue(BarWidth);
			var firstHeightInPx = context.GetPxValue(firstHeight);
			var secondHeightInPx = context.GetPxValue(secondHeight);

			return new GreenBar
			{
				_scale = ((float)secondHeightInPx) / ((float)firstHeightInPx),
				View = CreateView(context, width, firstHeightInPx)
			};
		}

		static View CreateView(Context context, int width, int height)
		{
			return new View(context)
			{
				Id = View.GenerateViewId(),
				Background = CreateBackground(context),
				LayoutParameters = new ConstraintLayout.LayoutParams(width, height)
			};
		}

		static Drawable CreateBackground(Context context)
		{
			var result = new GradientDrawable();
			result.SetCornerRadius(context.GetPxValue(1f));
			result.SetColor((int)PelnoDor.FromHex("65FF4F").ToDroidColor(1));
			return result;
		}

		/// <summary>
		/// A false reverse scales to _scale and a true one returns to 1. Each leg lasts 1000 ms and
		/// eases in and out, and with the default pivot at the view's centre the bar grows and
		/// shrinks about its middle.
		/// </summary>
		public void Animate(bool reverse)
		{
			float scale = reverse ? 1 : _scale;

			View.Animate()
				.SetDuration(1000)
				.ScaleY(scale)
				.SetInterpolator(new AccelerateDecelerateInterpolator())
				.WithEndAction(new Runnable(() =>
				{
					// The end action starts the opposite direction, so the loop never stops by
					// itself and keeps going until Stop cancels it.
					Animate(!reverse);
				}));
		}

		/// <summary>
		/// Cancelling also stops the pending end action from running, and that is what breaks the
		/// back-and-forth loop.
		/// </summary>
		public void Stop()
		{
			View.Animate().Cancel();
		}
	}

	public class PlayingBarsAnimatingControl : ConstraintLayout
	{
		readonly List<GreenBar> _bars = new List<GreenBar>();

		public static PlayingBarsAnimatingControl Create(Context context)
		{
			return new PlayingBarsAnimatingControl(context)
			{
				Id = View.GenerateViewId(),
				LayoutParameters = new ConstraintLayout.LayoutParams(0, 0)
			};
		}

		/// <summary>
		/// The bars must be created and added as children before the constraints use their ids, and
		/// the animation starts last.
		/// </summary>
		PlayingBarsAnimatingControl(Context context)
		: base(context)
		{
			CreateSubviews(Context);
			this.SetupConstraints(SetupConstraints);
			AnimateSubviews();
		}

		void AnimateSubviews()
		{
			_bars.ForEach(x => x.Animate(false));
		}

		protected override void OnAttachedToWindow()
		{
			base.OnAttachedToWindow();
			// Cancelling first leaves a single loop per bar, which restarts from the forward leg.
			_bars.ForEach(x => x.Stop());
			AnimateSubviews();
		}

		protected override void OnDetachedFromWindow()
		{
			// Stopping on detach keeps the endless loops from running while the control is off
			// screen.
			_bars.ForEach(x => x.Stop());
			base.OnDetachedFromWindow();
		}

		void CreateSubviews(Context context)
		{
			// Each pair gives the resting height and the peak or dip height; bars whose second
			// value is smaller shrink on the forward leg.
			_bars.Add(GreenBar.Create(Context, 6.67f, 11.67f));
			_bars.Add(GreenBar.Create(Context, 13.33f, 5.00f));
			_bars.Add(GreenBar.Create(Context, 5.00f, 13.33f));
			_bars.Add(GreenBar.Create(Context, 20.00f, 10.00f));
			_bars.Add(GreenBar.Create(Context, 10.00f, 3.33f));
			_bars.Add(GreenBar.Create(Context, 3.33f, 15.00f));

			_bars.ForEach(x => AddView(x.View));
		}

		/// <summary>
		/// Indexes 0 to 5 match the six bars from CreateSubviews. Tying each bar to the parent's
		/// top and bottom centres it vertically, and linking neighbours left and right makes one
		/// chain from the parent's left edge to its right edge.
		/// </summary>
		void SetupConstraints(ConstraintSet set)
		{
			View bar0 = _bars[0].View;
			View bar1 = _bars[1].View;
			View bar2 = _bars[2].View;
			View bar3 = _bars[3].View;
			View bar4 = _bars[4].View;
			View bar5 = _bars[5].View;

			set.Connect(bar0.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top);
			set.Connect(bar0.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
			set.Connect(bar0.Id, ConstraintSet.Left, ConstraintSet.ParentId, ConstraintSet.Left);
			set.Connect(bar0.Id, ConstraintSet.Right, bar1.Id, ConstraintSet.Left);

			set.Connect(bar1.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top);
			set.Connect(bar1.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
			set.Connect(bar1.Id, ConstraintSet.Left, bar0.Id, ConstraintSet.Right);
			set.Connect(bar1.Id, ConstraintSet.Right, bar2.Id, ConstraintSet.Left);

			set.Connect(bar2.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top);
			set.Connect(bar2.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
			set.Connect(bar2.Id, ConstraintSet.Left, bar1.Id, ConstraintSet.Right);
			set.Connect(bar2.Id, ConstraintSet.Right, bar3.Id, ConstraintSet.Left);

			set.Connect(bar3.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top);
			set.Connect(bar3.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
			set.Connect(bar3.Id, ConstraintSet.Left, bar2.Id, ConstraintSet.Right);
			set.Connect(bar3.Id, ConstraintSet.Right, bar4.Id, ConstraintSet.Left);

			set.Connect(bar4.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top);
			set.Connect(bar4.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
			set.Connect(bar4.Id, ConstraintSet.Left, bar3.Id, ConstraintSet.Right);
			set.Connect(bar4.Id, ConstraintSet.Right, bar5.Id, ConstraintSet.Left);

			set.Connect(bar5.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top);
			set.Connect(bar5.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
			set.Connect(bar5.Id, ConstraintSet.Left, bar4.Id, ConstraintSet.Right);
			set.Connect(bar5.Id, ConstraintSet.Right, ConstraintSet.ParentId, ConstraintSet.Right);
		}
	}
}
