/*
 * Stacks the sliders of animation controls vertically. While one slider is dragged, it fades out
 * every label and every other slider, then restores them all on release. AttachAnimationControl
 * wires these handlers and adds each slider with margins.
 */
using System;
using Android.Animation;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;
using Android.Widget;
using Gandalf.ViewModels.FineTuning;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.Views.SoundEnhancer;

namespace Gandalf.Droid.Shared.ViewControls.SoundEnhancer
{
	[Register("SESliderContainer")]
	public class SESliderContainer : LinearLayoutBase<SESliderContainer, SEViewModel>
	{
		public SESliderContainer(Context context) : base(context)
		{
			Initialize();
		}

		public SESliderContainer(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		public SESliderContainer(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}

		void Initialize()
		{
			Orientation = Orientation.Vertical;
			SetClipChildren(false);
			SetClipToPadding(false);
		}

		protected override void OnPrepareControl(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<SESliderContainer, SEViewModel> set)
		{
		}

		/// <summary>
		/// Set by the first drag step so the fade-out starts once per drag; cleared on release.
		/// </summary>
		bool hasInvoked = false;
		LinearInterpolator interpolator = new LinearInterpolator();

		void TouchDownOnSlider(object sender, EventArgs e)
		{
			if (!hasInvoked)
			{
				hasInvoked = true;
				for (var i = 0; i < ChildCount; i++)
				{
					var child = GetChildAt(i) as LabelAndSliderControl;
					if (child != null)
					{
						child.Label.Animate().Alpha(0).SetInterpolator(interpolator).SetDuration(200).Start();

						// sender is the dragged SliderControl, so it keeps its opacity while its
						// own label fades.
						if (child.Slider != sender)
							child.Slider.Animate().Alpha(0).SetInterpolator(interpolator).SetDuration(200).Start();
					}
				}
			}
		}

		void TouchUpOnSlider(object sender, EventArgs e)
		{
			hasInvoked = false;
			for (var i = 0; i < ChildCount; i++)
			{
				var child = GetChildAt(i) as LabelAndSliderControl;
				if (child != null)
				{
					child.Label.Animate().Alpha(1).SetInterpolator(interpolator).SetDuration(200).Start();
					child.Slider.Animate().Alpha(1).SetInterpolator(interpolator).SetDuration(200).Start();
				}
			}
		}

		public void AttachAnimationControl(ISEAnimationControl animationControl)
		{
			// An animation control whose Slider is not a LabelAndSliderControl is ignored.
			var labelAndSlider = animationControl.Slider as LabelAndSliderControl;

			if (labelAndSlider != null)
			{
				labelAndSlider.Slider.SliderValueChanging += TouchDownOnSlider;
				labelAndSlider.Slider.SliderValueChanged += TouchUpOnSlider;

				var p = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

				// 10 dp converted to pixels, used as the margin on all four sides.
				int padding = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, Resources.DisplayMetrics);

				p.SetMargins(padding, padding, padding, padding);
                
				AddView(labelAndSlider, p);
			}
		}
	}
}
