/*
 * Implements a vertical slider whose value in 0..1 places an InteractiveThumb from the top (0) to
 * the bottom (1) of the view. Bound values go through Value, which jumps on the first assignment
 * and afterwards animates via ObjectAnimator on the exported value accessors. Touch input animates
 * the thumb to a tapped point, or follows a drag once it passes the touch slop. Each position
 * change is reported to an IGainSliderImplicitHost parent. SlideChanging runs only while a pointer
 * is tracked, and SlideChanged runs when the tracked pointer lifts.
 */
using Android.Animation;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.Droid.Shared.ViewControls.Thumb;
using Gandalf.Home;
using Java.Interop;
using MvvmCross.Binding.BindingContext;
using System;
using System.Windows.Input;
using System.Linq.Expressions;
namespace Gandalf.Droid.Shared.ViewControls.GainControl
{
    public class GainSliderControl : FrameLayoutBase<GainSliderControl, SliderViewModel>
	{
        public ICommand OnSliderValueChanging{ get; set; }
        public ICommand OnSliderValueChanged { get; set; }

        private float value;

		/// <summary>
		/// -1 means no pointer is being tracked; otherwise this holds the id of the pointer that
		/// owns the gesture.
		/// </summary>
		private int touchIndex = -1;
		/// <summary>
		/// Starts outside 0..1 so the first bound Value always differs and is applied.
		/// </summary>
		private float targetValue = -2;
		
		private InteractiveThumb thumb;
		private ObjectAnimator current;
		
		private bool dragon;
		private float startY;

		public GainSliderControl(Context context) : base(context)
        {
            Initialize();
        }

        public GainSliderControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public GainSliderControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        void Initialize()
        {

			this.SetClipChildren(false);
			this.Focusable = true;

            thumb = new InteractiveThumb(Context);
			FrameLayout.LayoutParams lp = new FrameLayout.LayoutParams(FrameLayout.LayoutParams.WrapContent, FrameLayout.LayoutParams.WrapContent);
			lp.Gravity = GravityFlags.CenterHorizontal | GravityFlags.Center;

			this.Focusable = true;
            AddView(thumb, lp);
        }

        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<GainSliderControl, SliderViewModel> set) {
            //Both control and thumb enabled state
            set.Bind(this).For(t => t.Value).To(m => m.Value);

            set.Bind(this).For(t => t.Enabled).To(m => m.Enabled);
            set.Bind(thumb).For(t => t.Enabled).To(m => m.Enabled);
            set.Bind(thumb).For(t => t.ThumbColor).To(m => m.ThumbColor);
            set.Bind(this).For(t => t.OnSliderValueChanged).To(m => m.SlideChanged);
            set.Bind(this).For(t => t.OnSliderValueChanging).To(m => m.SlideChanging);


        }

        [Export]
		public float getValue()
		{
			return value;
		}

        [Export]
        public void setValue(float value)
		{
			this.value = value;
			float coord = this.value * 2 - 1.0f;
			// Maps value to an offset from the centre: with Height 300 and a 60-pixel thumb, 0.25
			// gives coord -0.5 and TranslationY -60.
			thumb.TranslationY = coord * (Height - thumb.Height) / 2.0f;
			
			if (Parent is IGainSliderImplicitHost implicitHost) {
				implicitHost.SliderValueChanged(this, this, value);		
			}

			// Fires only while a pointer is tracked, which includes the animation started by a
			// tap.
			if (touchIndex != -1 && OnSliderValueChanging != null && OnSliderValueChanging.CanExecute(value)) {
				OnSliderValueChanging.Execute(value);
			}
		}

		/// <summary>
		/// Set animated but WITHOUT firing ValueChanged event
		/// </summary>
		public float Value
		{
			get 
			{
				return targetValue;
			}
			set
			{
				if(Math.Abs(value - targetValue) > float.Epsilon)
				{
					targetValue = value;
					if(animatingValue)
					{
						// Targets the "value" property through the exported getter and setter.
						// targetValue is updated above.
						if(current != null)
						{
							current.Cancel();
						}
						// ObjectAnimator finds the exported getValue and setValue for the "value"
						// property by name.
						current = ObjectAnimator.OfFloat(this, "value", value);
						current.SetDuration(200);
						current.Start();
					}
					else
					{
						setValue(value);
					}
					// From now on, new values animate over 200 ms rather than jumping.
					animatingValue = true;
				}
			}
		}
		bool animatingValue;

		public override bool OnTouchEvent(MotionEvent e)
		{
			if (!Enabled)
			{
				return false;
			}

			float pad = thumb.Height / 2;
						
			// Converts touch Y to a clamped value: with Height 300 and thumb height 60, pad is 30
			// and Y 150 gives 120/240 = 0.5.
			float newTargetValue = Math.Min(1.0f, Math.Max(0.0f, (e.GetY() - pad) / (Height - 2.0f * pad)));

			if(e.ActionMasked == MotionEventActions.Down || e.ActionMasked == MotionEventActions.PointerDown)
			{
				if(touchIndex == -1)
				{
					touchIndex = e.GetPointerId(e.ActionIndex);

					startY = e.GetY();
					
					var diff = Math.Abs(value - newTargetValue);

					targetValue = newTargetValue;

					if(current != null)
					{
						current.Cancel();
					}
					current = ObjectAnimator.OfFloat(this, "value", newTargetValue);
					// Duration scales with distance: a jump of 0.5 takes 100 ms.
					current.SetDuration((long)(diff * 200));
					current.Start();

					if (Parent is IGainSliderImplicitHost implicitHost) {
						implicitHost.SliderValueChangeBegin(this, this);		
					}

					thumb.Highlighted = true;
				}
			}
			else if(e.ActionMasked == MotionEventActions.Up || e.ActionMasked == MotionEventActions.PointerUp || e.ActionMasked == MotionEventActions.Cancel)
			{
				// Only the owning pointer ends the gesture; other fingers lifting are ignored.
				if(touchIndex == e.GetPointerId(e.ActionIndex))
				{
					touchIndex = -1;
					dragon = false;
					thumb.Highlighted = false;
					if (Parent is IGainSliderImplicitHost implicitHost) {
						implicitHost.SliderValueChangeEnd(this, this);
					}

					// Reports targetValue, the tapped or last dragged position, even if the tap
					// animation is still running.
					if (OnSliderValueChanged != null && OnSliderValueChanged.CanExecute(targetValue)) {
						OnSliderValueChanged.Execute(targetValue);
					}
				}
			}
			else if(e.ActionMasked == MotionEventActions.Move)
			{
				if(touchIndex == e.GetPointerId(e.ActionIndex))
				{
					if(!dragon)
					{
						// Dragging starts only once the finger has moved past the touch slop from
						// its down position.
						dragon = Math.Abs(startY - e.GetY()) > ViewConfiguration.Get(Context).ScaledTouchSlop;
					}
					if(dragon)
					{
						if(current != null)
						{
							current.Cancel();
						}
						// While dragging, the thumb tracks the finger directly and replaces any
						// running animation.
						current = null;
						targetValue = newTargetValue;
						setValue(newTargetValue);
					}
				}
			}
			
			// Consuming every event while enabled keeps the rest of the gesture coming to this
			// view.
			return true;
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
		}
		protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
		{
			base.OnLayout(changed, left, top, right, bottom);
			// Re-applies the thumb offset because it depends on Height, which changes with layout.
			float coord = value * 2 - 1.0f;
			thumb.TranslationY = coord * (Height - thumb.Height) / 2.0f;
		}
    }
}
