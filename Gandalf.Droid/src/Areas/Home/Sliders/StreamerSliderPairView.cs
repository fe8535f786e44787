/*
 * Builds a compound view that shows two stacked audio sliders with name labels, side labels,
 * per-slider mute buttons and a split button, and keeps them in step with a
 * DeviceSliderPairViewModel through MvvmCross bindings. Initialize inflates the layout, looks up
 * the child views, hooks the button clicks and queues a binding set that runs once a DataContext
 * arrives. Button clicks never change the view directly: they execute bound commands with the
 * negated current state, and the view model's answer comes back through the IsSplit, IsMutedTop
 * and IsMutedBottom setters, which do the visual work. Splitting grows the container from its
 * first measured height to 1.7 times that height and fades labels, with a short isAnimating window
 * that drops further split changes.
 */
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics.Drawable;
using Gandalf;
using Gandalf.Classes;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.HorizontalSlider;
using Gandalf.Extensions;
using Gandalf.Home;
using MvvmCross.Base;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using CyveZo.App.Common.Extensions;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows.Input;

namespace Gandalf.Droid.Areas.Home.Sliders
{
    /// <summary>
    /// Acts as its own binding context owner, so bindings declared here target this view's
    /// properties, while the two sliders receive their own DataContext from the view model.
    /// </summary>
    public class StreamerSliderPairView : RelativeLayout, IMvxBindingContextOwner
    {
        #region DesignerItems
        private TextView SliderNameTop;

        private TextView SliderNameBottom;

        private FrameLayout SliderContainer;

        private TextView HiSideTxtTop;

        private TextView HiSideTxtBottom;

        private RelativeLayout TopSlider;

        private RelativeLayout BottomSlider;

        /// <summary>
        /// Both sliders start disabled in Initialize and are enabled only through IsMuteButtonTop
        /// and IsMuteButtonBottom.
        /// </summary>
        private HorizontalAnimSlider StreamerTop;

        private HorizontalAnimSlider StreamerBottom;

        private ImageView splitButton;

        private ImageView mutedButton_Top;

        private ImageView mutedButton_Bottom;

        #endregion

        /// <summary>
        /// Uses the CyveZoHorizontalSliderPair style when no style is supplied.
        /// </summary>
        public StreamerSliderPairView(Context context) : base(context)
        {
            Initialize(context, null, Resource.Style.CyveZoHorizontalSliderPair);
        }

        public StreamerSliderPairView(Context context, int defStyle) : base(context)
        {
            Initialize(context, null, defStyle);
        }

        public StreamerSliderPairView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Takes the style from the attribute set itself, so a style given in layout XML is
            // passed on.
            Initialize(context, attrs, attrs.StyleAttribute);
        }

        public StreamerSliderPairView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context, attrs, defStyle);
        }

        /// <summary>
        /// Must run before any bound property is set, because every setter below touches the child
        /// views found here.
        /// </summary>
        private void Initialize(Context context, IAttributeSet attrs, int defStyle)
        {
            // The layout is inflated without a parent and then added explicitly, full width and
            // wrapping its content in height.
            var rootView = (ViewGroup)LayoutInflater.From(context).Inflate(Resource.Layout.merge_streamer_sliders_two, null);
            AddView(rootView, new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));

            SliderContainer = rootView.FindViewById<FrameLayout>(Resource.Id.merge_streamer_sliders_two__frame);

            StreamerTop = rootView.FindViewById<HorizontalAnimSlider>(Resource.Id.merge_streamer_sliders_two__streamer_top);
            StreamerTop.IsEnabled = false;

            StreamerBottom = rootView.FindViewById<HorizontalAnimSlider>(Resource.Id.merge_streamer_sliders_two__streamer_bottom);
            StreamerBottom.IsEnabled = false;

            SliderNameTop = rootView.FindViewById<TextView>(Resource.Id.margeStreamerSlidersTwo__sliderNameTop);
            SliderNameTop.SetTextStyle(SharedThemeManager.DarkTheme.FontStyles.BodyLeft);
            SliderNameTop.SetTextColor(SharedThemeManager.DarkTheme.Element.ToDroidColor());

            SliderNameBottom = rootView.FindViewById<TextView>(Resource.Id.margeStreamerSlidersTwo__sliderNameBottom);
            SliderNameBottom.SetTextStyle(SharedThemeManager.DarkTheme.FontStyles.BodyLeft);
            SliderNameBottom.SetTextColor(SharedThemeManager.DarkTheme.Element.ToDroidColor());

            HiSideTxtTop = rootView.FindViewById<TextView>(Resource.Id.margeStreamerSlidersTwo__sliderSideNameTop);
            HiSideTxtTop.SetTextStyle(SharedThemeManager.DarkTheme.FontStyles.BodyLeft);
            HiSideTxtTop.SetTextColor(SharedThemeManager.DarkTheme.Element.ToDroidColor());
            // Side labels start transparent and become visible when the pair is split or when a
            // side text arrives.
            HiSideTxtTop.Alpha = 0;


            HiSideTxtBottom = rootView.FindViewById<TextView>(Resource.Id.margeStreamerSlidersTwo__sliderSideNameBottom);
            HiSideTxtBottom.SetTextStyle(SharedThemeManager.DarkTheme.FontStyles.BodyLeft);
            HiSideTxtBottom.SetTextColor(SharedThemeManager.DarkTheme.Element.ToDroidColor());
            HiSideTxtBottom.Alpha = 0;

            TopSlider = rootView.FindViewById<RelativeLayout>(Resource.Id.merge_streamer_sliders_two__InformativeFirstSlider);
            BottomSlider = rootView.FindViewById<RelativeLayout>(Resource.Id.merge_streamer_sliders_two__InformativeSecondSlider);

            splitButton = rootView.FindViewById<ImageView>(Resource.Id.merge_streamer_sliders_two__splitButton);
            splitButton.Click += SplitButton_Click;

            mutedButton_Top = rootView.FindViewById<ImageView>(Resource.Id.merge_streamer_two__muted_Top_ImageView);
            mutedButton_Top.Click += Muted_Top_Button_Click;

            mutedButton_Bottom = rootView.FindViewById<ImageView>(Resource.Id.merge_streamer_two__muted_Bottom_ImageView);
            mutedButton_Bottom.Click += Muted_Bottom_Button_Click;

            // The context has to exist before DelayBind, which queues the binding set on it.
            this.BindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(context)));

            // Deferred until a DataContext is supplied, so the view can be built before its view
            // model exists.
            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<StreamerSliderPairView, DeviceSliderPairViewModel>();

                set.Bind(StreamerTop).For(t => t.DataContext).To(m => m.TopSlider.Slider);
                set.Bind(StreamerBottom).For(t => t.DataContext).To(m => m.BottomSlider.Slider);

                // Both tints come from the top slider's view model and are shared by both mute
                // buttons and the split button.
                set.Bind(this).For(mn => mn.UnmuteTint).To(mn => mn.TopSlider.UnmuteTint);
                set.Bind(this).For(mn => mn.MutedTint).To(mn => mn.TopSlider.MutedTint);
      
                set.Bind(this).For(mn => mn.SliderPairTextBottom).To(mn => mn.BottomSlider.LabelLeft);
                set.Bind(this).For(mn => mn.SliderPairTextTop).To(mn => mn.TopSlider.LabelLeft);

                set.Bind(this).For(mn => mn.SliderPairSideTextBottom).To(mn => mn.BottomSlider.LabelRight);
                set.Bind(this).For(mn => mn.SliderPairSideTextTop).To(mn => mn.TopSlider.LabelRight);

                set.Bind(splitButton).For("GNVisible").To(mn => mn.SplitIconVisible);

                set.Bind(this).For(m => m.CollapseSplitCommandInView).To(mn => mn.CollapseSplitCommand);
                // Two-way in effect only through the command: the view writes nothing back, it
                // executes CollapseSplitCommand and waits for the view model to push the new
                // IsSplit value here.
                set.Bind(this).For(mn => mn.IsSplit).To(mn => mn.IsSplit);

                set.Bind(this).For(m => m.CollapseMuteTopCommandInView).To(mn => mn.TopSlider.MuteUnmuteCommand);
                set.Bind(this).For(mn => mn.IsMutedTop).To(mn => mn.TopSlider.Muted);

                set.Bind(this).For(m => m.CollapseMuteBottomCommandInView).To(mn => mn.BottomSlider.MuteUnmuteCommand);
                set.Bind(this).For(mn => mn.IsMutedBottom).To(mn => mn.BottomSlider.Muted);

                set.Bind(this).For(mn => mn.IsMuteButtonTop).To(mn => mn.TopSlider.Enabled);
                set.Bind(this).For(mn => mn.IsMuteButtonBottom).To(mn => mn.BottomSlider.Enabled);

                set.Bind(this).For(mn => mn.TopIsVisible).To(mn => mn.TopSlider.Visible);
                set.Bind(this).For(mn => mn.BottomIsVisible).To(mn => mn.BottomSlider.Visible);

                set.Apply();

                // Runs after Apply so MutedTint already holds the bound color rather than its
                // default.
                splitButton.SetColorFilter(MutedTint, PorterDuff.Mode.Multiply);
            });
        }

        /// <summary>
        /// Ignored while the view is hidden or a split animation is running; otherwise asks for the
        /// opposite of the current state, for example passing true when the pair is collapsed.
        /// </summary>
        private void SplitButton_Click(object sender, EventArgs e)
        {
            if (Visibility == ViewStates.Gone || Visibility == ViewStates.Invisible) return;
            if (isAnimating) return;

            if (CollapseSplitCommandInView != null && CollapseSplitCommandInView.CanExecute(!isSplit))
            {
                CollapseSplitCommandInView.Execute(!isSplit);
            }
        }

        /// <summary>
        /// Sends the inverse of the current top mute state to the bound command; the icon changes
        /// only when the view model sets IsMutedTop in response.
        /// </summary>
        private void Muted_Top_Button_Click(object sender, EventArgs e)
        {

            if (Visibility == ViewStates.Gone || Visibility == ViewStates.Invisible) return;

            if (CollapseMuteTopCommandInView != null && CollapseMuteTopCommandInView.CanExecute(!isMutedTop))
            {
                CollapseMuteTopCommandInView.Execute(!isMutedTop);
            }
        }

        /// <summary>
        /// Mirrors the top handler for the bottom slider's mute command.
        /// </summary>
        private void Muted_Bottom_Button_Click(object sender, EventArgs e)
        {
            if (Visibility == ViewStates.Gone || Visibility == ViewStates.Invisible) return;

            if (CollapseMuteBottomCommandInView != null && CollapseMuteBottomCommandInView.CanExecute(!isMutedBottom))
            {
                CollapseMuteBottomCommandInView.Execute(!isMutedBottom);
            }
        }


        #region HSlider
        /// <summary>
        /// Animation length in milliseconds for every fade in this view.
        /// </summary>
        private const int Duration = 300;

        /// <summary>
        /// True from the start of a split or collapse until 320 ms later, 20 ms after the 300 ms
        /// fades end; while set, split clicks and IsSplit assignments are dropped.
        /// </summary>
        private bool isAnimating;

        /// <summary>
        /// The container's collapsed height, captured once from the first positive measured height
        /// and reused as the base for both states.
        /// </summary>
        private int sliderControlHeight;

        /// <summary>
        /// Assignments made while the view is hidden or animating return before isSplit is stored,
        /// so those values are lost rather than queued.
        /// </summary>
        public bool IsSplit
        {
            get
            {
                return isSplit;
            }
            set
            {
                if (Visibility == ViewStates.Gone || Visibility == ViewStates.Invisible) return;
                if (isAnimating) return;
                // Captured here rather than in Initialize because the container has no height
                // until it has been laid out.
                if (sliderControlHeight == 0 && SliderContainer.Height > 0)
                {
                    sliderControlHeight = SliderContainer.Height;
                }

                isSplit = value;

                if (isSplit)
                {
                    if (SliderContainer.Height > 0)
                    {
                        isAnimating = true;
                        // SplitPressed fires only when an animation actually starts, never on the
                        // delayed-retry path.
                        OnSplitChanging(); // Raise pre animation event

                        HiSideTxtTop.Animate().Alpha(1).SetDuration(Duration);
                        HiSideTxtBottom.Animate().Alpha(1).SetDuration(Duration);

                        var handler = new Handler(Looper.MainLooper);
                        // The flag is cleared on the main looper after a fixed delay instead of
                        // from an animation listener.
                        handler.PostDelayed(() =>
                        {
                            isAnimating = false;
                        }, 320);

                        // Example: a collapsed height of 100 px gives a split height of (int)(100
                        // × 1.7) = 170 px; the cast truncates any fraction.
                        SliderContainer.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)(sliderControlHeight * 1.7f));
                        // The height change is applied before the top slider fades in, so the
                        // space exists when it becomes visible.
                        TopSlider.Animate().Alpha(1).SetDuration(Duration).Start();

                        // The minus icon is set only on the animated path; the retry path sets it
                        // when the retry reaches this branch.
                        splitButton.SetImageResource(Resource.Drawable.streamer_pair_minus_icon);
                    }
                    else
                    {
                        // While the container has no measured height, isSplit is already true but
                        // nothing is animated; after one second the current state is applied again.
                        var handler = new Handler(Looper.MainLooper);
                        handler.PostDelayed(() =>
                        {
                            // The retry goes through every guard again, so it repeats each second
                            // until the container is measured and stops without effect if the view
                            // has become hidden.
                            IsSplit = isSplit;
                        }, 1000);
                    }

                }
                else
                {
                    if (SliderContainer.Height > 0)
                    {
                        isAnimating = true;
                        OnSplitChanging(); // Raise pre animation event

                        HiSideTxtTop.Animate().Alpha(0).SetDuration(Duration);
                        HiSideTxtBottom.Animate().Alpha(0).SetDuration(Duration);

                        var handler = new Handler(Looper.MainLooper);
                        handler.PostDelayed(() =>
                        {
                            isAnimating = false;
                        }, 320);

                        // The fade-out is started before the container is shrunk back to the
                        // captured collapsed height.
                        TopSlider.Animate().Alpha(0).SetDuration(Duration).Start();
                        SliderContainer.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, sliderControlHeight);
                    }
                    else
                    {
                        // Without a measured height there is nothing to animate, so the top slider
                        // is just made transparent and no event is raised.
                        TopSlider.Alpha = 0;
                    }

                    // Unlike the split branch, the plus icon is set whether or not an animation
                    // ran.
                    splitButton.SetImageResource(Resource.Drawable.streamer_pair_plus_icon);
                }
            }
        }

        public bool IsMutedTop
        {
            get
            {
                return isMutedTop;
            }
            // Passes the state to the slider itself, then swaps the button icon: muted shows the
            // unmuted icon tinted with UnmuteTint, unmuted shows the muted icon tinted with
            // MutedTint.
            set
            {
                isMutedTop = value;
                StreamerTop.IsMuted = isMutedTop;

                if (isMutedTop)
                {
                    mutedButton_Top.SetImageResource(Resource.Drawable.audio_unmuted_icon);
                    mutedButton_Top.SetColorFilter(UnmuteTint, PorterDuff.Mode.Multiply);
                }
                else
                {
                    mutedButton_Top.SetImageResource(Resource.Drawable.audio_muted_icon);
                    mutedButton_Top.SetColorFilter(MutedTint, PorterDuff.Mode.Multiply);
                }
            }
        }

        public bool IsMutedBottom
        {
            get
            {
                return isMutedBottom;
            }
            // Same mapping as IsMutedTop, applied to the bottom slider and its button.
            set
            {
                isMutedBottom = value;
                StreamerBottom.IsMuted = isMutedBottom;

                if (isMutedBottom)
                {
                    mutedButton_Bottom.SetImageResource(Resource.Drawable.audio_unmuted_icon);
                    mutedButton_Bottom.SetColorFilter(UnmuteTint, PorterDuff.Mode.Multiply);
                }
                else
                {
                    mutedButton_Bottom.SetImageResource(Resource.Drawable.audio_muted_icon);
                    mutedButton_Bottom.SetColorFilter(MutedTint, PorterDuff.Mode.Multiply);
                }
            }
        }

        private bool isMuteButtonTop;

        public bool IsMuteButtonTop
        {
            get
            {
                return isMuteButtonTop;
            }
            // Enabling drives the button and the slider together; the UnmuteTint only appears when
            // the button is enabled and the slider is muted, so a disabled button always shows
            // MutedTint. IsMutedTop recolors without looking at this flag, so the tint reflects
            // whichever of the two setters ran last.
            set
            {
                isMuteButtonTop = value;
                mutedButton_Top.SetColorFilter(isMuteButtonTop && isMutedTop ? UnmuteTint : MutedTint, PorterDuff.Mode.Multiply);
                mutedButton_Top.Enabled = isMuteButtonTop;
                StreamerTop.IsEnabled = isMuteButtonTop;
            }
        }

        private bool isMuteButtonBottom;

        public bool IsMuteButtonBottom
        {
            get
            {
                return isMuteButtonBottom;
            }
            // Same rule as IsMuteButtonTop for the bottom button and slider.
            set
            {
                isMuteButtonBottom = value;
                mutedButton_Bottom.SetColorFilter(isMuteButtonBottom && isMutedBottom ? UnmuteTint : MutedTint, PorterDuff.Mode.Multiply);
                mutedButton_Bottom.Enabled = isMuteButtonBottom;
                StreamerBottom.IsEnabled = isMuteButtonBottom;
            }
        }

        /// <summary>
        /// Raised just before a split or collapse animation starts.
        /// </summary>
        public event EventHandler SplitPressed;

        private void OnSplitChanging()
        {
            SplitPressed?.Raise(this, EventArgs.Empty);
        }

        /// <summary>
        /// The command receives the requested split state as a bool parameter.
        /// </summary>
        public ICommand CollapseSplitCommandInView { get; set; }

        public ICommand CollapseMuteTopCommandInView { get; set; }

        public ICommand CollapseMuteBottomCommandInView { get; set; }

        /// <summary>
        /// Plain properties with no change handling: a new tint only shows up on the next icon
        /// update that reads it.
        /// </summary>
        public Color UnmuteTint { get; set; }

        public Color MutedTint { get; set; }

        #endregion

        private bool topIsVisible;

        public bool TopIsVisible
        {
            get
            {
                return topIsVisible;
            }
            // Hidden sliders use Gone, so they take no space; this is separate from the alpha
            // fades that IsSplit applies to the top slider.
            set
            {
                topIsVisible = value;

                TopSlider.Visibility = topIsVisible == true ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        private bool bottomIsVisible;
        public bool BottomIsVisible
        {
            get
            {
                return bottomIsVisible;
            }
            set
            {
                bottomIsVisible = value;

                BottomSlider.Visibility = bottomIsVisible == true ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        /// <summary>
        /// Backing state for IsSplit, read by the split click handler to build the command
        /// argument.
        /// </summary>
        private bool isSplit;

        private bool isMutedTop;
        private bool isMutedBottom;

        private StringsIds slidePairTextTop;
        public StringsIds SliderPairTextTop
        {
            get
            {
                return slidePairTextTop;
            }
            // A null or blank text fades the label out but keeps its previous text, so the old
            // name stays behind the zero alpha.
            set
            {
                slidePairTextTop = value;

                if (slidePairTextTop == null || string.IsNullOrWhiteSpace(slidePairTextTop.Text))
                {
                    SliderNameTop.Animate().Alpha(0).SetDuration(Duration);
                }
                else
                {
                    SliderNameTop.Text = SliderPairTextTop.Text;
                    SliderNameTop.Animate().Alpha(1).SetDuration(Duration);
                }
            }
        }

        private StringsIds slidePairTextBottom;

        public StringsIds SliderPairTextBottom
        {
            get
            {
                return slidePairTextBottom;
            }
            // Same rule as SliderPairTextTop, applied to the bottom name label.
            set
            {
                slidePairTextBottom = value;
                if (slidePairTextBottom == null || string.IsNullOrWhiteSpace(slidePairTextBottom.Text))
                {
                    SliderNameBottom.Animate().Alpha(0).SetDuration(Duration);
                }
                else
                {
                    SliderNameBottom.Text = SliderPairTextBottom.Text;
                    SliderNameBottom.Animate().Alpha(1).SetDuration(Duration);
                }
            }
        }

        private StringsIds slidePairSideTextTop;
        public StringsIds SliderPairSideTextTop
        {
            get
            {
                return slidePairSideTextTop;
            }
            // The text is always replaced, null included, but the fade-in depends on the bottom
            // name label having text, not on this side text; otherwise the label keeps its current
            // alpha, which starts at 0 and is also driven by IsSplit.
            set
            {
                slidePairSideTextTop = value;
                HiSideTxtTop.Text = SliderPairSideTextTop?.Text;

                if (slidePairTextBottom != null && !string.IsNullOrWhiteSpace(slidePairTextBottom.Text))
                {
                    HiSideTxtTop.Animate().Alpha(1).SetDuration(Duration);
                }
            }
        }

        private StringsIds slidePairSideTextBottom;
        public StringsIds SliderPairSideTextBottom
        {
            get
            {
                return slidePairSideTextBottom;
            }
            // Follows the same condition as SliderPairSideTextTop, gating its fade-in on the
            // bottom name text.
            set
            {
                slidePairSideTextBottom = value;
                HiSideTxtBottom.Text = SliderPairSideTextBottom?.Text;

                if (slidePairTextBottom != null && !string.IsNullOrWhiteSpace(slidePairTextBottom.Text))
                {
                    HiSideTxtBottom.Animate().Alpha(1).SetDuration(Duration);
                }
            }
        }
        #region IMvxBindingContextOwner implementation

        public IMvxBindingContext BindingContext { get; set; }

        /// <summary>
        /// Bindings are cleared only on an explicit dispose, before the base view releases its
        /// resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                BindingContext.ClearAllBindings();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Delegates to the binding context, so setting it here is what releases the queued
        /// DelayBind block.
        /// </summary>
        [MvxSetToNullAfterBinding]
        public virtual object DataContext
        {
            get
            {
                return BindingContext.DataContext;
            }

            set
            {
                BindingContext.DataContext = value;
            }
        }
        #endregion
    }
}
