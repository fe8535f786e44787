// Stand-in for AndroidX: androidx.lifecycle (Lifecycle, its states and events, observers, ProcessLifecycleOwner).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Runtime;

namespace AndroidX.Lifecycle
{
    public interface ILifecycleOwner : IJavaObject
    {
        Lifecycle Lifecycle { get; }
    }

    /// <summary>Marker for observers whose methods carry [Lifecycle.Event.OnXxx] attributes.</summary>
    public interface ILifecycleObserver : IJavaObject
    {
    }

    [Register("androidx/lifecycle/Lifecycle")]
    public abstract class Lifecycle : Java.Lang.Object
    {
        public abstract State CurrentState { get; }
        public abstract void AddObserver(ILifecycleObserver observer);
        public abstract void RemoveObserver(ILifecycleObserver observer);

        public sealed class State : Java.Lang.Object, IComparable<State>
        {
            public static readonly State Destroyed = new State(0, "DESTROYED");
            public static readonly State Initialized = new State(1, "INITIALIZED");
            public static readonly State Created = new State(2, "CREATED");
            public static readonly State Started = new State(3, "STARTED");
            public static readonly State Resumed = new State(4, "RESUMED");

            readonly string name;
            State(int ordinal, string name) { Ordinal = ordinal; this.name = name; }

            public int Ordinal { get; }
            public bool IsAtLeast(State state) => Ordinal >= state.Ordinal;
            public int CompareTo(State other) => Ordinal.CompareTo(other.Ordinal);
            public override string ToString() => name;
        }

        public sealed class Event : Java.Lang.Object
        {
            public static readonly Event OnCreateEvent = new Event("ON_CREATE", State.Created);
            public static readonly Event OnStartEvent = new Event("ON_START", State.Started);
            public static readonly Event OnResumeEvent = new Event("ON_RESUME", State.Resumed);
            public static readonly Event OnPauseEvent = new Event("ON_PAUSE", State.Started);
            public static readonly Event OnStopEvent = new Event("ON_STOP", State.Created);
            public static readonly Event OnDestroyEvent = new Event("ON_DESTROY", State.Destroyed);
            public static readonly Event OnAnyEvent = new Event("ON_ANY", null);


            readonly string name;
            Event(string name, State target) { this.name = name; TargetState = target; }

            public State TargetState { get; }
            public override string ToString() => name;

            /// <summary>Marks an observer method called on this event.</summary>
            public abstract class LifecycleEventAttribute : Attribute
            {
                internal abstract Event Event { get; }
            }

            [AttributeUsage(AttributeTargets.Method)] public sealed class OnCreateAttribute : LifecycleEventAttribute { internal override Event Event => OnCreateEvent; }
            [AttributeUsage(AttributeTargets.Method)] public sealed class OnStartAttribute : LifecycleEventAttribute { internal override Event Event => OnStartEvent; }
            [AttributeUsage(AttributeTargets.Method)] public sealed class OnResumeAttribute : LifecycleEventAttribute { internal override Event Event => OnResumeEvent; }
            [AttributeUsage(AttributeTargets.Method)] public sealed class OnPauseAttribute : LifecycleEventAttribute { internal override Event Event => OnPauseEvent; }
            [AttributeUsage(AttributeTargets.Method)] public sealed class OnStopAttribute : LifecycleEventAttribute { internal override Event Event => OnStopEvent; }
            [AttributeUsage(AttributeTargets.Method)] public sealed class OnDestroyAttribute : LifecycleEventAttribute { internal override Event Event => OnDestroyEvent; }
            [AttributeUsage(AttributeTargets.Method)] public sealed class OnAnyAttribute : LifecycleEventAttribute { internal override Event Event => OnAnyEvent; }
        }
    }

    /// <summary>A lifecycle whose state is moved by its owner; observers get each event.</summary>
    [Register("androidx/lifecycle/LifecycleRegistry")]
    public class LifecycleRegistry : Lifecycle
    {
        readonly ILifecycleOwner owner;
        readonly List<ILifecycleObserver> observers = new List<ILifecycleObserver>();
        State state = State.Initialized;

        public LifecycleRegistry(ILifecycleOwner provider) { owner = provider; }

        public override State CurrentState => state;

        public override void AddObserver(ILifecycleObserver observer)
        {
            if (observer == null || observers.Contains(observer))
            {
                return;
            }
            observers.Add(observer);
            // A new observer is brought up to the current state.
            foreach (var e in new[] { Event.OnCreateEvent, Event.OnStartEvent, Event.OnResumeEvent })
            {
                if (state.IsAtLeast(e.TargetState) && state != State.Destroyed)
                {
                    Notify(observer, e);
                }
            }
        }

        public override void RemoveObserver(ILifecycleObserver observer) => observers.Remove(observer);

        public void HandleLifecycleEvent(Event e)
        {
            // The state jumps straight to the target and all observers get this one event, even
            // when the state does not change, and OnAnyEvent leaves the state as it was. The
            // library's registry skips dispatch when already at the target, sends each step in
            // between (Initialized to Resumed reaches observers as create, start, resume), and
            // rejects ON_ANY here.
            state = e.TargetState ?? state;
            foreach (var observer in observers.ToList())
            {
                Notify(observer, e);
            }
        }

        void Notify(ILifecycleObserver observer, Event e)
        {
            foreach (var method in observer.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                foreach (var attribute in method.GetCustomAttributes<Event.LifecycleEventAttribute>(true))
                {
                    if (attribute.Event != e && attribute.Event != Event.OnAnyEvent)
                    {
                        continue;
                    }
                    var parameters = method.GetParameters();
                    var args = parameters.Length switch
                    {
                        0 => Array.Empty<object>(),
                        1 => new object[] { owner },
                        _ => new object[] { owner, e },
                    };
                    method.Invoke(observer, args);
                }
            }
        }
    }

    /// <summary>The lifecycle of the whole process: started while any activity is started, resumed while any is resumed.</summary>
    [Register("androidx/lifecycle/ProcessLifecycleOwner")]
    public sealed class ProcessLifecycleOwner : Java.Lang.Object, ILifecycleOwner
    {
        static readonly ProcessLifecycleOwner instance = new ProcessLifecycleOwner();
        readonly LifecycleRegistry registry;
        int started;
        int resumed;

        ProcessLifecycleOwner()
        {
            registry = new LifecycleRegistry(this);
            registry.HandleLifecycleEvent(Lifecycle.Event.OnCreateEvent);
        }

        public static ILifecycleOwner Get() => instance;

        public Lifecycle Lifecycle => registry;

        internal static void ActivityStarted()
        {
            if (instance.started++ == 0)
            {
                instance.registry.HandleLifecycleEvent(Lifecycle.Event.OnStartEvent);
            }
        }

        internal static void ActivityResumed()
        {
            if (instance.resumed++ == 0)
            {
                instance.registry.HandleLifecycleEvent(Lifecycle.Event.OnResumeEvent);
            }
        }

        internal static void ActivityPaused()
        {
            // Pause, like stop below, is sent as soon as the count reaches zero; the library's
            // ProcessLifecycleOwner delays both briefly so that an activity being recreated does
            // not trigger them.
            if (instance.resumed > 0 && --instance.resumed == 0)
            {
                instance.registry.HandleLifecycleEvent(Lifecycle.Event.OnPauseEvent);
            }
        }

        internal static void ActivityStopped()
        {
            if (instance.started > 0 && --instance.started == 0)
            {
                instance.registry.HandleLifecycleEvent(Lifecycle.Event.OnStopEvent);
            }
        }
    }
}
