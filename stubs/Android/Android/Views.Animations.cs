// Stand-in for Android: view animations (no frames are drawn: an animation runs on the main loop and ends after its duration with its end values set).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Android.Views
{
    public class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View view;
        readonly List<Action> ends = new List<Action>();
        Action startAction, endAction;
        long duration = 300, delay;
        bool scheduled;
        Android.Animation.Animator.IAnimatorListener listener;
        Handler handler = new Handler(Looper.MainLooper);

        internal ViewPropertyAnimator(View view) { this.view = view; }

        ViewPropertyAnimator Set(Action apply) { ends.Add(apply); Schedule(); return this; }
        void Schedule()
        {
            if (scheduled) return;
            scheduled = true;
            handler.Post(Run);
        }
        void Run()
        {
            startAction?.Invoke();
            // Listeners get null here in place of the animator that Android passes them.
            listener?.OnAnimationStart(null);
            // No frames are run: every queued setter applies its end value at once when delay plus
            // duration has passed.
            handler.PostDelayed(() =>
            {
                foreach (var a in ends) a();
                listener?.OnAnimationEnd(null);
                endAction?.Invoke();
            }, delay + duration);
        }

        public ViewPropertyAnimator Alpha(float value) => Set(() => view.Alpha = value);
        public ViewPropertyAnimator AlphaBy(float value) => Set(() => view.Alpha += value);
        public ViewPropertyAnimator TranslationX(float value) => Set(() => view.TranslationX = value);
        public ViewPropertyAnimator TranslationY(float value) => Set(() => view.TranslationY = value);
        public ViewPropertyAnimator TranslationXBy(float value) => Set(() => view.TranslationX += value);
        public ViewPropertyAnimator TranslationYBy(float value) => Set(() => view.TranslationY += value);
        public ViewPropertyAnimator X(float value) => Set(() => view.SetX(value));
        public ViewPropertyAnimator Y(float value) => Set(() => view.SetY(value));
        public ViewPropertyAnimator ScaleX(float value) => Set(() => view.ScaleX = value);
        public ViewPropertyAnimator ScaleY(float value) => Set(() => view.ScaleY = value);
        public ViewPropertyAnimator Rotation(float value) => Set(() => view.Rotation = value);
        public ViewPropertyAnimator RotationBy(float value) => Set(() => view.Rotation += value);
        public ViewPropertyAnimator SetDuration(long value) { duration = value; return this; }
        public ViewPropertyAnimator SetStartDelay(long value) { delay = value; return this; }
        /// <summary>
        /// Interpolators and update listeners are accepted but never used in this stub.
        /// </summary>
        public ViewPropertyAnimator SetInterpolator(Android.Animation.ITimeInterpolator value) => this;
        public ViewPropertyAnimator SetListener(Android.Animation.Animator.IAnimatorListener value) { listener = value; return this; }
        public ViewPropertyAnimator SetUpdateListener(Android.Animation.ValueAnimator.IAnimatorUpdateListener value) => this;
        public ViewPropertyAnimator WithStartAction(Action action) { startAction = action; Schedule(); return this; }
        public ViewPropertyAnimator WithEndAction(Action action) { endAction = action; Schedule(); return this; }
        public ViewPropertyAnimator WithStartAction(Java.Lang.IRunnable r) => WithStartAction(r.Run);
        public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable r) => WithEndAction(r.Run);
        public ViewPropertyAnimator WithLayer() => this;
        public void Start() => Schedule();
        /// <summary>
        /// No listener is called on cancel here, unlike Android, which calls OnAnimationCancel and
        /// then OnAnimationEnd.
        /// </summary>
        public void Cancel() { ends.Clear(); endAction = null; handler.RemoveCallbacksAndMessages(null); }
    }
}

namespace Android.Views.Animations
{
    public interface IInterpolator : Android.Animation.ITimeInterpolator { }

    public class Animation : Java.Lang.Object
    {
        public interface IAnimationListener : IJavaObject
        {
            void OnAnimationStart(Animation animation);
            void OnAnimationEnd(Animation animation);
            void OnAnimationRepeat(Animation animation);
        }

        public class AnimationStartEventArgs : EventArgs { public AnimationStartEventArgs(Animation a) { Animation = a; } public Animation Animation { get; } }
        public class AnimationEndEventArgs : EventArgs { public AnimationEndEventArgs(Animation a) { Animation = a; } public Animation Animation { get; } }
        public class AnimationRepeatEventArgs : EventArgs { public AnimationRepeatEventArgs(Animation a) { Animation = a; } public Animation Animation { get; } }

        IAnimationListener listener;
        readonly Handler handler = new Handler(Looper.MainLooper);
        public const int Infinite = -1;
        public Animation() { }
        protected Animation(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public long Duration { get; set; }
        public long StartOffset { get; set; }
        public bool FillAfter { get; set; }
        public bool FillBefore { get; set; } = true;
        public int RepeatCount { get; set; }
        public RepeatMode RepeatMode { get; set; }
        public IInterpolator Interpolator { get; set; }
        public bool HasStarted { get; private set; }
        public bool HasEnded { get; private set; }
        public void SetAnimationListener(IAnimationListener l) => listener = l;
        public event EventHandler<AnimationStartEventArgs> AnimationStart;
        public event EventHandler<AnimationEndEventArgs> AnimationEnd;
        public event EventHandler<AnimationRepeatEventArgs> AnimationRepeat;
        /// <summary>
        /// Ignored in this stub.
        /// </summary>
        public void SetInterpolator(Context context, int resId) { }
        /// <summary>
        /// HasEnded is set without calling OnAnimationEnd, whereas Android sends the end callback
        /// when a running animation is cancelled.
        /// </summary>
        public void Cancel() { handler.RemoveCallbacksAndMessages(null); HasEnded = true; }
        public void Reset() { HasStarted = HasEnded = false; }
        /// <summary>
        /// Does nothing in this stub. Android marks the animation to begin on the next frame.
        /// </summary>
        public void Start() { }

        internal void Run(View view)
        {
            HasStarted = true; HasEnded = false;
            handler.PostDelayed(() =>
            {
                listener?.OnAnimationStart(this);
                AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
                // The end fires after Duration times (RepeatCount + 1). Infinite counts as a
                // single run, unlike Android, where it never ends, and no repeat callbacks are
                // sent.
                handler.PostDelayed(() =>
                {
                    HasEnded = true;
                    listener?.OnAnimationEnd(this);
                    AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
                }, Duration * (RepeatCount < 0 ? 1 : RepeatCount + 1));
            }, StartOffset);
        }
    }

    public enum RepeatMode { Restart = 1, Reverse = 2 }

    public class AnimationSet : Animation
    {
        public AnimationSet(bool shareInterpolator) { }
        public List<Animation> Animations { get; } = new List<Animation>();
        public void AddAnimation(Animation a) { Animations.Add(a); Duration = Math.Max(Duration, a.StartOffset + a.Duration); }
    }

    public class AlphaAnimation : Animation
    {
        public AlphaAnimation(float fromAlpha, float toAlpha) { FromAlpha = fromAlpha; ToAlpha = toAlpha; }
        public float FromAlpha { get; }
        public float ToAlpha { get; }
    }

    public class TranslateAnimation : Animation
    {
        /// <summary>
        /// All arguments are ignored in these constructors, and in those of ScaleAnimation and
        /// RotateAnimation.
        /// </summary>
        public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta) { }
        public TranslateAnimation(Dimension fromXType, float fromXValue, Dimension toXType, float toXValue, Dimension fromYType, float fromYValue, Dimension toYType, float toYValue) { }
    }

    public class ScaleAnimation : Animation
    {
        public ScaleAnimation(float fromX, float toX, float fromY, float toY) { }
        public ScaleAnimation(float fromX, float toX, float fromY, float toY, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
    }

    public class RotateAnimation : Animation
    {
        public RotateAnimation(float fromDegrees, float toDegrees) { }
        public RotateAnimation(float fromDegrees, float toDegrees, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
    }

    public enum Dimension { Absolute = 0, RelativeToSelf = 1, RelativeToParent = 2 }

    public class LinearInterpolator : Java.Lang.Object, IInterpolator { public float GetInterpolation(float input) => input; }
    public class AccelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        readonly float factor = 1f;
        public AccelerateInterpolator() { }
        public AccelerateInterpolator(float factor) { this.factor = factor; }
        public float GetInterpolation(float input) => (float)Math.Pow(input, 2 * factor);
    }
    /// <summary>
    /// The factor is ignored in this stub; Android raises (1 - input) to the power 2*factor.
    /// </summary>
    public class DecelerateInterpolator : Java.Lang.Object, IInterpolator { public DecelerateInterpolator() { } public DecelerateInterpolator(float factor) { } public float GetInterpolation(float input) => 1 - (1 - input) * (1 - input); }
    public class AccelerateDecelerateInterpolator : Java.Lang.Object, IInterpolator { public float GetInterpolation(float input) => (float)(Math.Cos((input + 1) * Math.PI) / 2 + 0.5); }
    /// <summary>
    /// Returns its input unchanged, as BounceInterpolator does below, unlike Android's overshoot
    /// and bounce curves.
    /// </summary>
    public class OvershootInterpolator : Java.Lang.Object, IInterpolator { public OvershootInterpolator() { } public OvershootInterpolator(float tension) { } public float GetInterpolation(float input) => input; }
    public class CycleInterpolator : Java.Lang.Object, IInterpolator
    {
        readonly float cycles;
        public CycleInterpolator(float cycles) { this.cycles = cycles; }
        public float GetInterpolation(float input) => (float)Math.Sin(2 * cycles * Math.PI * input);
    }
    public class BounceInterpolator : Java.Lang.Object, IInterpolator { public float GetInterpolation(float input) => input; }

    public static class AnimationUtils
    {
        /// <summary>An animation from Resources/anim/&lt;name&gt;.xml, with its duration and offset read from the XML.</summary>
        public static Animation LoadAnimation(Context context, int id)
        {
            // Always a plain Animation carrying only timing and fillAfter, not the alpha,
            // translate or set type that Android would build from the XML.
            var animation = new Animation();
            var stream = ResourceTable.Open(id, out _);
            if (stream == null) return animation;
            using (stream)
            {
                var root = XDocument.Load(stream).Root;
                long max = 0;
                foreach (var e in root.DescendantsAndSelf())
                {
                    long.TryParse(ResourceTable.Resolve((string)e.Attribute(XName.Get("duration", "http://schemas.android.com/apk/res/android"))), NumberStyles.Integer, CultureInfo.InvariantCulture, out var d);
                    long.TryParse(ResourceTable.Resolve((string)e.Attribute(XName.Get("startOffset", "http://schemas.android.com/apk/res/android"))), NumberStyles.Integer, CultureInfo.InvariantCulture, out var o);
                    max = Math.Max(max, d + o);
                }
                animation.Duration = max;
                animation.FillAfter = (string)root.Attribute(XName.Get("fillAfter", "http://schemas.android.com/apk/res/android")) == "true";
            }
            return animation;
        }
        public static long CurrentAnimationTimeMillis() => Looper.UptimeMillis;
    }
}

namespace Android.Animation
{
    public interface ITimeInterpolator : IJavaObject { float GetInterpolation(float input); }

    public abstract partial class Animator : Java.Lang.Object
    {
        public interface IAnimatorListener : IJavaObject
        {
            void OnAnimationStart(Animator animation);
            void OnAnimationEnd(Animator animation);
            void OnAnimationCancel(Animator animation);
            void OnAnimationRepeat(Animator animation);
        }
    }

    public class LayoutTransition : Java.Lang.Object
    {
        public void EnableTransitionType(LayoutTransitionType transitionType) { }
        public void DisableTransitionType(LayoutTransitionType transitionType) { }
        public void SetDuration(long duration) { }
    }

    public enum LayoutTransitionType { ChangeAppearing = 0, ChangeDisappearing = 1, Appearing = 2, Disappearing = 3, Changing = 4 }
}
