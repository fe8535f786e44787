/*
 * Shows two stacked horizontal volume sliders, top and bottom, each with a name label, a side
 * label, a mute button and a disabled-until-allowed slider. It binds to a
 * VolumeSliderPairViewModel once a data context arrives, passing each slider its own slider model
 * and copying labels, tints, visibility, enabled, muted and split state into this view's
 * properties. Their setters redraw the icons, tints and visibility. Taps on the split and mute
 * buttons do not change local state; they run the bound commands with the negated current value
 * and wait for the new state to come back through binding. Setting IsSplit animates between a
 * collapsed and a 1.7 times taller layout, blocked by a flag during the roughly 300 ms transition.
 */
using System;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Classes;
using Gandalf.Droid.Extensions;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Model.UseCases.Sessions.SwitchProgram;
using AndroidX.CardView.Widget;
using Gandalf.Droid.Cross.Handlers;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using Gandalf.Home;
using CyveZo.App.Common.Enums;
using Gandalf.Droid.Shared.HorizontalSlider;

namespace Gandalf.Droid.Areas.Home.Sliders
{
	public class VolumeSliderPairView : RelativeLayout, IMvxBindingContextOwner
	{
		HorizontalAnimSlider VolumeTop;
		HorizontalAnimSlider VolumeBottom;
		TextView SliderNameTop;
		TextView SliderNameBottom;
		TextView HiSideTxtTop;
		TextView HiSideTxtBottom;
		FrameLayout SliderContainer;


		RelativeLayout TopSlider;

		RelativeLayout BottomSlider;
		/// <summary>
		/// True while a split or collapse animation runs; it blocks both the split button and every
		/// IsSplit set, and is cleared by a callback posted 320 ms after the animation starts.
		/// </summary>
		private bool isAnimating;
		/// <summary>
		/// Collapsed container height, captured the first time the container reports a non-zero
		/// height and never updated after that; the split height is derived from it.
		/// </summary>
		private int sliderControlHeight;
		/// <summary>
		/// Fade and alpha animation length in milliseconds, shared by every animation in this view.
		/// </summary>
		private const int Duration = 300;

		ImageView splitButton;
		/// <summary>
		/// Raised just before each animated split or collapse, and not when the change is deferred
		/// or applied without animation.
		/// </summary>
		public event EventHandler SplitPressed;

		ImageView mutedButton_Top;
		ImageView mutedButton_Bottom;


		/// <summary>
		/// Without attributes the pair falls back to the VolumeBaseControlWithTextAppearance style.
		/// </summary>
		public VolumeSliderPairView(Context context) : base(context)
		{ Initialize(context, null, Resource.Style.VolumeBaseControlWithTextAppearance); }

		public VolumeSliderPairView(Context context, int defStyle) : base(context)
		{ Initialize(context, null, defStyle); }

		/// <summary>
		/// The style named in the XML attributes is used as the default style.
		/// </summary>
		public VolumeSliderPairView(Context context, IAttributeSet attrs) : base(context, attrs)
		{ Initialize(context, attrs, attrs.StyleAttribute); }

		public VolumeSliderPairView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{ Initialize(context, attrs, defStyle); }

		/// <summary>
		/// Builds the control from its layout and wires the click handlers and bindings. Both
		/// sliders start disabled, and both side labels start fully transparent until a split fades
		/// them in.
		/// </summary>
		private void Initialize(Context context, IAttributeSet attrs, int defStyle)
		{
			var view = (ViewGroup)LayoutInflater.From(context).Inflate(Resource.Layout.volume_slider_pair_control, null);
			// The inflated layout fills the width and wraps its content in height.
			AddView(view, new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent));

			SliderContainer = view.FindViewById<FrameLayout>(Resource.Id.sliderContainer);
			VolumeTop = view.FindViewById<HorizontalAnimSlider>(Resource.Id.coneSliderControlTop);
			VolumeTop.IsEnabled = false;

			VolumeBottom = view.FindViewById<HorizontalAnimSlider>(Resource.Id.coneSliderControlBottom);
			VolumeBottom.IsEnabled = false;

			SliderNameTop = view.FindViewById<TextView>(Resource.Id.nameConeControlTop);
			SliderNameTop.SetTextStyle(SharedThemeManager.DarkTheme.FontStyles.BodyLeft);
			SliderNameTop.SetTextColor(SharedThemeManager.DarkTheme.Element.ToDroidColor());

			SliderNameBottom = view.FindViewById<TextView>(Resource.Id.nameConeControlBottom);
			SliderNameBottom.SetTextStyle(SharedThemeManager.DarkTheme.FontStyles.BodyLeft);
			SliderNameBottom.SetTextColor(SharedThemeManager.DarkTheme.Element.ToDroidColor());

			HiSideTxtTop = view.FindViewById<TextView>(Resource.Id.txtVolumeControlTop);
			HiSideTxtTop.SetTextStyle(SharedThemeManager.DarkTheme.FontStyles.BodyLeft);
			HiSideTxtTop.SetTextColor(SharedThemeManager.DarkTheme.Element.ToDroidColor());
			// Side labels are only shown in the split layout, so they start invisible.
			HiSideTxtTop.Alpha = 0;

			HiSideTxtBottom = view.FindViewById<TextView>(Resource.Id.txtVolumeControlBottom);
			HiSideTxtBottom.SetTextStyle(SharedThemeManager.DarkTheme.FontStyles.BodyLeft);
			HiSideTxtBottom.SetTextColor(SharedThemeManager.DarkTheme.Element.ToDroidColor());
			HiSideTxtBottom.Alpha = 0;

			//control click events
			TopSlider = view.FindViewById<RelativeLayout>(Resource.Id.rlVolumsliderControlTop);
			BottomSlider = view.FindViewById<RelativeLayout>(Resource.Id.rlVolumsliderControlBottom);

			splitButton = view.FindViewById<ImageView>(Resource.Id.imgSplitButton);
			splitButton.Click += SplitButton_Click;

			mutedButton_Top = view.FindViewById<ImageView>(Resource.Id.imgSmallMutedButtonNew);
			mutedButton_Top.Click += Muted_Top_Button_Click;

			mutedButton_Bottom = view.FindViewById<ImageView>(Resource.Id.imgSmallMutedButton);
			mutedButton_Bottom.Click += Muted_Bottom_Button_Click;

			#region Binding
			// The binding context must exist before DelayBind, because DataContext reads and
			// writes through it.
			BindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(context)));

			// MvvmCross runs this block once a data context is available, so the view model's
			// sub-objects can be bound.
			this.DelayBind(() =>
			{
				var set = this.CreateBindingSet<VolumeSliderPairView, VolumeSliderPairViewModel>();

				// Each slider gets its own slider view model as its data context rather than
				// individual property bindings.
				set.Bind(VolumeTop)
				   .For(t => t.DataContext)
				   .To(m => m.TopSlider.Slider);

				set.Bind(VolumeBottom)
				  .For(t => t.DataContext)
				  .To(m => m.BottomSlider.Slider);

				// Both tints come from the top slider's model only, and the bottom mute button
				// uses them too.
				set.Bind(this)
					.For(mn => mn.UnmuteTint)
					.To(mn => mn.TopSlider.UnmuteTint);

				set.Bind(this)
					.For(mn => mn.MutedTint)
					.To(mn => mn.TopSlider.MutedTint);

				set.Bind(this)
				  .For(mn => mn.SliderPairTextBottom)
				  .To(mn => mn.BottomSlider.LabelLeft);

				set.Bind(this)
					 .For(mn => mn.SliderPairTextTop)
					 .To(mn => mn.TopSlider.LabelLeft);

				set.Bind(this)
				   .For(mn => mn.SliderPairSideTextBottom)
				   .To(mn => mn.BottomSlider.LabelRight);

				set.Bind(this)
					 .For(mn => mn.SliderPairSideTextTop)
					 .To(mn => mn.TopSlider.LabelRight);

				set.Bind(splitButton).For("GNVisible").To(mn => mn.SplitIconVisible);
				set.Bind(this).For(m => m.CollapseSplitCommandInView).To(mn => mn.CollapseSplitCommand);
				set.Bind(this).For(mn => mn.IsSplit).To(mn => mn.IsSplit);

				//Top Slider
				set.Bind(this).For(m => m.MuteTopCommandInView).To(mn => mn.TopSlider.MuteUnmuteCommand);
				set.Bind(this).For(mn => mn.IsMutedTop).To(mn => mn.TopSlider.Muted);

				//Bottom Slider
				set.Bind(this).For(m => m.MuteBottomCommandInView).To(mn => mn.BottomSlider.MuteUnmuteCommand);
				set.Bind(this).For(mn => mn.IsMutedBottom).To(mn => mn.BottomSlider.Muted);


				set.Bind(this).For(mn => mn.IsMuteButtonTop).To(mn => mn.TopSlider.Enabled);
				set.Bind(this).For(mn => mn.IsMuteButtonBottom).To(mn => mn.BottomSlider.Enabled);


				set.Bind(this).For(mn => mn.TopIsVisible).To(mn => mn.TopSlider.Visible);
				set.Bind(this).For(mn => mn.BottomIsVisible).To(mn => mn.BottomSlider.Visible);


				set.Apply();

				// Runs after Apply, so it uses the MutedTint that binding has just delivered.
				splitButton.SetColorFilter(this.MutedTint, PorterDuff.Mode.Multiply);
			});
			#endregion
		}

		#region Events

		/// <summary>
		/// Splits the button_ click.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void SplitButton_Click(object sender, EventArgs e)
		{
			// Taps during an animation are dropped, not queued. The command receives the opposite
			// of the current split state; this view only changes when the bound IsSplit is written
			// back.
			if (this.isAnimating) return;
			if (this.CollapseSplitCommandInView != null)
			{
				var canExecute = this.CollapseSplitCommandInView.CanExecute(!this.IsSplit);
				if (canExecute)
				{
					this.CollapseSplitCommandInView.Execute(!this.IsSplit);
				}
			}

		}

		private void Muted_Top_Button_Click(object sender, EventArgs e)
		{
			if (this.MuteTopCommandInView != null)
			{
				// Asks the top slider's mute command to switch to the opposite of the current top
				// muted state. Unlike the split button, this is not blocked by animations.
				var canExecute0 = this.MuteTopCommandInView.CanExecute(!this.isMutedTop);
				if (canExecute0)
				{
					this.MuteTopCommandInView.Execute(!this.isMutedTop);
				}
			}
		}

		private void Muted_Bottom_Button_Click(object sender, EventArgs e)
		{
			if (this.MuteBottomCommandInView != null)
			{
				// Same pattern for the bottom slider, using its own command and muted state.
				var canExecute = this.MuteBottomCommandInView.CanExecute(!this.isMutedBottom);
				if (canExecute)
				{
					this.MuteBottomCommandInView.Execute(!this.isMutedBottom);
				}
			}
		}


		#endregion


		#region Properties

		/// <summary>
		/// Sets a value indicating whether this <see cref="T:Gandalf.Droid.Areas.Home.Sliders.VolumeSliderPairView"/> is SplitVolume.
		/// </summary>
		/// <value><c>true</c> if Split; otherwise, <c>false</c>.</value>
		private bool isSplit;

		public bool IsSplit
		{
			get { return this.isSplit; }
			set
			{
				// A value arriving mid-animation is discarded, so the view can stay in the old
				// state until IsSplit is set again.
				if (this.isAnimating) return;

				// Captured on the first set that finds the container laid out, so later split
				// heights always scale from the collapsed height.
				if (this.sliderControlHeight == 0 && this.SliderContainer.Height > 0)
				{
					this.sliderControlHeight = this.SliderContainer.Height;
				}

				this.isSplit = value;
				if (this.isSplit)
				{
					// A zero height means the container is not laid out yet, so nothing can be
					// animated.
					if (this.SliderContainer.Height > 0)
					{
						this.isAnimating = true;
						this.OnSplitChanging();

						this.HiSideTxtTop.Animate().Alpha(1).SetDuration(Duration);
						this.HiSideTxtBottom.Animate().Alpha(1).SetDuration(Duration);

						// Clears the animation flag slightly after the 300 ms fades end.
						var handler = new Android.OS.Handler(Looper.MainLooper);
						handler.PostDelayed(() =>
						{
							this.isAnimating = false;

						}, 320);

						// For example, a 200 px collapsed height becomes (int)(200 × 1.7) = 340
						// px.
						this.SliderContainer.LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, (int)((float)this.sliderControlHeight * 1.7f));
						// Fading in the top slider over the enlarged container reveals the second
						// slider of the pair.
						this.TopSlider.Animate().Alpha(1).SetDuration(Duration).Start();
						this.splitButton.SetImageResource(Resource.Drawable.ic_collapseScreen);

					}
					else
					{
						var handler = new Android.OS.Handler(Looper.MainLooper);
						// The container has not been laid out yet, so no height can be computed.
						// After one second the current IsSplit state is applied again to the view.
						handler.PostDelayed(() =>
						{
							// Re-enters the setter with the stored value. If the container is
							// still unmeasured it posts another retry, so this repeats every
							// second until the container has a height. If an animation is running
							// at that moment, the retry is dropped.
							this.IsSplit = this.isSplit;
						}, 1000);
					}
				}
				else
				{
					if (this.SliderContainer.Height > 0)
					{
						this.isAnimating = true;
						this.OnSplitChanging();

						this.HiSideTxtTop.Animate().Alpha(0).SetDuration(Duration);
						this.HiSideTxtBottom.Animate().Alpha(0).SetDuration(Duration);

						var handler = new Android.OS.Handler(Looper.MainLooper);
						handler.PostDelayed(() =>
						{
							this.isAnimating = false;

						}, 320);

						this.TopSlider.Animate().Alpha(0).SetDuration(Duration).Start();
						// Back to the captured collapsed height. This is set after the top slider
						// fade starts, not before.
						this.SliderContainer.LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, this.sliderControlHeight);
					}
					else
					{
						// Before layout the collapse is applied instantly by hiding the top
						// slider, with no retry and no height change.
						this.TopSlider.Alpha = 0;
					}

					// The expand icon is set in both collapse branches, whereas the collapse icon
					// is set only when a split is actually animated.
					this.splitButton.SetImageResource(Resource.Drawable.ic_expandScreen);
				}
			}
		}
		private bool isMutedTop;
		public bool IsMutedTop
		{

			get { return this.isMutedTop; }
			set
			{
				this.isMutedTop = value;
				// Keeps the slider's own muted look in step with the button.
				this.VolumeTop.IsMuted = this.isMutedTop;
				// A muted slider shows the mute icon tinted with UnmuteTint; an unmuted one shows
				// the unmute icon tinted with MutedTint.
				if (this.isMutedTop)
				{
					this.mutedButton_Top.SetImageResource(Resource.Drawable.ic_mute_slider);
					this.mutedButton_Top.SetColorFilter(this.UnmuteTint, PorterDuff.Mode.Multiply);
				}
				else
				{
					this.mutedButton_Top.SetImageResource(Resource.Drawable.ic_unmute_slider);
					this.mutedButton_Top.SetColorFilter(this.MutedTint, PorterDuff.Mode.Multiply);
				}
			}
		}

		private bool isMutedBottom;
		public bool IsMutedBottom
		{

			get { return this.isMutedBottom; }
			set
			{
				this.isMutedBottom = value;
				// Mirrors the top slider's logic for the bottom slider and its button.
				this.VolumeBottom.IsMuted = this.isMutedBottom;
				if (this.isMutedBottom)
				{
					this.mutedButton_Bottom.SetImageResource(Resource.Drawable.ic_mute_slider);
					this.mutedButton_Bottom.SetColorFilter(this.UnmuteTint, PorterDuff.Mode.Multiply);
				}
				else
				{
					this.mutedButton_Bottom.SetImageResource(Resource.Drawable.ic_unmute_slider);
					this.mutedButton_Bottom.SetColorFilter(this.MutedTint, PorterDuff.Mode.Multiply);
				}
			}
		}


		/// <summary>
		/// Raises the split changing event.
		/// </summary>
		private void OnSplitChanging()
		{
			this.SplitPressed?.Raise(this, EventArgs.Empty);
		}

		/// <summary>
		/// Collapse/split command attached in view model.
		/// </summary>
		/// <value>The collapse/split command in view.</value>
		public ICommand CollapseSplitCommandInView
		{ get; set; }
		public ICommand MuteTopCommandInView { get; set; }
		public ICommand MuteBottomCommandInView { get; set; }
		public Color UnmuteTint { get; set; }
		public Color MutedTint { get; set; }


		private bool isMuteButtonTop;
		public bool IsMuteButtonTop
		{
			get { return this.isMuteButtonTop; }
			set
			{
				this.isMuteButtonTop = value;
				// The button gets UnmuteTint only when it is enabled and its slider is muted;
				// otherwise it gets MutedTint. Enabling also unlocks the slider itself, which
				// Initialize left disabled.
				this.mutedButton_Top.SetColorFilter(this.isMuteButtonTop && this.isMutedTop ? this.UnmuteTint : this.MutedTint, PorterDuff.Mode.Multiply);
				this.mutedButton_Top.Enabled = this.isMuteButtonTop;
				this.VolumeTop.IsEnabled = this.isMuteButtonTop;
			}
		}

		private bool isMuteButtonBottom;
		public bool IsMuteButtonBottom
		{
			get { return this.isMuteButtonBottom; }
			set
			{
				this.isMuteButtonBottom = value;
				// Same rule for the bottom: enabled and muted gives UnmuteTint, otherwise
				// MutedTint, and the bottom slider is enabled together with its button.
				this.mutedButton_Bottom.SetColorFilter(this.isMuteButtonBottom && this.isMutedBottom ? this.UnmuteTint : this.MutedTint, PorterDuff.Mode.Multiply);
				this.mutedButton_Bottom.Enabled = this.isMuteButtonBottom;
				this.VolumeBottom.IsEnabled = this.isMuteButtonBottom;
			}
		}
		private bool topIsVisible;
		public bool TopIsVisible
		{
			get { return this.topIsVisible; }
			set
			{
				this.topIsVisible = value;
				// Gone rather than Invisible, so a hidden slider also gives up its layout space.
				this.TopSlider.Visibility = this.topIsVisible ? ViewStates.Visible : ViewStates.Gone;
			}
		}

		private bool bottomIsVisible;
		public bool BottomIsVisible
		{
			get { return this.bottomIsVisible; }
			set
			{
				this.bottomIsVisible = value;
				// Hides or shows the bottom slider's block in the same way, removing it from the
				// layout when hidden.
				this.BottomSlider.Visibility = this.bottomIsVisible ? ViewStates.Visible : ViewStates.Gone;
			}
		}

		/// <summary>
		/// Gets or sets the range slider pair text, appears boved the slider.
		/// </summary>
		/// <value>The range slider pair text.</value>
		private StringsIds slidePairTextTop;
		public StringsIds SliderPairTextTop
		{
			get
			{
				return slidePairTextTop;
			}

			set
			{
				slidePairTextTop = value;
				// For null or whitespace-only text the label fades out but keeps its previous
				// text. Otherwise the new text is set and the label fades in.
				if (this.slidePairTextTop == null || string.IsNullOrWhiteSpace(this.slidePairTextTop.Text))
				{
					this.SliderNameTop.Animate().Alpha(0).SetDuration(Duration);
				}
				else
				{
					this.SliderNameTop.Text = this.SliderPairTextTop.Text;
					this.SliderNameTop.Animate().Alpha(1).SetDuration(Duration);
				}
			}
		}
		/// <summary>
		/// Gets or sets the range slider pair text, appears boved the slider.
		/// </summary>
		/// <value>The range slider pair text.</value>
		private StringsIds slidePairTextBottom;
		public StringsIds SliderPairTextBottom
		{
			get
			{
				return slidePairTextBottom;
			}

			set
			{
				slidePairTextBottom = value;
				// The bottom label follows the same fade rule: blank hides it, any other text
				// replaces and shows it.
				if (this.slidePairTextBottom == null || string.IsNullOrWhiteSpace(this.slidePairTextBottom.Text))
				{
					this.SliderNameBottom.Animate().Alpha(0).SetDuration(Duration);
				}
				else
				{
					this.SliderNameBottom.Text = this.SliderPairTextBottom.Text;
					this.SliderNameBottom.Animate().Alpha(1).SetDuration(Duration);
				}
			}
		}

		/// <summary>
		/// Gets or sets the side text of the top slider.
		/// </summary>
		/// <value>The top slider side text.</value>
		private StringsIds slidePairSideTextTop;
		public StringsIds SliderPairSideTextTop
		{
			get
			{
				return slidePairSideTextTop;
			}

			set
			{
				this.slidePairSideTextTop = value;
				// A null value clears the side label's text. Whether the label is visible depends
				// only on the split animations.
				this.HiSideTxtTop.Text = this.SliderPairSideTextTop?.Text;
			}
		}

		/// <summary>
		/// Gets or sets the side text of the bottom slider.
		/// </summary>
		/// <value>The bottom slider side text.</value>
		private StringsIds slidePairSideTextBottom;
		public StringsIds SliderPairSideTextBottom
		{
			get
			{
				return slidePairSideTextBottom;
			}

			set
			{
				this.slidePairSideTextBottom = value;
				// The bottom side label follows the same rule: a null value clears it, and only
				// the split state decides its visibility.
				this.HiSideTxtBottom.Text = this.SliderPairSideTextBottom?.Text;
			}
		}

		public IMvxBindingContext BindingContext { get; set; }

		/// <summary>
		/// Forwards to the binding context created in Initialize, so setting it triggers the
		/// delayed bindings above.
		/// </summary>
		[MvxSetToNullAfterBinding]
		public virtual object DataContext
		{
			get { return this.BindingContext.DataContext; }
			set { this.BindingContext.DataContext = value; }
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Bindings are cleared only on an explicit dispose, not during finalization.
				this.BindingContext.ClearAllBindings();
			}

			base.Dispose(disposing);
		}
	}
}
