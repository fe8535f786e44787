/*
 * Builds the home screen as a view group that measures and places its children by hand. The
 * children are a top carousel, a cards area, volume and streamer slider pairs, a fine-tune button,
 * an audio-streams panel, a program overview pulled down by a drag button, a disable-state overlay
 * and a notification banner. OnPrepareControl binds the children and several properties to
 * HomeViewModel, and the bound setters drive visibility, slides and transitions. OnMeasure and
 * OnLayout stack the controls upward from the bottom menu, and both switch to a tighter
 * arrangement when the cards would get too little height. Nudge messages are matched to on-screen
 * views, whose window rectangles are handed to a dialog.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Transitions;
using Android.Views;
using Android.Views.Animations;
using AndroidX.Fragment.App;
using Google.Android.Material.BottomSheet;
using Gandalf.Droid.Areas.Home.AudioStreamOverAir;
using Gandalf.Droid.Areas.Home.Cards;
using Gandalf.Droid.Areas.Home.Notification;
using Gandalf.Droid.Areas.Home.Sliders;
using Gandalf.Droid.Areas.Home.TopCarousel;
using Gandalf.Droid.Areas.Main.BottomMenu;
using Gandalf.Droid.Areas.Main.Settings;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Platform.Notifications;
using Gandalf.Droid.Shared.DataSources;
using Gandalf.Droid.Shared.Dialogs;
using Gandalf.Droid.Shared.Graphics;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.Nudging;
using Gandalf.ROS;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Nudging;
using Java.Interop;
using MvvmCross.Binding.BindingContext;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows.Input;

namespace Gandalf.Droid.Areas.Home
{
    /// <summary>
    /// Keeps a field for each child and positions it in OnLayout. The bottom menu passed in is
    /// never added by this class. It is read for its size and position, and it is moved together
    /// with the overview animations.
    /// </summary>
    public class HomeLayout : ViewGroupBase<HomeLayout, HomeViewModel>
    {
        private TopCarouselLayout _topCarouselLayout;
        private CardsContainer _cardsContainer;
        private HomeDisableStateView _homeDisableStateView;
        private ProgramOverview.ProgramOverviewLayout _programOverviewLayout;
        private ImageControl _dragButton;
        private ButtonControl _fineTuneButton;
        private StreamerSliderPairView _streamers;
        private VolumeSliderPairView _volumes;

        private AudioStreamsDroidView _audioStreamsView;

        /// <summary>
        /// Local copy of the overview state. The drag handlers write it and then push it to
        /// ViewModel.ProgramOverviewVisible. The bound property setter compares against it, so a
        /// value echoed back through the binding does nothing.
        /// </summary>
        private bool _programOverviewVisible;

        private BottomMenuLayout _bottomMenuLayout;
        private NotificationView _notificationView;

        /// <summary>
        /// Raw screen Y of the last touch-down on the drag button. Moves are measured from it, and
        /// a release at the same Y counts as a tap.
        /// </summary>
        private float _initialTouchDownPosition;
        private int _fineTuneButtonHeight;
        private int _sliderMargin;
        /// <summary>
        /// Minimum card height in pixels. At or below it, OnMeasure and OnLayout both switch to the
        /// compact arrangement.
        /// </summary>
        private int _cardHeightTreshold;

        /// <summary>
        /// Nudge currently being handled. DisplayNudgingMessage sets it back to null, so each
        /// message is shown or reported once.
        /// </summary>
        private NudgeInformation _nudgeMessage;
        private bool _nudgeEval;

        private readonly Activity _activity;
        /// <summary>
        /// Created after Initialize has already handed BeginAnimationTransition to the streams
        /// view, which is why that callback checks it for null.
        /// </summary>
        private ChangeBounds _transition;

        public HomeLayout(Context context, BottomMenuLayout bottomMenuLayout) : base(context)
        {
            _bottomMenuLayout = bottomMenuLayout ?? throw new ArgumentNullException(
                                    nameof(bottomMenuLayout));
            // Throws InvalidCastException if the context is not an Activity. The activity is
            // needed to run transition work on the UI thread.
            _activity = (Activity)context;

            Initialize(context);
            CreateTransition();
        }

        private void Initialize(Context context)
        {
            _cardsContainer = this.InitAndAdd<CardsContainer>();
            _fineTuneButton = this.InitAndAdd<ButtonControl>(Resource.Id.fine_tune_button);
            _volumes = this.InitAndAdd<VolumeSliderPairView>();
            _streamers = this.InitAndAdd<StreamerSliderPairView>();
            // Both slider pairs share one handler, so a split on either runs the same transition
            // over the whole layout.
            _volumes.SplitPressed += OnSliderSplitPressed;
            _streamers.SplitPressed += OnSliderSplitPressed;
            // The streams view gets BeginAnimationTransition as a callback, so it can ask this
            // layout to animate a change in its own size.
            AddView(_audioStreamsView = AudioStreamsDroidView.CreateDefault(
                Context, _bottomMenuLayout, BeginAnimationTransition));

            _programOverviewLayout = this.InitAndAdd<ProgramOverview.ProgramOverviewLayout>();
            // Starts Gone. It becomes Visible when the drag button moves or ShowProgramOverview
            // runs, and Gone again after the hide animation ends.
            _programOverviewLayout.Visibility = ViewStates.Gone;
            _dragButton = this.InitAndAdd<ImageControl>(Resource.Id.dragbutton);
            _homeDisableStateView = this.InitAndAdd<HomeDisableStateView>();
            _notificationView = this.InitAndAdd<NotificationView>();
            _notificationView.Visibility = ViewStates.Gone;

            var pressedIconDrawable = Context.GetDrawable(Resource.Drawable.collapse_normal);
            var unpressedIconDrawable = Context.GetDrawable(Resource.Drawable.collapse_pressed);
            // The button's image follows its Selected state, which OnDragButtonTouched sets on
            // touch-down and clears on touch-up.
            _dragButton.SetImageDrawable(
                StateListDrawableFactory.CreateSelectedList(pressedIconDrawable,
                    unpressedIconDrawable));
            _dragButton.Touch += OnDragButtonTouched;

            _topCarouselLayout = this.InitAndAdd<TopCarouselLayout>(Resource.Id.top_carousel_layout);

            // Pixel sizes are computed once here and reused in every measure and layout pass.
            _fineTuneButtonHeight = Context.GetPxValue(35);
            _sliderMargin = Context.GetPxValue(12);
            _cardHeightTreshold = Context.GetPxValue(90);

            // These tags let GetNudgedViews find the two controls through FindViewWithTag when a
            // nudge names their NudgeItem.
            _dragButton.Tag = NudgeItem.ProgramOverViewThumb.ToNudgeItemTag();
            _fineTuneButton.Tag = NudgeItem.SoundEnhancer.ToNudgeItemTag();
        }

        private void CreateTransition()
        {
            // Bounds changes animate over 300 ms and slow down toward the end.
            _transition = new ChangeBounds();
            _transition.SetInterpolator(new DecelerateInterpolator());
            _transition.SetDuration(300);
        }

        private void BeginAnimationTransition()
        {
            // The callback may arrive off the UI thread, so the work is moved onto it. Post then
            // queues the work on the streams view's message queue.
            _activity.RunOnUiThread(() =>
            {
                if (_transition == null || _audioStreamsView == null)
                {
                    return;
                }

                _audioStreamsView.Post(() =>
                {
                    // BeginDelayedTransition captures the current bounds, so it must run before
                    // RequestLayout. The next layout pass is then animated from the old positions
                    // to the new ones.
                    TransitionManager.BeginDelayedTransition(this, _transition);

                    RequestLayout();
                    _audioStreamsView?.ApplyCurrentLayout();
                });
            });
        }

        /// <summary>
        /// Converts the streams panel's occupied space to pixels, halved in compact mode. For
        /// example, an occupied space of 80 becomes 40 before conversion.
        /// </summary>
        private int GetHomeLayoutBottomMargin(bool compact = false)
        {
            var occupiedSpace = (float)ViewModel.AudioStreams.GetOccupiedSpace();
            occupiedSpace *= compact ? 0.5f : 1.0f;

            return Context.GetPxValue(occupiedSpace);
        }

        /// <summary>
        /// Besides the child bindings, the NudgeMessage, NudgeEval, ShowHomeNotification,
        /// IsStreamerVisible and ProgramOverviewVisible setters run logic whenever the view model
        /// changes these values.
        /// </summary>
        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<HomeLayout, HomeViewModel> set)
        {
            set.Bind(_topCarouselLayout).To(vm => vm.TopCaruselle);
            set.Bind(_cardsContainer).To(vm => vm.CardModel);
            set.Bind(_homeDisableStateView).To(vm => vm.DisableStateModel);
            set.Bind(_programOverviewLayout).To(vm => vm.ProgramOverview);
            set.Bind(_fineTuneButton).To(vm => vm.FineTuneButton);
            set.Bind(_volumes).To(vm => vm.VolumeSliderPair);
            set.Bind(_streamers).To(vm => vm.DeviceSliderPair);
            set.Bind().For(t => t.IsStreamerVisible).To(vm => vm.DeviceVisible);
            set.Bind().For(t => t.ProgramOverviewVisible).To(vm => vm.ProgramOverviewVisible);

            set.Bind(this).For(t => t.NewMoveStart).To(s => s.TopCaruselle.SelectionMoveCommand);
            set.Bind(this).For(t => t.NudgeEval).To(s => s.TopCaruselle.EvalNudging);

            set.Bind().For(t => t.NudgeMessage).To(vm => vm.NudgeMessage);
            set.Bind().For(t => t.ShowHomeNotification).To(vm => vm.HomeNotification.ShowNotification);
            set.Bind(_notificationView).To(vm => vm.HomeNotification);
            set.Bind(_audioStreamsView).To(vm => vm.AudioStreams);
        }

        protected override void OnMeasure(MeasureSpecContainer measureSpecContainer)
        {
            base.OnMeasure(measureSpecContainer);

            // The carousel always gets the full width and a fixed height of GetPxValue(70).
            _topCarouselLayout.MeasureWithSpec(
                measureSpecContainer.Width,
                MeasureSpecMode.Exactly,
                Context.GetPxValue(70),
                MeasureSpecMode.Exactly);

            _dragButton.MeasureWithSpec(
                measureSpecContainer,
                MeasureSpecMode.Unspecified,
                MeasureSpecMode.Unspecified);

            _fineTuneButton?.MeasureWithSpec(
                measureSpecContainer.Width,
                MeasureSpecMode.Unspecified,
                _fineTuneButtonHeight,
                MeasureSpecMode.Exactly);

            // The streams view fills everything below the carousel, so it overlaps the controls
            // that OnLayout stacks above the bottom menu.
            _audioStreamsView.MeasureExactWidthAndHeight(
                measureSpecContainer.Width,
                measureSpecContainer.Height - _topCarouselLayout.MeasuredHeight);

            // The overview is measured at full size. OnLayout then places it mostly above the top
            // edge, and translation brings it into view.
            _programOverviewLayout?.MeasureExactWidthAndHeight(
                measureSpecContainer.Width,
                measureSpecContainer.Height);

            // One slider margin for the volumes pair, doubled when the streamers pair is also
            // shown.
            var extraSpace = _sliderMargin;
            if (_streamers.Visibility == ViewStates.Gone)
            {
                // Hidden streamers are measured at height 0, so their MeasuredHeight adds nothing
                // to the sums below.
                _streamers?.MeasureWithSpec(
                    measureSpecContainer.Width,
                    MeasureSpecMode.Exactly,
                    0,
                    MeasureSpecMode.Exactly);
            }
            else
            {
                _streamers?.MeasureWithSpec(
                    measureSpecContainer,
                    MeasureSpecMode.Exactly,
                    MeasureSpecMode.Unspecified);

                extraSpace += extraSpace;
            }

            _volumes?.MeasureWithSpec(measureSpecContainer, MeasureSpecMode.Exactly, MeasureSpecMode.Unspecified);


            // The cards get whatever height the stacked controls and gaps leave. For example, with
            // a 2000 px height and all other terms summing to 1850 px, the cards are measured at
            // 150 px.
            int availableHeightNormalState = measureSpecContainer.Height
                - (_topCarouselLayout.MeasuredHeight
                + Context.GetPxValue(50)
                + _streamers.MeasuredHeight
                + _volumes.MeasuredHeight
                + _fineTuneButton.MeasuredHeight
                + GetHomeLayoutBottomMargin()
                + _bottomMenuLayout.MeasuredHeight
                + Context.GetPxValue(20)
                + Context.GetPxValue(25)
                + extraSpace);

            // The compact sum drops the 20 and 25 gaps and the slider margins, replaces the 50 gap
            // with 15 and halves the streams margin. For example, a normal result of 80 px with a
            // 90 px threshold falls back here.
            if (availableHeightNormalState <= _cardHeightTreshold)
            {
                availableHeightNormalState = measureSpecContainer.Height - (_topCarouselLayout.MeasuredHeight
                    + Context.GetPxValue(15)
                    + _streamers.MeasuredHeight
                    + _volumes.MeasuredHeight
                    + _fineTuneButton.MeasuredHeight
                    + GetHomeLayoutBottomMargin(true)
                    + _bottomMenuLayout.MeasuredHeight);
            }

            // The height is exact, which is why OnLayout can end the cards at the top of the
            // sliders.
            _cardsContainer.MeasureWithSpec(MeasuredWidth,
                MeasureSpecMode.Exactly,
                availableHeightNormalState,
                MeasureSpecMode.Exactly);

            _homeDisableStateView.MeasureWithSpec(
                measureSpecContainer.Width,
                MeasureSpecMode.Exactly,
                measureSpecContainer.Height,
                MeasureSpecMode.Exactly);

            // The banner is 80% of the width, and its height is left to its content.
            _notificationView.MeasureWithSpec(
                (int)(MeasuredWidth * 0.8),
                MeasureSpecMode.Exactly,
                measureSpecContainer.Height,
                MeasureSpecMode.Unspecified);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            _topCarouselLayout.Layout(0, 0, MeasuredWidth, Context.GetPxValue(70));
            _dragButton.LayoutCenterHorizontal(_topCarouselLayout.Bottom, MeasuredWidth);
            // The overview's bottom sits at the drag button's top, and its top lies its own height
            // minus the carousel height above the view. For example, with a view height of 1000 px
            // and a 70 px carousel, the top starts at -930, and ShowProgramOverview's 930 px
            // translation brings it to 0.
            _programOverviewLayout?.Layout(0, -_programOverviewLayout.MeasuredHeight + _topCarouselLayout.MeasuredHeight, MeasuredWidth, _dragButton.Top);
            _audioStreamsView.Layout(0, _topCarouselLayout.MeasuredHeight, Right, _bottomMenuLayout.Bottom);

            // The normal stack runs upward from the bottom: bottom menu, streams margin, a 20 gap,
            // then the fine-tune button.
            _fineTuneButton.LayoutCenterHorizontal(
                MeasuredHeight - _fineTuneButton.MeasuredHeight
                               - _bottomMenuLayout.MeasuredHeight
                               - GetHomeLayoutBottomMargin()
                               - Context.GetPxValue(20), MeasuredWidth);

            // The volumes pair ends 25 above the fine-tune button.
            _volumes.Layout(0,
                _fineTuneButton.Top - Context.GetPxValue(25) - _volumes.MeasuredHeight,
                MeasuredWidth,
                _fineTuneButton.Top - Context.GetPxValue(25));

            // Streamers sit one slider margin above the volumes. When they are Gone their measured
            // height is 0, so they collapse to a line.
            _streamers?.Layout(0,
                _volumes.Top - _streamers.MeasuredHeight - _sliderMargin,
                MeasuredWidth,
                _volumes.Top - _sliderMargin);

            // In the normal arrangement, the cards start 50 below the drag button's top.
            int topCarouselHeight = _dragButton.Top + Context.GetPxValue(50);


            var sliderPairTop = (_streamers.Visibility == ViewStates.Gone) ? _volumes.Top : _streamers.Top;
            sliderPairTop -= _sliderMargin;

            // Repeats OnMeasure's threshold test against actual positions. The compact layout pins
            // the fine-tune button above the bottom menu's top with half the streams margin, and
            // stacks the sliders on it with no gaps.
            if (sliderPairTop - topCarouselHeight <= _cardHeightTreshold)
            {
                topCarouselHeight = _topCarouselLayout.Bottom + Context.GetPxValue(15);
                var fineTuneTopPosition = _bottomMenuLayout.Top - _fineTuneButton.MeasuredHeight - GetHomeLayoutBottomMargin(true);

                _fineTuneButton.LayoutCenterHorizontal(
                    fineTuneTopPosition,
                    MeasuredWidth);
                _volumes.Layout(0,
                    _fineTuneButton.Top - _volumes.MeasuredHeight,
                    MeasuredWidth,
                    _fineTuneButton.Top);

                _streamers?.Layout(0,
                    _volumes.Top - _streamers.MeasuredHeight,
                    MeasuredWidth,
                    _volumes.Top);

                // Recomputed because the sliders moved, and without subtracting the margin, since
                // compact mode has no gap.
                sliderPairTop = (_streamers.Visibility == ViewStates.Gone) ? _volumes.Top : _streamers.Top;
            }

            // The bottom is the slider top, so the cards end above the sliders and are given
            // the height that was measured in OnMeasure.
            _cardsContainer?.Layout(0, topCarouselHeight, MeasuredWidth, sliderPairTop);
            // The overlay spans this view's own Top to Bottom, covering every other child.
            _homeDisableStateView?.Layout(0, Top, MeasuredWidth, Bottom);

            if (_notificationView.Visibility != ViewStates.Gone)
            {
                // The banner's top is placed at the drag button's vertical middle.
                var dragButtonTop = _dragButton.Top + _dragButton.MeasuredHeight / 2;
                _notificationView.LayoutCenterHorizontal(dragButtonTop, MeasuredWidth);
            }
        }

        /// <summary>
        /// Runs a fade together with a bounds change over the whole layout. Children of the
        /// carousel and of the overview are excluded at every level, so their contents do not
        /// animate when the slider pairs change.
        /// </summary>
        private void OnSliderSplitPressed(object sender, EventArgs e)
        {
            var transitionSet = new TransitionSet();
            transitionSet.AddTransition(new Fade().ExcludeChildren(_topCarouselLayout, true).ExcludeChildren(_programOverviewLayout, true))
                .AddTransition(new HomeChangeBoundsTransition().ExcludeChildren(_topCarouselLayout, true).ExcludeChildren(_programOverviewLayout, true))
                .ExcludeChildren(_topCarouselLayout, true)
                .ExcludeChildren(_programOverviewLayout, true);

            TransitionManager.BeginDelayedTransition(this, transitionSet);
        }

        /// <summary>
        /// Attached to the slide-out animation's end, so the banner stays visible until the slide
        /// finishes.
        /// </summary>
        private void HideNotificationView(object sender, EventArgs e)
        {
            _notificationView.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Touch-down and touch-up times. OnProgramOverviewReleased compares their difference with
        /// ViewConfiguration.TapTimeout.
        /// </summary>
        private DateTime pressStartTime;
        private DateTime pressEndTime;

        /// <summary>
        /// Down records the start, Move drags the overview, and Up decides whether it opens or
        /// closes. Other actions are ignored.
        /// </summary>
        private void OnDragButtonTouched(object sender, TouchEventArgs e)
        {
            var motionEvent = e.Event;

            switch (motionEvent.ActionMasked)
            {
                case MotionEventActions.Down:
                    _dragButton.Selected = true;
                    pressStartTime = DateTime.UtcNow;
                    _initialTouchDownPosition = motionEvent.RawY;
                    break;
                case MotionEventActions.Up:
                    _dragButton.Selected = false;
                    OnProgramOverviewReleased(e.Event);
                    break;
                case MotionEventActions.Move:
                    OnProgramOverviewMoving(e.Event);
                    break;
            }
        }

        private void OnProgramOverviewMoving(MotionEvent e)
        {
            // Any move makes the overview visible and reports it to the view model, even before
            // the release decides its final state.
            _programOverviewLayout.Visibility = ViewStates.Visible;
            _programOverviewVisible = true;
            ViewModel.ProgramOverviewVisible = _programOverviewVisible;

            // Only downward drags count, because upward movement clamps to 0. The drag button and
            // the overview follow the finger with zero-length animations.
            float totalAvailableTranslation = Math.Max(0, e.RawY - _initialTouchDownPosition);
            _dragButton.Animate().TranslationY(totalAvailableTranslation).SetDuration(0).Start();
            _programOverviewLayout.Animate().TranslationY(totalAvailableTranslation).SetDuration(0).Start();

            // Turns drag distance into a ratio of the space below the carousel. For example, with
            // a 300 px drag, a 70 px carousel, a 40 px button and a 1000 px height: topRelevant =
            // 300+70-20 = 350 and the ratio is 350/930 ≈ 0.38.
            var topRelevant = Math.Max(0, totalAvailableTranslation +
                                          _topCarouselLayout.MeasuredHeight -
                                          _dragButton.MeasuredHeight / 2);
            var verticalTranslationRatio = Math.Max(0, topRelevant / (MeasuredHeight - _topCarouselLayout.MeasuredHeight));

            // At ratio 1, the carousel rises by 1.5 times its height, while the bottom menu and
            // streams panel drop by the menu height plus 10.
            float topCarouselOffsetUp =
                (_topCarouselLayout.MeasuredHeight + _topCarouselLayout.MeasuredHeight / 2) * verticalTranslationRatio;
            float bottomMenuOffsetDown = (_bottomMenuLayout.MeasuredHeight + Context.GetPxValue(10)) * verticalTranslationRatio;

            _bottomMenuLayout.Animate().TranslationY(bottomMenuOffsetDown).SetDuration(0).Start();
            _audioStreamsView.Animate().TranslationY(bottomMenuOffsetDown).SetDuration(0).Start();
            _topCarouselLayout.Animate().TranslationY(-topCarouselOffsetUp).SetDuration(0).Start();
        }

        private void OnProgramOverviewReleased(MotionEvent e)
        {
            pressEndTime = DateTime.UtcNow;

            // A release at the touch-down Y, or one shorter than the tap timeout, counts as a tap
            // and always opens the overview.
            if (Math.Abs(_initialTouchDownPosition - e.RawY) < float.Epsilon ||
                (pressEndTime - pressStartTime).TotalMilliseconds <
                ViewConfiguration.TapTimeout)
            {
                ShowProgramOverview();
            }
            else
            {
                // A drag that ends in the lower half opens the overview, and one in the upper half
                // closes it. For example, with a 1000 px height, a release at 600 opens it and one
                // at 400 closes it.
                _programOverviewVisible = !(e.RawY < MeasuredHeight / 2);
                ViewModel.ProgramOverviewVisible = _programOverviewVisible;

                if (_programOverviewVisible)
                {
                    ShowProgramOverview();
                }
                else
                {
                    HideProgramOverview();
                }
            }
        }

        /// <summary>
        /// Animates everything to the open state over 400 ms. The overview and drag button drop by
        /// the view height minus the carousel height, the carousel rises by its height, and the
        /// menu and streams panel drop out by the menu height plus 10.
        /// </summary>
        private void ShowProgramOverview()
        {
            _programOverviewLayout.Visibility = ViewStates.Visible;
            _programOverviewVisible = true;
            ViewModel.ProgramOverviewVisible = _programOverviewVisible;

            _topCarouselLayout.Animate()
                .SetInterpolator(new DecelerateInterpolator())
                .TranslationY(-_topCarouselLayout.MeasuredHeight)
                .SetDuration(400)
                .Start();

            _programOverviewLayout.Animate()
                .SetInterpolator(new DecelerateInterpolator())
                .TranslationY(MeasuredHeight - _topCarouselLayout.MeasuredHeight)
                .SetDuration(400)
                .Start();

            _dragButton.Animate()
                .SetInterpolator(new DecelerateInterpolator())
                .TranslationY(MeasuredHeight - _topCarouselLayout.MeasuredHeight)
                .SetDuration(400)
                .Start();

            _bottomMenuLayout?.Animate()
                .SetInterpolator(new DecelerateInterpolator())
                .TranslationY(_bottomMenuLayout.MeasuredHeight + Context.GetPxValue(10))
                .SetDuration(400)
                .Start();

            _audioStreamsView.Animate()
                .SetInterpolator(new DecelerateInterpolator())
                .TranslationY(_bottomMenuLayout.MeasuredHeight + Context.GetPxValue(10))
                .SetDuration(400)
                .Start();
        }

        /// <summary>
        /// Returns every translation to 0 over 400 ms. The overview is set Gone only in the end
        /// action, so it stays visible while it slides back up.
        /// </summary>
        private void HideProgramOverview()
        {
            _topCarouselLayout.Animate()
                .SetInterpolator(new DecelerateInterpolator())
                .TranslationY(0)
                .SetDuration(400)
                .Start();

            _programOverviewLayout.Animate()
                .SetInterpolator(new DecelerateInterpolator())
                .TranslationY(0)
                .SetDuration(400)
                .WithEndAction(new Java.Lang.Runnable(() => { _programOverviewLayout.Visibility = ViewStates.Gone; }))
                .Start();

            _dragButton.Animate()
                .SetInterpolator(new DecelerateInterpolator())
                .TranslationY(0)
                .SetDuration(400)
                .Start();

            _bottomMenuLayout?.Animate()
                .SetInterpolator(new DecelerateInterpolator())
                .TranslationY(0)
                .SetDuration(400)
                .Start();

            _audioStreamsView.Animate()
                .SetInterpolator(new DecelerateInterpolator())
                .TranslationY(0)
                .SetDuration(400)
                .Start();
        }

        /// <summary>
        /// The bound setter reacts only when the value changes, and only a change to false
        /// animates. Opening is animated only by the drag and tap paths, which call
        /// ShowProgramOverview themselves.
        /// </summary>
        public bool ProgramOverviewVisible
        {
            get => _programOverviewVisible;
            set
            {
                if (_programOverviewVisible != value)
                {
                    _programOverviewVisible = value;

                    if (!_programOverviewVisible)
                    {
                        HideProgramOverview();
                    }
                }
            }
        }

        /// <summary>
        /// Cards nudges require a manual program. Outside one, live nudges are dropped, while
        /// archived ones continue with no views so DisplayNudgingMessage reports the item as not
        /// available.
        /// </summary>
        private void OnNudgeMessageReceived()
        {
            List<View> foundViews = null;
            if (NudgeMessage.NudgeItem == NudgeItem.Cards)
            {
                foundViews = GetNudgedViews(NudgeMessage.NudgeItem);
                if (!ViewModel.ProgramManager.IsInManualProgram)
                {
                    if (!NudgeMessage.ShowFromArchive)
                    {
                        return;
                    }
                    else
                    {
                        foundViews = null;
                    }
                }
            }
            else
            {
                foundViews = GetNudgedViews(NudgeMessage.NudgeItem);
            }

            // Carousel nudges are shown only when their first view is horizontally on screen.
            // Otherwise NewMoveStart scrolls the carousel to the nudge's EnvironmentID, and a
            // later NudgeEval change runs this method again.
            if (NudgeMessage.IsTopCarouselNudge())
            {
                if (foundViews != null && IsNudgeViewVisible(foundViews[0]))
                {
                    DisplayNudgingMessage(foundViews);
                    return;
                }
                else
                {
                    if (NewMoveStart != null && NewMoveStart.CanExecute(_nudgeMessage.EnvironmentID)) NewMoveStart.Execute(_nudgeMessage.EnvironmentID);
                }
            }
            else
                DisplayNudgingMessage(foundViews);

        }

        /// <summary>
        /// Motivational tips ignore the found views. Other tips need a non-null first view. Without
        /// one, an archived nudge is reported as not available and a live one is reset. With one,
        /// each view becomes a highlight rectangle for the dialog.
        /// </summary>
        private void DisplayNudgingMessage(List<View> foundViews)
        {
            if (NudgeMessage.TipType == TipType.MotivationalTip)
            {
                NudgingMotivationalDialogViewModel.ShowMotivationalDialog(NudgeMessage,
                ViewModel.GetNudgeDialogButtons(NudgeMessage));
            }
            else
            {
                if (((foundViews == null) || foundViews.Count == 0 || foundViews[0] == null))
                {
                    if (NudgeMessage.ShowFromArchive)
                    {
                        ViewModel.NudgeItemNotAvailableCommand.Execute(NudgeMessage);
                    }
                    else
                    {
                        ViewModel.ResetNudgeItemCommand.Execute(NudgeMessage);
                    }
                    _nudgeMessage = null;
                    return;
                }

                if (((foundViews != null) && foundViews[0] != null))
                {
                    var i_nudgingWndContainer = new List<NudgeRectangle>();

                    foreach (var view in foundViews)
                    {
                        i_nudgingWndContainer.Add(CreateNudgingWindow(view));
                    }
                    NudgingDialogViewModel.ShowNudgingDialog(NudgeMessage, ViewModel.GetNudgeDialogButtons(NudgeMessage), i_nudgingWndContainer);

                }
            }
            _nudgeMessage = null;
        }

        /// <summary>
        /// Gives the view's window position minus the status bar height, and its size scaled by
        /// ScaleX and ScaleY. For example, a view at y 300 with a 60 px status bar gives y 240, and
        /// a width of 200 at scale 0.9 gives 180.
        /// </summary>
        private NudgeRectangle CreateNudgingWindow(View view)
        {
            int[] location = new int[2];
            view.GetLocationInWindow(location);

            var statusBarHeight = 0;
            // Reads the platform's status bar height dimension. If the lookup finds nothing, the
            // height stays 0 and no offset is applied.
            var resourceId = Resources.GetIdentifier("status_bar_height", "dimen", "android");

            if (resourceId > 0)
            {
                statusBarHeight =
                    Resources.GetDimensionPixelSize(resourceId);
            }

            location[1] = Math.Abs(location[1] - statusBarHeight);
            return new NudgeRectangle
            {
                NudgeWindowHeight = view.Height * view.ScaleY,
                NudgeWindowWidth = view.Width * view.ScaleX,
                NudgeWindowX = location[0],
                NudgeWindowY = location[1]
            };
        }

        /// <summary>
        /// Picks the views to highlight for a nudge item. Cards gives every non-selected pager
        /// child that overlaps the screen horizontally. Quick-button nudges, decided by the current
        /// NudgeMessage rather than the argument, search only inside the selected card. Anything
        /// else is searched by tag in this layout. A null lookup result is still added, and callers
        /// check it.
        /// </summary>
        public List<View> GetNudgedViews(NudgeItem nugdeitem)
        {
            var nudgedViews = new List<View>();

            if (nugdeitem == NudgeItem.AssistAndRemoteTab)
            {
                var mainActivity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity as MainActivity;
                // Returns an empty list when the current activity is not a MainActivity.
                if (mainActivity == null) return nudgedViews;
                nudgedViews.Add(mainActivity.BottomMenu.PersonalTab);
            }
            else if (nugdeitem == NudgeItem.Cards)
            {
                int childCount = _cardsContainer.CardsViewPager.ChildCount;

                var location = new int[2];
                for (int i = 0; i < childCount; i++)
                {
                    View card = _cardsContainer.CardsViewPager.GetChildAt(i);
                    if (card != _cardsContainer.CardsViewPager.Adapter.SelectedView)
                    {
                        card.GetLocationOnScreen(location);
                        // A card counts when its horizontal span overlaps 0..MeasuredWidth. For
                        // example, a 300 px card at x = -250 still reaches 50 and is included.
                        if ((location[0] + card.MeasuredWidth >= 0) && (location[0] <= MeasuredWidth))
                        {
                            nudgedViews.Add(card);
                        }
                    }
                }
            }
            else if (NudgeMessage.IsQuickButtonNudge())
            {
                // With no selected card, the list stays empty.
                var selectedCard = _cardsContainer.CardsViewPager.Adapter.SelectedView;
                if (selectedCard != null)
                {
                    var foundView = selectedCard.FindViewWithTag(nugdeitem.ToNudgeItemTag());
                    nudgedViews.Add(foundView);
                }
            }
            else
            {
                var foundView = FindViewWithTag(nugdeitem.ToNudgeItemTag());
                nudgedViews.Add(foundView);
            }
            return nudgedViews;
        }

        /// <summary>
        /// Checks only the horizontal span against this view's Right. For example, a view whose
        /// left edge is at -10 counts as not visible.
        /// </summary>
        private bool IsNudgeViewVisible(View foundView)
        {
            if (foundView == null) return false;

            int[] location = new int[2];
            foundView.GetLocationOnScreen(location);

            var viewcontbottom = location[0] + foundView.Width;

            if ((foundView == null) || (location[0] < 0 || viewcontbottom > Right))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        [Export]
        public void ShowSettingsDialog()
        {
            Bundle data = new Bundle();
            data.PutString("gn-type", "RFT");
            data.PutString("message", "Yo");
            RosNotificationHelper.HandleNotification(new AlwaysActiveStateReporter(), AndroidRosRemoteNotificationInfo.Parse(data), null, true);
        }

        public class AlwaysActiveStateReporter : IApplicationStateReporter
        {
            public bool IsApplicationActive => true;
        }

        /// <summary>
        /// The getter treats anything other than Visible as hidden. The setter uses Gone, so the
        /// measured height becomes 0, and runs the split transition only when visibility actually
        /// changes.
        /// </summary>
        public bool IsStreamerVisible
        {
            get => _streamers.Visibility == ViewStates.Visible;
            set
            {
                var prevVisible = _streamers.Visibility == ViewStates.Visible;
                _streamers.Visibility = value ? ViewStates.Visible : ViewStates.Gone;

                if (prevVisible != value)
                {
                    OnSliderSplitPressed(_streamers, null);
                }
            }
        }

        /// <summary>
        /// Setting a non-null message processes it at once. Setting null only clears it.
        /// </summary>
        public NudgeInformation NudgeMessage
        {
            get => _nudgeMessage;
            set
            {
                _nudgeMessage = value;
                if (_nudgeMessage != null)
                    OnNudgeMessageReceived();
            }
        }

        /// <summary>
        /// Re-runs a pending carousel nudge when the carousel reports it is ready, for example
        /// after NewMoveStart has moved it.
        /// </summary>
        public bool NudgeEval
        {
            get => _nudgeEval;
            set
            {
                _nudgeEval = value;

                if (_nudgeEval && NudgeMessage != null && NudgeMessage.IsTopCarouselNudge())
                    OnNudgeMessageReceived();
            }
        }

        /// <summary>
        /// Bound to the carousel's SelectionMoveCommand. It can be null until binding has run,
        /// which OnNudgeMessageReceived checks.
        /// </summary>
        public ICommand NewMoveStart { get; set; }

        /// <summary>
        /// The getter always returns false. True slides the banner in. False slides it out only if
        /// it is Visible, and HideNotificationView sets it Gone when the animation ends.
        /// </summary>
        public bool ShowHomeNotification
        {
            get => false;
            set
            {
                if (value)
                {
                    _notificationView.Visibility = ViewStates.Visible;
                    _notificationView.StartAnimation(AnimationUtils.LoadAnimation(Context, Resource.Animation.home_award_slide_in_top));
                }
                else
                {
                    if (_notificationView.Visibility == ViewStates.Visible)
                    {
                        var animation =
                            AnimationUtils.LoadAnimation(Context, Resource.Animation.home_award_slide_out_top);
                        animation.AnimationEnd += HideNotificationView;
                        _notificationView.StartAnimation(animation);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the touch and split handlers that Initialize subscribed, so the child controls
        /// no longer call back into this layout.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _dragButton.Touch -= OnDragButtonTouched;
                _volumes.SplitPressed -= OnSliderSplitPressed;
                _streamers.SplitPressed -= OnSliderSplitPressed;
            }

            base.Dispose(disposing);
        }
    }
}
