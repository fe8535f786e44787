/*
 * Draws an equalizer-style sound icon from five equal-width bars set side by side, each a plain
 * colored view scaled vertically. While AnimationRunning is set and the view is visible, each
 * round picks new random bar heights and animates the bars to them over 1300 ms. The first bar's
 * end action then starts the next round. When the flag is off, the bars settle at a tenth of their
 * full height.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace Gandalf.Droid.Areas.Home.Cards
{
	public class TSGAnimatedSoundIcon : LinearLayout
	{
		private Color _color = Color.White;
		private bool _animationRunning;
		private double[] _waveHeight = new double[5];
		private Random _random = new Random();

		public TSGAnimatedSoundIcon(Context context) : base(context)
		{
			Initialization();
		}

		public TSGAnimatedSoundIcon(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			Initialization();
		}

		public TSGAnimatedSoundIcon(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialization();
		}

		public TSGAnimatedSoundIcon(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			Initialization();
		}

		public TSGAnimatedSoundIcon(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
			Initialization();
		}

		private void Step()
		{
			for (int i = 0; i < _waveHeight.Length; i++)
			{
				// Heights are fractions of a bar's full height: random between 0.1 and 1.0 while
				// running, else a flat 0.1, so an animated bar never drops below a tenth.
				_waveHeight[i] = _animationRunning ? 0.1 + (0.9 * _random.NextDouble()) : 0.1;
			}
		}

		private void Initialization()
		{
			Orientation = Orientation.Horizontal;
			SetBackgroundColor(Color.Transparent);

			for (int i = 0; i < _waveHeight.Length; i++)
			{
				// Bars start at zero height and grow on the first animation. A zero width with
				// weight 1 splits the row evenly, with 1.5 dp margins on each side.
				View view = new View(Context) { ScaleY = 0 };
				view.SetBackgroundColor(_color);

				AddView(view, new LayoutParams(0, LayoutParams.MatchParent)
				{
					Gravity = GravityFlags.CenterVertical,
					Weight = 1,
					LeftMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dp, 1.5f, Context.Resources.DisplayMetrics),
					RightMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dp, 1.5f, Context.Resources.DisplayMetrics)
				});
			}
		}
	
		public Color TintColor
		{
			get => _color;
			set
			{
				if (_color != value)
				{
					_color = value;

					for (int i = 0; i < ChildCount; i++)
					{
						GetChildAt(i).SetBackgroundColor(_color);
					}
				}
			}
		}

		public override ViewStates Visibility
		{
			get => base.Visibility;
			set
			{
				if (base.Visibility != value)
				{
					base.Visibility = value;

					if (base.Visibility == ViewStates.Visible)
					{
						//  Start animation when visibility changes. We need to do this, since our View might be visible,
						//  but still not animating (which will be handled by AnimationRunning)
						if (_animationRunning)
						{
							StartAnimation();
						}
					}
					else
					{
						ClearAnimation();
					}
				}
			}
		}

		public bool AnimationRunning
		{
			get => _animationRunning;
			set
			{
				if (value != _animationRunning)
				{
					_animationRunning = value;
					// Turning the flag off also runs one more round, which moves the bars down to
					// 0.1. Because the flag is now clear, that round queues no follow-up.
					if (Visibility == ViewStates.Visible)
					{
						StartAnimation();
					}
				}
			}
		}

		protected override void OnAttachedToWindow()
		{
			base.OnAttachedToWindow();

			StartAnimation();
		}

		private void StartAnimation()
		{
			Step();

			for (int i = 0; i < ChildCount; i++)
			{
				var childView = GetChildAt(i);
				var animate = childView.Animate();
				childView.ClearAnimation();
				animate.ScaleY((float)_waveHeight[i]);
				animate.SetDuration(1300);
				// Only the first bar chains the loop, so each round schedules exactly one next
				// round. All bars share the same duration, so they finish together.
				if (i == 0 && _animationRunning)
				{
					animate.WithEndAction(new Runnable(StartAnimation));
				}
				animate.Start();
			}
		}


		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

			var height = 7;
			// Height is fixed at 7 dp whatever the parent allows, while the width stays as
			// measured.
			SetMeasuredDimension(MeasuredWidth, (int)TypedValue.ApplyDimension(ComplexUnitType.Dp, height, Context.Resources.DisplayMetrics));
		}
	}
}
