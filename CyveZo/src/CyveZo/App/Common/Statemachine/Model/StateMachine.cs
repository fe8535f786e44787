using System;
using System.Collections.Generic;
using System.Linq;
using CyveZo.App.Common.Logging;

namespace CyveZo.App.Common.Statemachine.Model
{
    /// <summary>
    /// A hierarchical state machine. It is built once (states, pseudo states, transitions) and
    /// then runs instances: Initialise starts one at the machine's initial pseudo state, and each
    /// Evaluate hands it an event. An event is handled run-to-completion: an event evaluated while
    /// a step runs (for example from an entry action) waits and is handled right after it.
    /// </summary>
    public class StateMachine<T> where T : StateMachineInstance<T>
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger(typeof(StateMachine<T>));

        private readonly List<Vertex<T>> _top = new List<Vertex<T>>();

        public StateMachine(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public State<T> CreateState(string name)
        {
            var state = new State<T>(name, null, this);
            _top.Add(state);
            return state;
        }

        public PseudoState<T> CreatePseudoState(string name, PseudoStateKind kind)
        {
            var state = new PseudoState<T>(name, kind, null, this);
            _top.Add(state);
            return state;
        }

        /// <summary>
        /// Binds the instance to this machine; with start, enters it through the initial pseudo
        /// state.
        /// </summary>
        public void Initialise(T instance, bool start)
        {
            if (instance == null)
                throw new ArgumentNullException(nameof(instance));

            var config = instance.Configuration;
            lock (config.Sync)
            {
                config.Machine = this;
                config.ActiveStates.Clear();
                config.IsFinished = false;
                config.IsStarted = false;
                config.Pending.Clear();
            }

            if (start)
                Start(instance);
        }

        /// <summary>
        /// Hands the instance an event. Returns whether a transition was taken; an event that
        /// has to wait behind a running step reports false. The deferred flag marks calls made
        /// from within the machine's own actions, which always wait for the running step.
        /// </summary>
        public bool Evaluate(T instance, object evt, bool deferred = false)
        {
            var config = instance.Configuration;
            lock (config.Sync)
            {
                if (config.Busy)
                {
                    config.Pending.Enqueue(evt);
                    return false;
                }
                config.Busy = true;
            }

            bool taken;
            try
            {
                taken = Step(instance, evt);
                while (true)
                {
                    object next;
                    lock (config.Sync)
                    {
                        if (config.Pending.Count == 0)
                        {
                            config.Busy = false;
                            break;
                        }
                        next = config.Pending.Dequeue();
                    }
                    Step(instance, next);
                }
            }
            catch
            {
                lock (config.Sync)
                {
                    config.Busy = false;
                    config.Pending.Clear();
                }
                throw;
            }

            return taken;
        }

        private void Start(T instance)
        {
            var initial = _top.OfType<PseudoState<T>>().FirstOrDefault(p => p.Kind == PseudoStateKind.Initial)
                ?? throw new InvalidOperationException("State machine " + Name + " has no initial pseudo state");

            var config = instance.Configuration;
            lock (config.Sync)
            {
                config.Busy = true;
                config.IsStarted = true;
            }

            try
            {
                EnterCompletion(instance, initial);
                lock (config.Sync)
                {
                    config.Busy = false;
                }
            }
            catch
            {
                lock (config.Sync)
                {
                    config.Busy = false;
                }
                throw;
            }

            // Events evaluated by entry actions during the start are handled now.
            object next;
            lock (config.Sync)
            {
                next = config.Pending.Count > 0 ? config.Pending.Dequeue() : null;
            }
            if (next != null)
                Evaluate(instance, next);
        }

        private bool Step(T instance, object evt)
        {
            var config = instance.Configuration;
            if (!config.IsStarted || config.IsFinished)
            {
                Logger.Trace("{0}: event {1} ignored, the instance is not running", Name, evt);
                return false;
            }

            // The innermost active state is asked first, then its parents.
            for (int i = config.ActiveStates.Count - 1; i >= 0; i--)
            {
                var transition = config.ActiveStates[i].Outgoing.FirstOrDefault(t => t.Accepts(evt, instance));
                if (transition != null)
                {
                    Logger.Trace("{0}: {1} --{2}--> {3}", Name, transition.Source.Name, evt, transition.Target.Name);
                    Fire(instance, transition);
                    return true;
                }
            }

            Logger.Trace("{0}: event {1} not handled in {2}", Name, evt, config.Leaf?.Name);
            return false;
        }

        private void Fire(T instance, Transition<T> transition)
        {
            var config = instance.Configuration;
            var targetPath = transition.Target.PathFromTop();

            // The states to keep are those shared by the active path and the target's path; an
            // external transition from a state to itself or into it leaves and re-enters it.
            int keep = 0;
            while (keep < config.ActiveStates.Count && keep < targetPath.Count && config.ActiveStates[keep] == targetPath[keep])
                keep++;
            if (transition.Kind == TransitionKind.External && transition.Source is State<T> source)
            {
                int sourceIndex = config.ActiveStates.IndexOf(source);
                if (sourceIndex >= 0 && sourceIndex < keep)
                    keep = sourceIndex;
            }
            if (keep == targetPath.Count && transition.Target is State<T>)
                keep--;

            ExitTo(instance, keep);
            transition.RunEffect(instance);

            for (int i = keep; i < targetPath.Count - 1; i++)
                Enter(instance, (State<T>)targetPath[i]);

            EnterCompletion(instance, transition.Target);
        }

        /// <summary>
        /// Enters the vertex (its parents are active) and follows what comes after it: the
        /// initial pseudo state of a composite state, a completion transition, or the end.
        /// </summary>
        private void EnterCompletion(T instance, Vertex<T> vertex)
        {
            var config = instance.Configuration;

            if (vertex is PseudoState<T> pseudo)
            {
                switch (pseudo.Kind)
                {
                    case PseudoStateKind.Initial:
                        var start = pseudo.Outgoing.FirstOrDefault(t => t.IsCompletion)
                            ?? throw new InvalidOperationException("Initial pseudo state " + pseudo + " has no transition");
                        start.RunEffect(instance);
                        var path = start.Target.PathFromTop();
                        for (int i = config.ActiveStates.Count; i < path.Count - 1; i++)
                            Enter(instance, (State<T>)path[i]);
                        EnterCompletion(instance, start.Target);
                        return;
                    case PseudoStateKind.Terminate:
                        config.ActiveStates.Clear();
                        config.IsFinished = true;
                        Logger.Trace("{0}: terminated", Name);
                        return;
                    default:
                        ExitTo(instance, 0);
                        config.IsFinished = true;
                        Logger.Trace("{0}: finished", Name);
                        return;
                }
            }

            var state = (State<T>)vertex;
            Enter(instance, state);

            var initial = state.Children.OfType<PseudoState<T>>().FirstOrDefault(p => p.Kind == PseudoStateKind.Initial);
            if (initial != null)
            {
                EnterCompletion(instance, initial);
                return;
            }

            var completion = state.Outgoing.FirstOrDefault(t => t.IsCompletion);
            if (completion != null)
                Fire(instance, completion);
        }

        private void Enter(T instance, State<T> state)
        {
            instance.Configuration.ActiveStates.Add(state);
            state.RunEntry(instance);
        }

        private void ExitTo(T instance, int keep)
        {
            var active = instance.Configuration.ActiveStates;
            while (active.Count > keep)
            {
                var state = active[active.Count - 1];
                state.RunExit(instance);
                active.RemoveAt(active.Count - 1);
            }
        }
    }
}
