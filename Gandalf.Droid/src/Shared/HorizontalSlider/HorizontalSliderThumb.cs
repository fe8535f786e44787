/*
 * Provides the draggable thumb of a horizontal slider: a hit-test point, a square tinted circle
 * view, and a group that stacks three such circles and animates them. ThumbPosition keeps the
 * thumb's coordinates together with a touch rectangle around them. setSelected tests that
 * rectangle, and MoveX and MoveY shift it only while the thumb is selected. VolumeThumbAnim
 * centers its inner, middle and outer VolumeThumb children in one square, sizes itself for the
 * outer circle at full zoom, and scales the circles apart on selection and back on release.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Gandalf.Droid.Extensions;

namespace Gandalf.Droid.Shared.HorizontalSlider
{
	public class ThumbPosition : PointF   
	{
		public static float RADIUS = 30;
		static int SENSITIVITY = 60;

		private float left;
		private float top;
		private float right;
		private float bottom;
		private bool isSelected;

		/// <summary>
		/// With RADIUS 30 and SENSITIVITY 60 the hit box is left x-90, top y-120, right x+120,
		/// bottom y+90; for example, a thumb at (100, 50) spans 10..220 by -70..140.
		/// </summary>
		public ThumbPosition(float x, float y)
		{
			X = x;
			Y = y;
			left = x - RADIUS - SENSITIVITY;
			top = y - 2 * RADIUS - SENSITIVITY;
			right = x + 2 * RADIUS + SENSITIVITY;
			bottom = y + RADIUS + SENSITIVITY;
		}

		/// <summary>
		/// Ignored unless the thumb is selected; after a move the box becomes ±90 around the point
		/// on every side.
		/// </summary>
		public void MoveY(float newY)
		{
			if (isSelected)
			{
				Y = newY;
				left = X - RADIUS - SENSITIVITY;
				top = Y - RADIUS - SENSITIVITY;
				right = X + RADIUS + SENSITIVITY;
				bottom = Y + RADIUS + SENSITIVITY;
			}
		}

		public void MoveX(float newX)
		{
			if (isSelected)
			{
				X = newX;
				left = X - RADIUS - SENSITIVITY;
				top = Y - RADIUS - SENSITIVITY;
				// After a horizontal move the box reaches x+180 on the right but only x-90 on the
				// left.
				right = X + 4 * RADIUS + SENSITIVITY;
				bottom = Y + RADIUS + SENSITIVITY;
			}
		}

		public bool isThumbSelected()
		{
			return isSelected;
		}

		/// <summary>
		/// The bounds are strict, so a touch exactly on an edge of the box does not select the
		/// thumb.
		/// </summary>
		public void setSelected(float x, float y)
		{
			isSelected = x > left && x < right && y < bottom && y > top;
		}

		public void setSelected(bool selected)
		{
			isSelected = selected;
		}
	}
	
	public class VolumeThumb : ImageView
	{
		public VolumeThumb(Context context) : base(context)
		{
			Initialize(context, null, Resource.Style.Knob);
		}

		public VolumeThumb(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize(context, attrs, Resource.Style.Knob);
		}

		public VolumeThumb(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize(context, attrs, defStyle);
		}
		
		private void Initialize(Context context, IAttributeSet attrs, int defStyle)
		{
			Id = Resource.Id.innerCircle;
			Visibility = ViewStates.Visible;
			SetScaleType(ImageView.ScaleType.Center);
		}

		/// <summary>
		/// Forces a square using the larger of the two offered sizes: specs of 40 and 60 give 60 by
		/// 60.
		/// </summary>
		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
			var size = Math.Max(
				MeasureSpec.GetSize(widthMeasureSpec),
				MeasureSpec.GetSize(heightMeasureSpec));
			SetMeasuredDimension(size, size);			
		}

		/// <summary>
		/// Only recolors the background through the TintBackgroundDrawable extension; the view's
		/// Enabled state is not changed.
		/// </summary>
		public void SetEnabled(bool enabled)
		{
			Color color = enabled ? EnabledColor : DisabledColor;
			this.TintBackgroundDrawable(color);
		}

		public Color EnabledColor { get; set; }
		public Color DisabledColor { get; set; }
	}
	
	public class VolumeThumbAnim : Android.Views.ViewGroup
	{
		VolumeThumb innerCircle;
		VolumeThumb middleCircle;
		VolumeThumb outerCircle;

		public ThumbPosition position { get; set; }
		public int value { get; set; }
		float zoomFactorInner = 1.6F;
		float zoomFactorMiddle = 2.2F;
		float zoomFactorOuter = 2.7F;
		float thumbWidth;
		int viewsize;
		bool mMuted;

		public VolumeThumbAnim(Context context) : base(context)
		{
			Initialize(context, null, Resource.Style.Knob);
		}

		public VolumeThumbAnim(Context context, int defStyle) : base(context)
		{
			Initialize(context, null, defStyle);
		}

		public VolumeThumbAnim(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize(context, attrs, Resource.Style.Knob);
		}
		public VolumeThumbAnim(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize(context, attrs, defStyle);
		}

        /// <summary>
        /// Only the inner circle is tinted; the middle and outer circles are left untouched.
        /// </summary>
        public void SetEnabled(bool Enabled)
        {
			innerCircle.SetEnabled(Enabled);
        }

		/// <summary>
		/// Muting tints the inner circle with its disabled color and unmuting restores the enabled
		/// color.
		/// </summary>
		public void SetMuted(bool Muted)
		{
			this.mMuted = Muted;
            innerCircle.SetEnabled(!this.mMuted);
		}

		public VolumeThumb InnerCircle { get { return innerCircle; } }
		
		public void SetSelected(bool selected)
		{
			innerCircle.ClearAnimation();
			middleCircle.ClearAnimation();
			outerCircle.ClearAnimation();

			// All three circles first grow to 1.6 over 250ms. 100ms later the middle and outer
			// circles get new animators toward 2.2 and 2.7, which replace their running scale
			// animations, so those rings spread out past the inner circle.
			if (selected)
			{			   
			   Handler handler = new Handler(Looper.MainLooper);
			   handler.PostDelayed(() =>
			   {
				   
				   middleCircle.Animate().ScaleX(zoomFactorMiddle).ScaleY(zoomFactorMiddle).SetDuration(150).SetInterpolator(new Android.Views.Animations.AccelerateInterpolator());
				   outerCircle.Animate().ScaleX(zoomFactorOuter).ScaleY(zoomFactorOuter).SetDuration(150).SetInterpolator(new Android.Views.Animations.AccelerateInterpolator());

			   }, 100);

		       innerCircle.Animate().ScaleX(zoomFactorInner).ScaleY(zoomFactorInner).SetDuration(250).SetInterpolator(new Android.Views.Animations.AccelerateInterpolator());
			   middleCircle.Animate().ScaleX(zoomFactorInner).ScaleY(zoomFactorInner).SetDuration(250).SetInterpolator(new Android.Views.Animations.AccelerateInterpolator());
			   outerCircle.Animate().ScaleX(zoomFactorInner).ScaleY(zoomFactorInner).SetDuration(250).SetInterpolator(new Android.Views.Animations.AccelerateInterpolator());
			}
			else
			{
				// On release, all three circles return to scale 1 after a 100ms delay,
				// overshooting slightly before they settle.
				Handler handler = new Handler(Looper.MainLooper);
				handler.PostDelayed(()=>
				{
					innerCircle.Animate().ScaleX(1).ScaleY(1).SetDuration(200).SetInterpolator(new Android.Views.Animations.OvershootInterpolator());
					middleCircle.Animate().ScaleX(1).ScaleY(1).SetDuration(200).SetInterpolator(new Android.Views.Animations.OvershootInterpolator());
					outerCircle.Animate().ScaleX(1).ScaleY(1).SetDuration(200).SetInterpolator(new Android.Views.Animations.OvershootInterpolator());
				}, 100);
			}
		}


		private void Initialize(Context context, IAttributeSet attrs, int defStyle)
		{
			/*
			*get the thumb and positions
			*/

			position = new ThumbPosition(0, 0);
			// Each child sets its own Id to innerCircle in its Initialize, so the Ids are
			// reassigned just below.
			AddView(innerCircle = new VolumeThumb(context, attrs, defStyle));
			AddView(middleCircle = new VolumeThumb(context, attrs, defStyle));
			AddView(outerCircle = new VolumeThumb(context, attrs, defStyle));
			innerCircle.Id = Resource.Id.innerCircle;
			middleCircle.Id = Resource.Id.middleCircle;
			outerCircle.Id = Resource.Id.outerCircle;
			innerCircle.Visibility = ViewStates.Visible;
			middleCircle.Visibility = ViewStates.Visible;
			outerCircle.Visibility = ViewStates.Visible;

			// The TypedArray must be recycled after reading; thumbWidth is -1 when the attribute
			// is absent.
			var verticalSlider = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.HorizontalSlider, 0, defStyle);
			innerCircle.Background = verticalSlider.GetDrawable(Resource.Styleable.HorizontalSlider_thumbInnerCircleDrawable);
			middleCircle.Background = verticalSlider.GetDrawable(Resource.Styleable.HorizontalSlider_thumbMiddleCircleDrawable);
			outerCircle.Background = verticalSlider.GetDrawable(Resource.Styleable.HorizontalSlider_thumbOuterCircleDrawable);
			thumbWidth = verticalSlider.GetDimension(Resource.Styleable.HorizontalSlider_thumbWidth, -1);
			verticalSlider.Recycle();

		}

		protected override void OnLayout(bool force, int left, int top, int right, int bottom)
		{
			int width = right - left;
			int height = bottom - top;
			// Every child gets the same thumbWidth square centered in the group, so scaling about
			// the default center pivot grows the circles concentrically; for example, width 81 and
			// thumbWidth 30 give 25..55.
			innerCircle.Layout((int)(width - thumbWidth) / 2, (int)(height - thumbWidth) / 2,
					   (int)(width + thumbWidth) / 2, (int)(height + thumbWidth) / 2);
			middleCircle.Layout((int)(width - thumbWidth) / 2, (int)(height - thumbWidth) / 2,
					   (int)(width + thumbWidth) / 2, (int)(height + thumbWidth) / 2);
			outerCircle.Layout((int)(width - thumbWidth) / 2, (int)(height - thumbWidth) / 2,
					   (int)(width + thumbWidth) / 2, (int)(height + thumbWidth) / 2);
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
			// The group is sized for the outer circle at its largest zoom, for example 81 by 81
			// when thumbWidth is 30, whatever specs are offered.
			viewsize = (int)(thumbWidth * zoomFactorOuter);
			innerCircle.Measure(MeasureSpec.MakeMeasureSpec(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpecMode.AtMost),
					   MeasureSpec.MakeMeasureSpec(MeasureSpec.GetSize(heightMeasureSpec), MeasureSpecMode.AtMost));
			SetMeasuredDimension(viewsize, viewsize);
		}
	}
}
