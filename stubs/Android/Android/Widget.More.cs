// Stand-in for Android: Android.Widget compound buttons, progress, scrolling, lists, relative layout, stubs and toasts.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public interface ICheckable : IJavaObject
    {
        bool Checked { get; set; }
        void Toggle();
    }

    public abstract class CompoundButton : Button, ICheckable
    {
        bool isChecked;
        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { isChecked = attrs?.GetAttributeBooleanValue(null, "checked", false) ?? false; }
        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public interface IOnCheckedChangeListener : IJavaObject { void OnCheckedChanged(CompoundButton buttonView, bool isChecked); }
        IOnCheckedChangeListener listener;
        public void SetOnCheckedChangeListener(IOnCheckedChangeListener l) => listener = l;
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                RefreshDrawableState();
                listener?.OnCheckedChanged(this, value);
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }
        public virtual void Toggle() => Checked = !Checked;
        /// <summary>
        /// Returns false without toggling when disabled, and true otherwise; Android's toggles
        /// whatever the enabled state is and returns whether a click listener ran.
        /// </summary>
        public override bool PerformClick() { if (!Enabled) return false; Toggle(); base.PerformClick(); return true; }
        public override int[] DrawableState => isChecked ? System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Append(base.DrawableState, Android.Resource.Attribute.StateChecked)) : base.DrawableState;
        public Drawable ButtonDrawable { get; set; }
        public void SetButtonDrawable(Drawable d) => ButtonDrawable = d;
        public void SetButtonDrawable(int resId) => ButtonDrawable = Drawable.FromResource(resId);
        public ColorStateList ButtonTintList { get; set; }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected CheckBox(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected RadioButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public override void Toggle() { if (!Checked) Checked = true; }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Switch(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public Switch(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr) { }
        protected Switch(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public string TextOn { get; set; }
        public string TextOff { get; set; }
        public bool ShowText { get; set; }
        public Drawable ThumbDrawable { get; set; } = ThemeDrawable(20, 20); // the platform theme's thumb and track
        public Drawable TrackDrawable { get; set; } = ThemeDrawable(36, 14);
        public ColorStateList ThumbTintList { get; set; }
        public ColorStateList TrackTintList { get; set; }
        public void SetThumbResource(int resId) => ThumbDrawable = Drawable.FromResource(resId);
        public void SetTrackResource(int resId) => TrackDrawable = Drawable.FromResource(resId);

        static Drawable ThemeDrawable(int widthDp, int heightDp)
        {
            var density = Resources.Instance.DisplayMetrics.Density;
            var drawable = new GradientDrawable();
            drawable.SetSize((int)(widthDp * density), (int)(heightDp * density));
            return drawable;
        }

        /// <summary>Its text and, after it, the switch: two thumbs wide, as high as its thumb or track when they are higher than the text.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            int switchWidth = 2 * Math.Max(0, ThumbDrawable?.IntrinsicWidth ?? 0);
            int switchHeight = Math.Max(ThumbDrawable?.IntrinsicHeight ?? 0, TrackDrawable?.IntrinsicHeight ?? 0);
            SetMeasuredDimension(ResolveSize(MeasuredWidth + switchWidth, widthMeasureSpec), Math.Max(MeasuredHeight, switchHeight));
        }
    }

    public class CheckedTextView : TextView, ICheckable
    {
        public CheckedTextView(Context context) : base(context) { }
        public CheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected CheckedTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>
        /// A plain property here: setting it does not refresh the drawable state or the check mark
        /// as Android's does.
        /// </summary>
        public bool Checked { get; set; }
        public void Toggle() => Checked = !Checked;
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context) { Orientation = Orientation.Vertical; }
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected RadioGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public int CheckedRadioButtonId { get; private set; } = NoId;
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public override void OnViewAdded(View child)
        {
            // Only listens for later checks: a button that is already checked when added does not
            // become CheckedRadioButtonId here, where Android's group takes it as the checked one
            // and unchecks the previous one.
            if (child is RadioButton rb)
                rb.CheckedChange += (s, e) => { if (e.IsChecked) Check(rb.Id); };
        }
        public void Check(int id)
        {
            if (id == CheckedRadioButtonId) return;
            CheckedRadioButtonId = id;
            for (int i = 0; i < ChildCount; i++)
                if (GetChildAt(i) is RadioButton rb) rb.Checked = rb.Id == id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }
        public void ClearCheck() => Check(NoId);
        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }
            public int CheckedId { get; }
        }
    }

    public class ProgressBar : View
    {
        int progress, secondary, max = 100, min;
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Indeterminate = defStyleAttr != Android.Resource.Attribute.ProgressBarStyleHorizontal && (attrs?.GetAttributeBooleanValue(null, "indeterminate", defStyleRes == 0) ?? defStyleRes == 0);
            if (attrs != null) { max = attrs.GetAttributeIntValue(null, "max", 100); progress = attrs.GetAttributeIntValue(null, "progress", 0); }
            // The progress drawable named by the element, else by its style.
            var drawable = attrs?.GetAttributeValue(null, "progressDrawable") ?? (defStyleRes != 0 ? Android.Content.Res.ResourceTable.StyleItem(defStyleRes, "progressDrawable") : null);
            if (drawable != null) ProgressDrawable = Drawable.FromResource(Android.Content.Res.ResourceTable.IdOf(drawable));
        }
        protected ProgressBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual int Progress { get => progress; set => SetProgress(value, false); }
        /// <summary>
        /// Ignores animate and sets the value even on an indeterminate bar; Android's leaves
        /// progress unchanged while Indeterminate.
        /// </summary>
        public virtual void SetProgress(int value, bool animate)
        {
            value = Math.Max(min, Math.Min(max, value));
            if (progress == value) return;
            progress = value;
            OnProgressChanged(value, false);
        }
        internal virtual void OnProgressChanged(int value, bool fromUser) { }
        public int SecondaryProgress { get => secondary; set => secondary = Math.Max(min, Math.Min(max, value)); }
        public int Max { get => max; set { max = value; if (progress > max) Progress = max; } }
        public int Min { get => min; set => min = value; }
        public bool Indeterminate { get; set; }
        public void IncrementProgressBy(int diff) => Progress += diff;
        public Drawable ProgressDrawable { get; set; }
        public Drawable IndeterminateDrawable { get; set; }
        public ColorStateList ProgressTintList { get; set; }
        public ColorStateList ProgressBackgroundTintList { get; set; }
        public ColorStateList IndeterminateTintList { get; set; }
        public ColorStateList SecondaryProgressTintList { get; set; }
    }

    public abstract class AbsSeekBar : ProgressBar
    {
        protected AbsSeekBar(Context context) : base(context, null, 0, 1) { }
        protected AbsSeekBar(Context context, IAttributeSet attrs) : base(context, attrs, 0, 1) { }
        protected AbsSeekBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr, 1) { }
        protected AbsSeekBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Drawable Thumb { get; set; }
        public void SetThumb(Drawable thumb) => Thumb = thumb;
        public int ThumbOffset { get; set; }
        public ColorStateList ThumbTintList { get; set; }
        public int KeyProgressIncrement { get; set; } = 1;

        /// <summary>As Android's: as high as its track (the seek bar style's 20dp) or its thumb, if taller, and as wide as
        /// a progress bar's least width (24 px), with its padding; it does not fill the height it is offered.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int dh = Math.Max((int)(20 * Resources.DisplayMetrics.Density), Thumb?.IntrinsicHeight ?? 0);
            SetMeasuredDimension(ResolveSize(24 + PaddingLeft + PaddingRight, widthMeasureSpec), ResolveSize(dh + PaddingTop + PaddingBottom, heightMeasureSpec));
        }
    }

    public class SeekBar : AbsSeekBar
    {
        public SeekBar(Context context) : base(context) { }
        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public SeekBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected SeekBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public interface IOnSeekBarChangeListener : IJavaObject
        {
            void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);
            void OnStartTrackingTouch(SeekBar seekBar);
            void OnStopTrackingTouch(SeekBar seekBar);
        }
        IOnSeekBarChangeListener listener;
        public void SetOnSeekBarChangeListener(IOnSeekBarChangeListener l) => listener = l;
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch;
        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;
        bool fromUser;

        internal override void OnProgressChanged(int value, bool _)
        {
            listener?.OnProgressChanged(this, value, fromUser);
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, value, fromUser));
        }

        /// <summary>As Android's: a finger on the bar starts its drag (pressed, start tracking, the claim on its parents, the value under the finger) at the down,
        /// or, inside a scrolling container, at the first move along the bar past the touch slop, so a scroll begun on it is the container's; the bar then takes
        /// the value under the finger (its place between the paddings, from Min to Max) and the up stops the drag. An up with no drag started sets the value
        /// there as a tap (start, value, stop); a cancel stops a drag started. A disabled bar takes no touch.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!Enabled) return false;
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    downX = e.GetX();
                    dragging = false;
                    if (!IsInScrollingContainer) StartDrag(e);
                    break;
                case MotionEventActions.Move:
                    if (dragging) Track(e);
                    else if (Math.Abs(e.GetX() - downX) > ViewConfiguration.Get(Context).ScaledTouchSlop) StartDrag(e);
                    break;
                case MotionEventActions.Up:
                    if (!dragging) StartTracking();
                    Track(e);
                    StopTracking();
                    break;
                case MotionEventActions.Cancel:
                    if (dragging) StopTracking();
                    break;
            }
            return true;
        }
        float downX;
        bool dragging;
        bool IsInScrollingContainer { get { for (var p = Parent as ViewGroup; p != null; p = p.Parent as ViewGroup) if (p.ShouldDelayChildPressedState()) return true; return false; } }
        void StartDrag(MotionEvent e)
        {
            Pressed = true;
            StartTracking();
            Track(e);
            Parent?.RequestDisallowInterceptTouchEvent(true);
        }
        void StartTracking()
        {
            dragging = true;
            listener?.OnStartTrackingTouch(this);
            StartTrackingTouch?.Invoke(this, new StartTrackingTouchEventArgs(this));
        }
        void Track(MotionEvent e)
        {
            var span = Width - PaddingLeft - PaddingRight;
            var scale = span <= 0 ? 0 : Math.Max(0f, Math.Min(1f, (e.GetX() - PaddingLeft) / span));
            fromUser = true;
            try { Progress = Min + (int)Math.Round(scale * (Max - Min)); } finally { fromUser = false; }
        }
        void StopTracking()
        {
            dragging = false;
            listener?.OnStopTrackingTouch(this);
            StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs(this));
            Pressed = false;
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser) { SeekBar = seekBar; Progress = progress; FromUser = fromUser; }
            public SeekBar SeekBar { get; }
            public int Progress { get; }
            public bool FromUser { get; }
        }
        public class StartTrackingTouchEventArgs : EventArgs
        {
            public StartTrackingTouchEventArgs(SeekBar seekBar) { SeekBar = seekBar; }
            public SeekBar SeekBar { get; }
        }
        public class StopTrackingTouchEventArgs : EventArgs
        {
            public StopTrackingTouchEventArgs(SeekBar seekBar) { SeekBar = seekBar; }
            public SeekBar SeekBar { get; }
        }
    }

    public class RatingBar : AbsSeekBar
    {
        float rating;
        public RatingBar(Context context) : base(context) { }
        public RatingBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected RatingBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public int NumStars { get; set; } = 5;
        public float StepSize { get; set; } = 0.5f;
        public float Rating
        {
            get => rating;
            // Stores the value as given; Android's keeps the rating in the bar's progress, so it
            // is rounded to StepSize and kept between 0 and NumStars.
            set { if (rating == value) return; rating = value; RatingBarChange?.Invoke(this, new RatingBarChangeEventArgs(this, value, false)); }
        }
        public event EventHandler<RatingBarChangeEventArgs> RatingBarChange;
        public class RatingBarChangeEventArgs : EventArgs
        {
            public RatingBarChangeEventArgs(RatingBar ratingBar, float rating, bool fromUser) { RatingBar = ratingBar; Rating = rating; FromUser = fromUser; }
            public RatingBar RatingBar { get; }
            public float Rating { get; }
            public bool FromUser { get; }
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>
        /// Only stored: measurement never stretches the child to fill this view, as Android's does
        /// when it is set.
        /// </summary>
        public bool FillViewport { get; set; }
        public bool SmoothScrollingEnabled { get; set; } = true;
        public event EventHandler<ScrollChangeEventArgs> ScrollChange;
        /// <summary>Its child takes the height it needs, so it may be taller than this view and scrolled.</summary>
        protected override void MeasureChildWithMargins(View child, int parentWidthMeasureSpec, int widthUsed, int parentHeightMeasureSpec, int heightUsed)
        {
            var m = child.LayoutParameters as MarginLayoutParams;
            child.Measure(GetChildMeasureSpec(parentWidthMeasureSpec, PaddingLeft + PaddingRight + (m?.LeftMargin ?? 0) + (m?.RightMargin ?? 0) + widthUsed, child.LayoutParameters?.Width ?? LayoutParams.MatchParent),
                MeasureSpec.MakeMeasureSpec(Math.Max(0, MeasureSpec.GetSize(parentHeightMeasureSpec) - (m?.TopMargin ?? 0) - (m?.BottomMargin ?? 0) - heightUsed), MeasureSpecMode.Unspecified));
        }
        /// <summary>How far its child (and its padding) reaches past its end.</summary>
        int ScrollRange => Math.Max(0, (GetChildAt(0)?.Height ?? 0) + PaddingTop + PaddingBottom - Height);
        /// <summary>Scrolls no further than its child's end.</summary>
        public override void ScrollTo(int x, int y) => base.ScrollTo(x, Math.Max(0, Math.Min(y, ScrollRange)));
        readonly VerticalDrag drag = new VerticalDrag();
        /// <summary>Where it can scroll, a move past the touch slop along it takes the gesture from the child that had the down.</summary>
        public override bool OnInterceptTouchEvent(MotionEvent e) => drag.Intercepts(this, e) && ScrollRange > 0;
        public override bool ShouldDelayChildPressedState() => true;
        /// <summary>It takes a touch no child takes, and past the touch slop its content follows the finger.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (drag.Follow(this, e) is int dy) ScrollBy(0, dy);
            return ChildCount > 0;
        }
        protected override void OnScrollChanged(int l, int t, int oldl, int oldt) => ScrollChange?.Invoke(this, new ScrollChangeEventArgs(this, l, t, oldl, oldt));
        /// <summary>
        /// Jumps at once; Android's animates the scroll.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
        public void SmoothScrollBy(int dx, int dy) => ScrollBy(dx, dy);
        public bool FullScroll(FocusSearchDirection direction) { ScrollTo(0, direction == FocusSearchDirection.Down ? ScrollRange : 0); return true; }
    }

    /// <summary>A finger's drag along a list or scroll view: once the finger has moved past the touch slop since its down, the view
    /// takes the gesture from its children and its content follows the finger's further travel.</summary>
    internal class VerticalDrag
    {
        float downY, lastY;
        bool dragging;

        /// <summary>Notes a down; whether a move has gone past the touch slop since it.</summary>
        public bool Intercepts(View view, MotionEvent e)
        {
            if (e.Action == MotionEventActions.Down) { downY = e.GetY(); dragging = false; }
            return e.Action == MotionEventActions.Move && Math.Abs(e.GetY() - downY) > ViewConfiguration.Get(view.Context).ScaledTouchSlop;
        }

        /// <summary>For a move past the touch slop, how far the content scrolls (the first such move counts from the slop on); else null.</summary>
        public int? Follow(View view, MotionEvent e)
        {
            if (e.Action != MotionEventActions.Move || !(dragging || Intercepts(view, e))) return null;
            if (!dragging)
            {
                dragging = true;
                lastY = downY + Math.Sign(e.GetY() - downY) * ViewConfiguration.Get(view.Context).ScaledTouchSlop;
            }
            var dy = (int)(lastY - e.GetY());
            lastY -= dy;
            return dy;
        }
    }

    public class ScrollChangeEventArgs : EventArgs
    {
        public ScrollChangeEventArgs(View v, int scrollX, int scrollY, int oldScrollX, int oldScrollY) { V = v; ScrollX = scrollX; ScrollY = scrollY; OldScrollX = oldScrollX; OldScrollY = oldScrollY; }
        public View V { get; }
        public int ScrollX { get; }
        public int ScrollY { get; }
        public int OldScrollX { get; }
        public int OldScrollY { get; }
    }

    [Register("android/widget/Scroller")]
    public class Scroller : Java.Lang.Object
    {
        public Scroller(Context context) { }
        public Scroller(Context context, Android.Views.Animations.IInterpolator interpolator) { }
        public Scroller(Context context, Android.Views.Animations.IInterpolator interpolator, bool flywheel) { }
        public int CurrX { get; private set; }
        public int CurrY { get; private set; }
        public int FinalX { get; private set; }
        public int FinalY { get; private set; }
        public bool IsFinished { get; private set; } = true;
        public virtual void StartScroll(int startX, int startY, int dx, int dy) => StartScroll(startX, startY, dx, dy, 250);
        /// <summary>
        /// Jumps straight to the end and counts as finished, so CurrX and CurrY are already the
        /// final values and ComputeScrollOffset gives false at once; Android's stays unfinished and
        /// moves CurrX and CurrY toward the end over the duration each time ComputeScrollOffset is
        /// called, which returns true until then.
        /// </summary>
        public virtual void StartScroll(int startX, int startY, int dx, int dy, int duration) { CurrX = FinalX = startX + dx; CurrY = FinalY = startY + dy; IsFinished = true; }
        public bool ComputeScrollOffset() => false;
        public void ForceFinished(bool finished) => IsFinished = finished;
        public void AbortAnimation() => IsFinished = true;
    }

    public class Space : View
    {
        public Space(Context context) : base(context) { }
        public Space(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>A placeholder that is replaced in its parent by its layout when inflated.</summary>
    public sealed class ViewStub : View
    {
        public ViewStub(Context context) : base(context) { Visibility = ViewStates.Gone; }
        public ViewStub(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Visibility = ViewStates.Gone;
            LayoutResource = attrs?.GetAttributeResourceValue(null, "layout", 0) ?? 0;
            InflatedId = attrs?.GetAttributeResourceValue(null, "inflatedId", NoId) ?? NoId;
        }
        public int LayoutResource { get; set; }
        public int InflatedId { get; set; }
        public event EventHandler<InflateEventArgs> InflateEvent;
        public View Inflate()
        {
            if (!(Parent is ViewGroup parent)) throw new Java.Lang.IllegalStateException("ViewStub must have a non-null ViewGroup viewParent");
            var view = LayoutInflater.From(Context).Inflate(LayoutResource, parent, false);
            if (InflatedId != NoId) view.Id = InflatedId;
            var index = parent.IndexOfChild(this);
            parent.RemoveViewAt(index);
            parent.AddView(view, index, LayoutParameters ?? view.LayoutParameters);
            InflateEvent?.Invoke(this, new InflateEventArgs(this, view));
            return view;
        }
        public class InflateEventArgs : EventArgs
        {
            public InflateEventArgs(ViewStub stub, View inflated) { Stub = stub; Inflated = inflated; }
            public ViewStub Stub { get; }
            public View Inflated { get; }
        }
    }

    public enum LayoutRules
    {
        LeftOf = 0, RightOf = 1, Above = 2, Below = 3, AlignBaseline = 4, AlignLeft = 5, AlignTop = 6, AlignRight = 7, AlignBottom = 8,
        AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, AlignParentBottom = 12, CenterInParent = 13, CenterHorizontal = 14, CenterVertical = 15,
        StartOf = 16, EndOf = 17, AlignStart = 18, AlignEnd = 19, AlignParentStart = 20, AlignParentEnd = 21, True = -1
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>
        /// Only stored and not applied in layout; Android's moves children that have no positioning
        /// rules by this gravity.
        /// </summary>
        public GravityFlags Gravity { get; set; }
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;
        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        const int NotSet = int.MinValue;

        /// <summary>Each child measured and placed by its rules, children after the siblings they name (a gone sibling passes on its own
        /// rule); a size the rules leave open is its own, from the start edge, or centred; this view wraps its children unless its size is exact.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int myWidth = MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Unspecified ? -1 : MeasureSpec.GetSize(widthMeasureSpec);
            int myHeight = MeasureSpec.GetMode(heightMeasureSpec) == MeasureSpecMode.Unspecified ? -1 : MeasureSpec.GetSize(heightMeasureSpec);
            bool wrapWidth = MeasureSpec.GetMode(widthMeasureSpec) != MeasureSpecMode.Exactly, wrapHeight = MeasureSpec.GetMode(heightMeasureSpec) != MeasureSpecMode.Exactly;
            int width = wrapWidth ? 0 : myWidth, height = wrapHeight ? 0 : myHeight;
            var sorted = Sorted();
            foreach (var c in sorted)
            {
                var p = Params(c);
                p.left = p.right = NotSet;
                var a = Anchor(p, LayoutRules.LeftOf); if (a != null) p.right = a.left - (a.LeftMargin + p.RightMargin);
                a = Anchor(p, LayoutRules.RightOf); if (a != null) p.left = a.right + a.RightMargin + p.LeftMargin;
                a = Anchor(p, LayoutRules.AlignLeft); if (a != null) p.left = a.left + p.LeftMargin;
                a = Anchor(p, LayoutRules.AlignRight); if (a != null) p.right = a.right - p.RightMargin;
                if (p.Rule(LayoutRules.AlignParentLeft) != 0) p.left = PaddingLeft + p.LeftMargin;
                if (p.Rule(LayoutRules.AlignParentRight) != 0 && myWidth >= 0) p.right = myWidth - PaddingRight - p.RightMargin;
                int heightSpec = myHeight < 0 ? (p.Height >= 0 ? MeasureSpec.MakeMeasureSpec(p.Height, MeasureSpecMode.Exactly) : 0)
                    : MeasureSpec.MakeMeasureSpec(Math.Max(0, myHeight - PaddingTop - PaddingBottom - p.TopMargin - p.BottomMargin), p.Height == LayoutParams.MatchParent ? MeasureSpecMode.Exactly : MeasureSpecMode.AtMost);
                c.Measure(ChildSpec(p.left, p.right, p.Width, p.LeftMargin, p.RightMargin, PaddingLeft, PaddingRight, myWidth), heightSpec);
                Position(c, p, true, myWidth, wrapWidth);
            }
            foreach (var c in sorted)
            {
                var p = Params(c);
                p.top = p.bottom = NotSet;
                // AlignBaseline is never read in either pass, so such a child is placed as if it
                // had no vertical rule; Android's lines up the baselines.
                var a = Anchor(p, LayoutRules.Above); if (a != null) p.bottom = a.top - (a.TopMargin + p.BottomMargin);
                a = Anchor(p, LayoutRules.Below); if (a != null) p.top = a.bottom + a.BottomMargin + p.TopMargin;
                a = Anchor(p, LayoutRules.AlignTop); if (a != null) p.top = a.top + p.TopMargin;
                a = Anchor(p, LayoutRules.AlignBottom); if (a != null) p.bottom = a.bottom - p.BottomMargin;
                if (p.Rule(LayoutRules.AlignParentTop) != 0) p.top = PaddingTop + p.TopMargin;
                if (p.Rule(LayoutRules.AlignParentBottom) != 0 && myHeight >= 0) p.bottom = myHeight - PaddingBottom - p.BottomMargin;
                c.Measure(ChildSpec(p.left, p.right, p.Width, p.LeftMargin, p.RightMargin, PaddingLeft, PaddingRight, myWidth),
                    ChildSpec(p.top, p.bottom, p.Height, p.TopMargin, p.BottomMargin, PaddingTop, PaddingBottom, myHeight));
                Position(c, p, false, myHeight, wrapHeight);
                if (wrapWidth) width = Math.Max(width, p.right + p.RightMargin);
                if (wrapHeight) height = Math.Max(height, p.bottom + p.BottomMargin);
            }
            if (wrapWidth)
            {
                width = ResolveSize(Math.Max(width + PaddingRight, MinimumWidth), widthMeasureSpec);
                foreach (var c in sorted) Offset(c, Params(c), true, width);
            }
            if (wrapHeight)
            {
                height = ResolveSize(Math.Max(height + PaddingBottom, MinimumHeight), heightMeasureSpec);
                foreach (var c in sorted) Offset(c, Params(c), false, height);
            }
            SetMeasuredDimension(width, height);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            for (int i = 0; i < ChildCount; i++)
            {
                var c = GetChildAt(i);
                if (c.Visibility != ViewStates.Gone && c.LayoutParameters is LayoutParams p) c.Layout(p.left, p.top, p.right, p.bottom);
            }
        }

        LayoutParams Params(View c) => c.LayoutParameters as LayoutParams ?? (LayoutParams)(c.LayoutParameters = c.LayoutParameters == null ? GenerateDefaultLayoutParams() : new LayoutParams(c.LayoutParameters));

        /// <summary>The shown children, each after the siblings its rules name.</summary>
        List<View> Sorted()
        {
            var left = new List<View>();
            for (int i = 0; i < ChildCount; i++) if (GetChildAt(i).Visibility != ViewStates.Gone) left.Add(GetChildAt(i));
            var sorted = new List<View>();
            while (left.Count > 0)
            {
                // A cycle of rules falls back to the first remaining child here; Android's throws
                // IllegalStateException for circular dependencies.
                var next = left.FirstOrDefault(c => !Params(c).GetRules().Any(id => id > 0 && left.Any(o => o != c && o.Id == id))) ?? left[0];
                left.Remove(next);
                sorted.Add(next);
            }
            return sorted;
        }

        /// <summary>The sibling a rule names (past gone siblings, by their own rule), if any.</summary>
        LayoutParams Anchor(LayoutParams p, LayoutRules verb)
        {
            var id = p.Rule(verb);
            View v = null;
            for (int i = 0; i < ChildCount && id > 0 && v == null; i++) if (GetChildAt(i).Id == id) v = GetChildAt(i);
            while (v != null && v.Visibility == ViewStates.Gone)
            {
                var next = v.LayoutParameters is LayoutParams gp ? FindViewById(gp.Rule(verb)) : null;
                v = next == v || next?.Parent != this ? null : next;
            }
            return v?.LayoutParameters as LayoutParams;
        }

        static int ChildSpec(int start, int end, int size, int startMargin, int endMargin, int startPadding, int endPadding, int mySize)
        {
            if (mySize < 0)
                return start != NotSet && end != NotSet ? MeasureSpec.MakeMeasureSpec(Math.Max(0, end - start), MeasureSpecMode.Exactly)
                    : size >= 0 ? MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.Exactly) : 0;
            int available = (end != NotSet ? end : mySize - endPadding - endMargin) - (start != NotSet ? start : startPadding + startMargin);
            if (start != NotSet && end != NotSet) return MeasureSpec.MakeMeasureSpec(Math.Max(0, available), MeasureSpecMode.Exactly);
            if (size >= 0) return MeasureSpec.MakeMeasureSpec(available >= 0 ? Math.Min(available, size) : size, MeasureSpecMode.Exactly);
            if (size == LayoutParams.MatchParent) return MeasureSpec.MakeMeasureSpec(Math.Max(0, available), MeasureSpecMode.Exactly);
            return available >= 0 ? MeasureSpec.MakeMeasureSpec(available, MeasureSpecMode.AtMost) : 0;
        }

        /// <summary>The open edge from the child's size; with neither edge set, centred when asked (from the start while this view wraps), else at the start.</summary>
        void Position(View c, LayoutParams p, bool horizontal, int mySize, bool wrap)
        {
            int size = horizontal ? c.MeasuredWidth : c.MeasuredHeight, start = horizontal ? p.left : p.top, end = horizontal ? p.right : p.bottom;
            if (start == NotSet && end != NotSet) start = end - size;
            else if (start == NotSet || end == NotSet)
            {
                if (start == NotSet) start = Centred(p, horizontal) && !wrap ? (mySize - size) / 2 : (horizontal ? PaddingLeft + p.LeftMargin : PaddingTop + p.TopMargin);
                end = start + size;
            }
            if (horizontal) { p.left = start; p.right = end; } else { p.top = start; p.bottom = end; }
        }

        static bool Centred(LayoutParams p, bool horizontal) => p.Rule(LayoutRules.CenterInParent) != 0 || p.Rule(horizontal ? LayoutRules.CenterHorizontal : LayoutRules.CenterVertical) != 0;

        /// <summary>Once a wrapping size is known: centred children centred in it, children on its far edge moved there.</summary>
        void Offset(View c, LayoutParams p, bool horizontal, int mySize)
        {
            int size = horizontal ? c.MeasuredWidth : c.MeasuredHeight, start;
            if (Centred(p, horizontal)) start = (mySize - size) / 2;
            else if (p.Rule(horizontal ? LayoutRules.AlignParentRight : LayoutRules.AlignParentBottom) != 0) start = mySize - (horizontal ? PaddingRight : PaddingBottom) - size;
            else return;
            if (horizontal) { p.left = start; p.right = start + size; } else { p.top = start; p.bottom = start + size; }
        }

        public new class LayoutParams : MarginLayoutParams
        {
            internal int left, top, right, bottom;
            /// <summary>A rule as a left-to-right layout reads it: a start or end rule stands for its left or right one.</summary>
            internal int Rule(LayoutRules verb) => verb switch
            {
                LayoutRules.LeftOf => rules[16] != 0 ? rules[16] : rules[0],
                LayoutRules.RightOf => rules[17] != 0 ? rules[17] : rules[1],
                LayoutRules.AlignLeft => rules[18] != 0 ? rules[18] : rules[5],
                LayoutRules.AlignRight => rules[19] != 0 ? rules[19] : rules[7],
                LayoutRules.AlignParentLeft => rules[20] != 0 ? rules[20] : rules[9],
                LayoutRules.AlignParentRight => rules[21] != 0 ? rules[21] : rules[11],
                _ => rules[(int)verb],
            };
            readonly int[] rules = new int[22];
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { if (source is LayoutParams r) Array.Copy(r.rules, rules, rules.Length); }
            /// <summary>The rules the layout gives as layout_ attributes: a sibling's id, or true for a rule of the parent.</summary>
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                for (int i = 0; i < rules.Length && attrs != null; i++)
                    rules[i] = i >= 9 && i <= 15 || i >= 20
                        ? attrs.GetAttributeBooleanValue(null, "layout_" + RuleNames[i], false) ? (int)LayoutRules.True : 0
                        : attrs.GetAttributeResourceValue(null, "layout_" + RuleNames[i], 0);
            }
            static readonly string[] RuleNames = { "toLeftOf", "toRightOf", "above", "below", "alignBaseline", "alignLeft", "alignTop", "alignRight", "alignBottom",
                "alignParentLeft", "alignParentTop", "alignParentRight", "alignParentBottom", "centerInParent", "centerHorizontal", "centerVertical",
                "toStartOf", "toEndOf", "alignStart", "alignEnd", "alignParentStart", "alignParentEnd" };
            public void AddRule(LayoutRules verb) => rules[(int)verb] = (int)LayoutRules.True;
            public void AddRule(LayoutRules verb, int subject) => rules[(int)verb] = subject;
            public void RemoveRule(LayoutRules verb) => rules[(int)verb] = 0;
            public int[] GetRules() => rules;
            public int GetRule(LayoutRules verb) => rules[(int)verb];
        }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        /// <summary>The toasts shown in this run, newest last.</summary>
        public static List<string> Shown { get; } = new List<string>();
        Toast(string text, ToastLength duration) { Text = text; Duration = duration; }
        public string Text { get; private set; }
        public ToastLength Duration { get; set; }
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text, duration);
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.GetString(resId), duration);
        public void SetText(string s) => Text = s;
        public void Show() { lock (Shown) Shown.Add(Text); }
        /// <summary>
        /// Does nothing, and the text stays in Shown; Android's hides the toast or stops it from
        /// appearing.
        /// </summary>
        public void Cancel() { }
    }

    public class VideoView : SurfaceView
    {
        public VideoView(Context context) : base(context) { }
        public VideoView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Android.Net.Uri VideoUri { get; private set; }
        public bool IsPlaying { get; private set; }
        public void SetVideoURI(Android.Net.Uri uri) => VideoUri = uri;
        public void SetVideoPath(string path) => VideoUri = Android.Net.Uri.Parse(path);
        /// <summary>
        /// Sets IsPlaying at once, with no media loaded or played; in Android, IsPlaying is true
        /// only once the video is prepared and actually playing.
        /// </summary>
        public void Start() => IsPlaying = true;
        public void Pause() => IsPlaying = false;
        public void StopPlayback() => IsPlaying = false;
    }
}

namespace Android.Views
{
    public class SurfaceView : View
    {
        public SurfaceView(Context context) : base(context) { }
        public SurfaceView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected SurfaceView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class Surface : Java.Lang.Object
    {
        public Surface(Android.Graphics.SurfaceTexture surfaceTexture) { SurfaceTexture = surfaceTexture; }
        internal Android.Graphics.SurfaceTexture SurfaceTexture { get; }
        public bool IsValid => !released;
        bool released;
        public void Release() => released = true;
    }

    public class TextureView : View
    {
        public TextureView(Context context) : base(context) { }
        public TextureView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextureView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected TextureView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public interface ISurfaceTextureListener : IJavaObject
        {
            void OnSurfaceTextureAvailable(Android.Graphics.SurfaceTexture surface, int width, int height);
            bool OnSurfaceTextureDestroyed(Android.Graphics.SurfaceTexture surface);
            void OnSurfaceTextureSizeChanged(Android.Graphics.SurfaceTexture surface, int width, int height);
            void OnSurfaceTextureUpdated(Android.Graphics.SurfaceTexture surface);
        }

        ISurfaceTextureListener listener;
        public ISurfaceTextureListener SurfaceTextureListener
        {
            get => listener;
            set { listener = value; if (value != null && IsAttachedToWindow) Available(); }
        }
        public Android.Graphics.SurfaceTexture SurfaceTexture { get; private set; }
        public bool IsAvailable => SurfaceTexture != null;
        public Android.Graphics.Matrix Transform { get; private set; } = new Android.Graphics.Matrix();
        public void SetTransform(Android.Graphics.Matrix transform) => Transform = transform;
        /// <summary>
        /// Always a new bitmap of the view's size (at least 1×1), never the surface's content and
        /// never null; Android's copies the current frame and gives null when the texture is not
        /// available.
        /// </summary>
        public Android.Graphics.Bitmap Bitmap => Android.Graphics.Bitmap.CreateBitmap(Math.Max(1, Width), Math.Max(1, Height), Android.Graphics.Bitmap.Config.Argb8888);

        void Available()
        {
            SurfaceTexture ??= new Android.Graphics.SurfaceTexture(0);
            listener?.OnSurfaceTextureAvailable(SurfaceTexture, Width, Height);
        }
        /// <summary>
        /// Here the texture is made and reported as available as soon as the view is attached, with
        /// whatever size the view has then; Android's makes it at the first hardware-accelerated
        /// draw and reports it at that point.
        /// </summary>
        protected override void OnAttachedToWindow() { base.OnAttachedToWindow(); Available(); }
        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            if (SurfaceTexture != null && (listener?.OnSurfaceTextureDestroyed(SurfaceTexture) ?? true)) SurfaceTexture = null;
        }
    }
}

namespace Android.Graphics
{
    public class SurfaceTexture : Java.Lang.Object
    {
        public SurfaceTexture(int texName) { }
        public SurfaceTexture(bool singleBufferMode) { }
        public void SetDefaultBufferSize(int width, int height) { }
        public void Release() { }
    }
}
