/*
 * Models a hierarchical state machine. Vertex holds a name, its enclosing State, its machine and
 * the transitions leaving it; State adds entry and exit actions and child vertices, and
 * PseudoState adds a kind. Children are made only through a State's CreateState or
 * CreatePseudoState, which make that state their parent and give them the same machine. To adds a
 * transition and refuses targets that belong to another machine.
 */
using System;
using System.Collections.Generic;

namespace CyveZo.App.Common.Statemachine.Model
{
    /// <summary>
    /// A state or pseudo state of a machine, with its outgoing transitions.
    /// </summary>
    public abstract class Vertex<T> where T : StateMachineInstance<T>
    {
        private readonly List<Transition<T>> _outgoing = new List<Transition<T>>();

        protected Vertex(string name, State<T> parent, StateMachine<T> machine)
        {
            Name = name;
            Parent = parent;
            Machine = machine;
        }

        public string Name { get; }

        /// <summary>
        /// The composite state this one is in; null at the top of the machine.
        /// </summary>
        public State<T> Parent { get; }

        public StateMachine<T> Machine { get; }

        public IReadOnlyList<Transition<T>> Outgoing => _outgoing;

        /// <summary>
        /// Transitions are kept in creation order, and several to the same target are allowed; the
        /// kind defaults to external.
        /// </summary>
        public Transition<T> To(Vertex<T> target, TransitionKind kind = TransitionKind.External)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));
            if (target.Machine != Machine)
                throw new ArgumentException("The target belongs to another state machine", nameof(target));

            var transition = new Transition<T>(this, target, kind);
            _outgoing.Add(transition);
            return transition;
        }

        /// <summary>
        /// This vertex and its parents, outermost first.
        /// </summary>
        internal List<Vertex<T>> PathFromTop()
        {
            var path = new List<Vertex<T>>();
            // Each step inserts at the front, so for C inside B inside A the result is A, B, C.
            for (Vertex<T> v = this; v != null; v = v.Parent)
                path.Insert(0, v);
            return path;
        }

        public override string ToString() => Machine.Name + "." + Name;
    }

    public class PseudoState<T> : Vertex<T> where T : StateMachineInstance<T>
    {
        /// <summary>
        /// Internal constructor: outside this assembly, pseudo states come only from
        /// CreatePseudoState.
        /// </summary>
        internal PseudoState(string name, PseudoStateKind kind, State<T> parent, StateMachine<T> machine)
            : base(name, parent, machine)
        {
            Kind = kind;
        }

        public PseudoStateKind Kind { get; }
    }

    /// <summary>
    /// A state, possibly composite (holding states of its own). Entry and exit actions run on
    /// the instance as it enters and leaves the state.
    /// </summary>
    public class State<T> : Vertex<T> where T : StateMachineInstance<T>
    {
        private readonly List<Action<T>> _entry = new List<Action<T>>();
        private readonly List<Action<T>> _exit = new List<Action<T>>();
        private readonly List<Vertex<T>> _children = new List<Vertex<T>>();

        internal State(string name, State<T> parent, StateMachine<T> machine) : base(name, parent, machine)
        {
        }

        public IReadOnlyList<Vertex<T>> Children => _children;

        /// <summary>
        /// Returns the state so calls can be chained; a null action is refused at once.
        /// </summary>
        public State<T> Entry(Action<T> action)
        {
            _entry.Add(action ?? throw new ArgumentNullException(nameof(action)));
            return this;
        }

        public State<T> Exit(Action<T> action)
        {
            _exit.Add(action ?? throw new ArgumentNullException(nameof(action)));
            return this;
        }

        /// <summary>
        /// The new state joins this state's children; names are not checked for duplicates.
        /// </summary>
        public State<T> CreateState(string name)
        {
            var state = new State<T>(name, this, Machine);
            _children.Add(state);
            return state;
        }

        public PseudoState<T> CreatePseudoState(string name, PseudoStateKind kind)
        {
            var state = new PseudoState<T>(name, kind, this, Machine);
            _children.Add(state);
            return state;
        }

        /// <summary>
        /// Actions run in the order they were added; one that throws stops the ones after it.
        /// </summary>
        internal void RunEntry(T instance) => _entry.ForEach(a => a(instance));

        internal void RunExit(T instance) => _exit.ForEach(a => a(instance));
    }
}
