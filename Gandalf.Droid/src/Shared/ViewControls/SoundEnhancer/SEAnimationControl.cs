/*
 * Couples a feature slider to a full-size animation, with a title and a state label overlaid in
 * the top-left corner. The bound Values become state labels at evenly spaced positions from 0 to
 * 1. Dragging fades the overlay in, feeds each value to the animation model and raises
 * InteractionStarted. On release the value snaps to the nearest default position and its index
 * goes to the view model's Select command. 1.5 s later, unless another drag has begun, the labels
 * fade and InteractionEnded fires. The done timestamp shared by these handlers decides whether a
 * pending fade still applies.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.ViewModels.FineTuning;
using Gandalf.Droid.Shared.Extensions;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.Views.SoundEnhancer;

namespace Gandalf.Droid.Shared.ViewControls.SoundEnhancer
{
	public abstract class SEAnimationControl<T> : FrameLayoutBase<SEAnimationControl<T>, SEFeatureViewModel>, ISEAnimationControl where T : ISEModel
	{
		bool visible = true;
		internal LabelControl topLabel;
		internal SEValueTextView stateLabel;
		LabelAndSliderControl labelAndSlider;
		internal SEAnimation<T> animation;
		ObservableCollection<SEFeatureValueViewModel> model;
		/// <summary>
		/// Called from Initialize during base construction, so an override runs before the subclass
		/// constructor body and must not rely on subclass fields.
		/// </summary>
		internal abstract SEAnimation<T> CreateAnimation();

		public SEAnimationControl(Context context) : base(context)
		{
			Initialize();
		}

		public SEAnimationControl(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		public SEAnimationControl(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}

		void Initialize()
		{
			topLabel = new LabelControl(Context);
			labelAndSlider = new LabelAndSliderControl(Context);
			stateLabel = new SEValueTextView(Context);

			// Added first so the animation is drawn beneath the label column. Clipping is off on
			// both layers so children may draw past their bounds.
			AddView(animation = CreateAnimation(), new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent));
			SetClipChildren(false);
			SetClipToPadding(false);

			var linearLayout = new LinearLayout(Context);
			linearLayout.SetClipChildren(false);
			linearLayout.SetClipToPadding(false);
			linearLayout.Orientation = Orientation.Vertical;
			var layoutParams = new FrameLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            layoutParams.Gravity = GravityFlags.Top | GravityFlags.Left;
			layoutParams.TopMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, Resources.DisplayMetrics);
			layoutParams.LeftMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 30, Resources.DisplayMetrics);
			AddView(linearLayout, layoutParams);

			linearLayout.AddView(topLabel, new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent));
			linearLayout.AddView(stateLabel, new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent));

			// Subclass hook; it runs after the labels are in place but before the slider events
			// are wired.
			ControlInitialized();

			// The slider is never added to this view; SESliderContainer.AttachAnimationControl
			// hosts it later.
			labelAndSlider.Slider.SliderValueChanged += SliderValueChanged;
			labelAndSlider.Slider.SliderValueChanging += SliderValueChanging;

			topLabel.Alpha = 0;
			stateLabel.Alpha = 0;
			animation.Alpha = 0;
		}

		internal virtual void ControlInitialized()
		{
		}

		protected override void OnPrepareControl(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<SEAnimationControl<T>, SEFeatureViewModel> set)
		{
			set.Bind(topLabel).To(m => m.Title);
			set.Bind(labelAndSlider).For(mn => mn.DataContext).To(m => m);
			set.Bind(this).For(mn => mn.Values).To(mn => mn.Values);
			set.Bind(this).For(mn => mn.EnabledFeature).To(mn => mn.Visible);
		}

		public string Title
		{
			get { return topLabel.Text; }
			set { topLabel.Text = value; }
		}

		public List<string> States
		{
			set
			{
				if (stateLabel != null)
					stateLabel.ClearStates();

				if (value != null)
				{
					// Positions are spread evenly across 0..1, so three states get 0, 0.5 and 1.
					var l = 0f;
					foreach (var f in value)
						stateLabel.AddState(f, l++ / (value.Count - 1));

					if (value.Count > 0)
						stateLabel.SetSelectedIndex(0, false);
				}
				else
				{
					if (labelAndSlider != null)
						labelAndSlider.Slider.DefaultPositions = new float[0];
				}
			}
		}

		// hide
		public void ForceHideIfNotActive()
		{
			// Acts only while a drag's overlay is up and that drag has not been released. Updating
			// done makes any pending delayed fade see a changed timestamp and skip.
			if (animation.Animating && !active)
			{
				done = DateTime.Now;
				topLabel.Alpha = 0;
				stateLabel.Alpha = 0;
				animation.Alpha = 0;
				animation.Animating = false;
				InteractionEnded?.Invoke(this, EventArgs.Empty);
			}
		}

		void SliderValueChanged(object sender, EventArgs args)

		{
			stateLabel.AdjustingValue = labelAndSlider.Slider.Value;

			animation.Model.Value = labelAndSlider.Slider.Value;

			active = false;
			// If a new drag step updates done within 1500 ms, this callback sees a different value
			// and leaves the overlay visible.
			var currentDone = done;
			PostDelayed(() => {
				if (done == currentDone)
				{
					if (animation != null)
					{
						animation.Animating = false;
						topLabel.Animate().Alpha(0).SetStartDelay(100).SetDuration(300).Start();
						stateLabel.Animate().Alpha(0).SetStartDelay(100).SetDuration(300).Start();
						InteractionEnded?.Invoke(this, EventArgs.Empty);
					}
				}
			}, 1500);

			(DataContext as SEFeatureViewModel).Select.Execute(IndexOfSelectedValue());

			// Snaps to the closest default position. With positions 0, 0.5 and 1, a release at 0.7
			// (distances 0.7, 0.2, 0.3) lands on 0.5.
			var slider = sender as Gandalf.Droid.Shared.ViewControls.SliderControl.SliderControl;
			var newPosition = 0f;
			var current = slider.Value;
			var closest = float.MaxValue;

			foreach (var p in slider.DefaultPositions)
			{
				if (Math.Abs(current - p) < closest)
				{
					closest = Math.Abs(current - p);
					newPosition = p;
				}
			}

			animation.Model.Value = newPosition;
			slider.Value = newPosition;
		}

		/// <summary>
		/// Returns the index of the default position nearest the slider value. On a tie the first
		/// position wins because of the strict comparison; with no positions the result is -1.
		/// </summary>
		int IndexOfSelectedValue()
		{
			var index = -1;
			var idx = 0;

			var slider = labelAndSlider.Slider;
			var value = slider.Value;
			var closest = float.MaxValue;

			foreach (var val in slider.DefaultPositions)
			{
				if (Math.Abs(value - val) < closest)
				{
					closest = Math.Abs(value - val);
					index = idx;
				}
				idx++;
			}
			return index;
		}

		bool active;
		DateTime done;

		void SliderValueChanging(object sender, EventArgs args)
		{
			done = DateTime.Now;

			var slider = sender as Gandalf.Droid.Shared.ViewControls.SliderControl.SliderControl;
			stateLabel.AdjustingValue = slider.Value;
			animation.Model.Value = slider.Value;

			// The fade-in and InteractionStarted happen once per drag; later steps only update the
			// label and the animation model.
			if (!animation.Animating)
			{
				active = true;
				animation.Animating = true;
				animation.Animate().Alpha(1).SetDuration(300).Start();
				topLabel.Animate().Alpha(1).SetDuration(300).Start();
				stateLabel.Animate().Alpha(1).SetDuration(300).Start();

				InteractionStarted?.Invoke(this, EventArgs.Empty);
			}
		}

		public bool EnabledFeature
		{
			get { return visible; }
			set
			{
				if (visible != value)
				{
					visible = value;
					labelAndSlider.SetVisible(visible);
				}
			}
		}

		/// <summary>
		/// Moves the PropertyChanged and CollectionChanged subscriptions from the old collection to
		/// the new one, so a replaced collection stops triggering rebuilds.
		/// </summary>
		public virtual ObservableCollection<SEFeatureValueViewModel> Values
		{
			get
			{
				return model;
			}
			set
			{
				if (model != null)
				{
					foreach (var f in model)
					{
						f.PropertyChanged -= FeatureValueChanged;
					}
					model.CollectionChanged -= FeatureValueCollectionChanged;
				}

				model = value;

				if (model != null)
				{
					foreach (var f in model)
					{
						f.PropertyChanged += FeatureValueChanged;
					}
					model.CollectionChanged += FeatureValueCollectionChanged;
				}

				RebuildStates();
			}
		}
		void FeatureValueCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			RebuildStates();
		}
		void FeatureValueChanged(object sender, PropertyChangedEventArgs e)
		{
			RebuildStates();
		}
		/// <summary>
		/// Any change regenerates the full list of DisplayValue texts. A null model yields an empty
		/// list, which clears the labels without touching the slider positions.
		/// </summary>
		void RebuildStates()
		{
			if (model == null)
			{
				States = new List<string>();
				return;
			}

			var states = new List<string>();
			for (var i = 0; i < model.Count; i++)
			{
				states.Add(model[i].DisplayValue.Text);
			}
			States = states;
		}

		public Gandalf.Home.IBaseSlider Slider
		{
			get { return labelAndSlider; }
		}

		public event EventHandler<EventArgs> InteractionStarted;
		public event EventHandler<EventArgs> InteractionEnded;
	}
}
