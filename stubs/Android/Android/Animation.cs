// Stand-in for Android: Android.Animation property animators (no frames: an animator reports its start value, runs on the main loop for its duration, then sets and reports its end value).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.OS;
using Android.Runtime;

namespace Android.Animation
{
    public abstract partial class Animator
    {
        readonly List<IAnimatorListener> listeners = new List<IAnimatorListener>();
        protected readonly Handler handler = new Handler(Looper.MainLooper);
        protected Animator() { }
        protected Animator(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual long Duration { get; set; } = 300;
        public virtual long StartDelay { get; set; }
        public virtual ITimeInterpolator Interpolator { get; set; }
        public virtual Animator SetDuration(long duration) { Duration = duration; return this; }
        public virtual void SetInterpolator(ITimeInterpolator value) => Interpolator = value;
        public virtual void SetTarget(Java.Lang.Object target) { }
        public bool IsRunning { get; protected set; }
        public bool IsStarted { get; protected set; }
        public IList<IAnimatorListener> Listeners => listeners;
        public void AddListener(IAnimatorListener listener) => listeners.Add(listener);
        public void RemoveListener(IAnimatorListener listener) => listeners.Remove(listener);
        public void RemoveAllListeners() => listeners.Clear();

        public event EventHandler AnimationStart;
        public event EventHandler AnimationEnd;
        public event EventHandler AnimationCancel;
        public event EventHandler AnimationRepeat;

        protected void NotifyStart() { foreach (var l in listeners.ToArray()) l.OnAnimationStart(this); AnimationStart?.Invoke(this, EventArgs.Empty); }
        protected void NotifyEnd() { foreach (var l in listeners.ToArray()) l.OnAnimationEnd(this); AnimationEnd?.Invoke(this, EventArgs.Empty); }
        protected void NotifyCancel() { foreach (var l in listeners.ToArray()) l.OnAnimationCancel(this); AnimationCancel?.Invoke(this, EventArgs.Empty); }
        protected void NotifyRepeat() { foreach (var l in listeners.ToArray()) l.OnAnimationRepeat(this); AnimationRepeat?.Invoke(this, EventArgs.Empty); }

        public abstract void Start();
        public virtual void Cancel()
        {
            if (!IsStarted) return;
            handler.RemoveCallbacksAndMessages(null);
            IsRunning = IsStarted = false;
            NotifyCancel();
            NotifyEnd();
        }
        /// <summary>
        /// Ending an animator that has not been started does nothing here. On Android,
        /// ValueAnimator.end() then starts it, sets the end value and notifies both start and end
        /// listeners.
        /// </summary>
        public virtual void End()
        {
            if (!IsStarted) return;
            handler.RemoveCallbacksAndMessages(null);
            Finish();
        }
        internal abstract void Finish();
        /// <summary>
        /// Pause and Resume do nothing in this stub. On Android, pause holds a running animation at
        /// its current point until resume is called.
        /// </summary>
        public virtual void Pause() { }
        public virtual void Resume() { }
    }

    public class AnimatorListenerAdapter : Java.Lang.Object, Animator.IAnimatorListener
    {
        public virtual void OnAnimationStart(Animator animation) { }
        public virtual void OnAnimationEnd(Animator animation) { }
        public virtual void OnAnimationCancel(Animator animation) { }
        public virtual void OnAnimationRepeat(Animator animation) { }
    }

    public enum ValueAnimatorRepeatMode { Restart = 1, Reverse = 2 }

    public class ValueAnimator : Animator
    {
        public const int Infinite = -1;

        public interface IAnimatorUpdateListener : IJavaObject { void OnAnimationUpdate(ValueAnimator animation); }

        public class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation) { Animation = animation; }
            public ValueAnimator Animation { get; }
        }

        readonly List<IAnimatorUpdateListener> updateListeners = new List<IAnimatorUpdateListener>();
        internal object[] values = new object[0];
        int cycle;

        public ValueAnimator() { }
        protected ValueAnimator(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public static ValueAnimator OfFloat(params float[] values) { var a = new ValueAnimator(); a.SetFloatValues(values); return a; }
        public static ValueAnimator OfInt(params int[] values) { var a = new ValueAnimator(); a.SetIntValues(values); return a; }
        public static ValueAnimator OfArgb(params int[] values) => OfInt(values);
        /// <summary>
        /// The evaluator is ignored here. On Android, OfObject uses it to compute each frame's
        /// value between the given objects.
        /// </summary>
        public static ValueAnimator OfObject(ITypeEvaluator evaluator, params Java.Lang.Object[] values) { var a = new ValueAnimator(); a.values = values.Cast<object>().ToArray(); return a; }

        public virtual void SetFloatValues(params float[] values) => this.values = values.Cast<object>().ToArray();
        public virtual void SetIntValues(params int[] values) => this.values = values.Cast<object>().ToArray();
        public int RepeatCount { get; set; }
        public ValueAnimatorRepeatMode RepeatMode { get; set; } = ValueAnimatorRepeatMode.Restart;
        public float AnimatedFraction { get; private set; }
        object current;
        public Java.Lang.Object AnimatedValue => current switch { float f => f, int i => i, Java.Lang.Object o => o, _ => null };
        /// <summary>
        /// The property name is ignored and the single animated value is returned. On Android, the
        /// value of the PropertyValuesHolder with that name is returned, or null if none has it.
        /// </summary>
        public Java.Lang.Object GetAnimatedValue(string propertyName) => AnimatedValue;
        /// <summary>
        /// Setting CurrentPlayTime only stores the number here. On Android, it moves the animation
        /// to that point in time.
        /// </summary>
        public long CurrentPlayTime { get; set; }
        public new ValueAnimator SetDuration(long duration) { Duration = duration; return this; }

        public event EventHandler<AnimatorUpdateEventArgs> Update;
        public void AddUpdateListener(IAnimatorUpdateListener listener) => updateListeners.Add(listener);
        public void RemoveAllUpdateListeners() => updateListeners.Clear();

        protected virtual void Apply(object value) { }

        void Set(float fraction)
        {
            AnimatedFraction = fraction;
            if (values.Length > 0)
            {
                bool reverse = RepeatMode == ValueAnimatorRepeatMode.Reverse && cycle % 2 == 1;
                // Only the first and last values are ever used, and the Interpolator plays no
                // part. On Android, the animator passes through every value in the list, timed by
                // its interpolator.
                current = (fraction >= 1f) != reverse ? values[values.Length - 1] : values[0];
            }
            Apply(current);
            foreach (var l in updateListeners.ToArray()) l.OnAnimationUpdate(this);
            Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
        }

        public override void Start()
        {
            if (IsStarted) Cancel();
            IsStarted = true;
            cycle = 0;
            handler.PostDelayed(() =>
            {
                IsRunning = true;
                NotifyStart();
                Set(0f);
                RunCycle();
            }, StartDelay);
        }

        void RunCycle() => handler.PostDelayed(() =>
        {
            Set(1f);
            if (RepeatCount == Infinite || cycle < RepeatCount)
            {
                cycle++;
                NotifyRepeat();
                RunCycle();
                return;
            }
            Finish();
        }, Math.Max(RepeatCount == Infinite ? 16 : 0, Duration));

        internal override void Finish()
        {
            if (AnimatedFraction < 1f) Set(1f);
            IsRunning = IsStarted = false;
            NotifyEnd();
        }
    }

    public interface ITypeEvaluator : IJavaObject { Java.Lang.Object Evaluate(float fraction, Java.Lang.Object startValue, Java.Lang.Object endValue); }

    public class ArgbEvaluator : Java.Lang.Object, ITypeEvaluator
    {
        /// <summary>
        /// Jumps from start to end at fraction 1 instead of blending. Android's ArgbEvaluator mixes
        /// each colour channel for fractions between 0 and 1.
        /// </summary>
        public Java.Lang.Object Evaluate(float fraction, Java.Lang.Object startValue, Java.Lang.Object endValue) => fraction >= 1f ? endValue : startValue;
    }

    public class PropertyValuesHolder : Java.Lang.Object
    {
        PropertyValuesHolder(string name, object[] values) { PropertyName = name; Values = values; }
        public string PropertyName { get; }
        internal object[] Values { get; }
        public static PropertyValuesHolder OfFloat(string propertyName, params float[] values) => new PropertyValuesHolder(propertyName, values.Cast<object>().ToArray());
        public static PropertyValuesHolder OfInt(string propertyName, params int[] values) => new PropertyValuesHolder(propertyName, values.Cast<object>().ToArray());
    }

    public sealed class ObjectAnimator : ValueAnimator
    {
        PropertyValuesHolder[] holders = new PropertyValuesHolder[0];
        public Java.Lang.Object Target { get; private set; }
        public string PropertyName { get; set; }
        public override void SetTarget(Java.Lang.Object target) => Target = target;

        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values) { var a = new ObjectAnimator { Target = target, PropertyName = propertyName }; a.SetFloatValues(values); return a; }
        public static ObjectAnimator OfInt(Java.Lang.Object target, string propertyName, params int[] values) { var a = new ObjectAnimator { Target = target, PropertyName = propertyName }; a.SetIntValues(values); return a; }
        public static ObjectAnimator OfArgb(Java.Lang.Object target, string propertyName, params int[] values) => OfInt(target, propertyName, values);
        public static ObjectAnimator OfPropertyValuesHolder(Java.Lang.Object target, params PropertyValuesHolder[] values) => new ObjectAnimator { Target = target, holders = values };
        public new ObjectAnimator SetDuration(long duration) { Duration = duration; return this; }

        /// <summary>With one value, that is the end: the animation starts from the property's value now, read with its Java getter.</summary>
        public override void Start()
        {
            if (PropertyName != null && values.Length == 1 && GetProperty(PropertyName) is { } now) values = new[] { now, values[0] };
            base.Start();
        }

        object GetProperty(string name)
        {
            var pascal = char.ToUpperInvariant(name[0]) + name.Substring(1);
            var type = Target?.GetType();
            var exported = type?.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m =>
                m.GetParameters().Length == 0 && m.GetCustomAttribute<Java.Interop.ExportAttribute>() is { } export && (export.Name ?? m.Name) == "get" + pascal);
            return exported != null ? exported.Invoke(Target, null) : type?.GetProperty(pascal, BindingFlags.Public | BindingFlags.Instance)?.GetValue(Target);
        }

        protected override void Apply(object value)
        {
            if (PropertyName != null) SetProperty(PropertyName, value);
            foreach (var h in holders)
                if (h.Values.Length > 0) SetProperty(h.PropertyName, AnimatedFraction >= 1f ? h.Values[^1] : h.Values[0]);
        }

        /// <summary>
        /// Calls the target's Java setter of the property, as Android does: a method the target
        /// exports to Java under that name ([Export] "setValue" for "value"), else the binding's
        /// property ("alpha" -> Alpha) or its SetAlpha method.
        /// </summary>
        void SetProperty(string name, object value)
        {
            if (Target == null || value == null) return;
            var pascal = char.ToUpperInvariant(name[0]) + name.Substring(1);
            var type = Target.GetType();
            var javaSetter = "set" + pascal;
            var exported = type.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m =>
                m.GetParameters().Length == 1 && m.GetCustomAttribute<Java.Interop.ExportAttribute>() is { } export && (export.Name ?? m.Name) == javaSetter);
            if (exported != null) { exported.Invoke(Target, new[] { ConvertTo(value, exported.GetParameters()[0].ParameterType) }); return; }
            var prop = type.GetProperty(pascal, BindingFlags.Public | BindingFlags.Instance);
            if (prop != null && prop.CanWrite) { prop.SetValue(Target, ConvertTo(value, prop.PropertyType)); return; }
            var method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == "Set" + pascal && m.GetParameters().Length == 1);
            method?.Invoke(Target, new[] { ConvertTo(value, method.GetParameters()[0].ParameterType) });
        }

        static object ConvertTo(object value, Type type)
        {
            if (type == typeof(Android.Graphics.Color)) return new Android.Graphics.Color(Convert.ToInt32(value));
            if (type.IsPrimitive) return Convert.ChangeType(value, type);
            return value;
        }
    }

    public sealed class AnimatorSet : Animator
    {
        readonly List<Animator> together = new List<Animator>();
        readonly List<Animator> sequence = new List<Animator>();
        public AnimatorSet() { }
        public IList<Animator> ChildAnimations => together.Concat(sequence).ToList();
        public void PlayTogether(params Animator[] items) => together.AddRange(items);
        public void PlaySequentially(params Animator[] items) => sequence.AddRange(items);
        public Builder Play(Animator anim) { together.Add(anim); return new Builder(this, anim); }
        public new AnimatorSet SetDuration(long duration) { Duration = duration; durationSet = true; return this; }
        bool durationSet;

        public override void Start()
        {
            if (IsStarted) Cancel();
            IsStarted = IsRunning = true;
            handler.PostDelayed(() =>
            {
                NotifyStart();
                int pending = together.Count + (sequence.Count > 0 ? 1 : 0);
                if (pending == 0) { Finish(); return; }
                void Done() { if (--pending == 0 && IsStarted) Finish(); }
                foreach (var a in together) Run(a, Done);
                if (sequence.Count > 0) RunSequence(0, Done);
            }, StartDelay);
        }

        void Run(Animator a, Action done)
        {
            if (durationSet) a.Duration = Duration;
            var listener = new EndListener(done);
            a.AddListener(listener);
            a.Start();
        }
        void RunSequence(int index, Action done)
        {
            if (index >= sequence.Count) { done(); return; }
            Run(sequence[index], () => RunSequence(index + 1, done));
        }
        public override void Cancel() { foreach (var a in ChildAnimations) a.Cancel(); base.Cancel(); }
        internal override void Finish() { IsStarted = IsRunning = false; NotifyEnd(); }

        sealed class EndListener : AnimatorListenerAdapter
        {
            Action done;
            public EndListener(Action done) { this.done = done; }
            public override void OnAnimationEnd(Animator animation) { animation.RemoveListener(this); var d = done; done = null; d?.Invoke(); }
        }

        public sealed class Builder : Java.Lang.Object
        {
            readonly AnimatorSet set;
            readonly Animator anchor;
            internal Builder(AnimatorSet set, Animator anchor) { this.set = set; this.anchor = anchor; }
            public Builder With(Animator anim) { set.together.Add(anim); return this; }
            /// <summary>
            /// The animation passed to Before does not wait for the anchor, which stays in the
            /// played-together list. On Android, play(a).before(b) starts b only after a ends.
            /// </summary>
            public Builder Before(Animator anim) { set.together.Remove(anim); set.sequence.Add(anim); return this; }
            public Builder After(Animator anim) { set.together.Remove(anchor); set.sequence.Insert(0, anim); set.sequence.Add(anchor); return this; }
        }
    }
}
