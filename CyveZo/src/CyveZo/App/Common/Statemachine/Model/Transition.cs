using System;

namespace CyveZo.App.Common.Statemachine.Model
{
    /// <summary>
    /// A transition from a source to a target. Without a When guard it is a completion
    /// transition, taken as soon as the source is reached; with guards it is taken for an
    /// evaluated event that one of them accepts.
    /// </summary>
    public class Transition<T> where T : StateMachineInstance<T>
    {
        private Func<object, T, bool> _guard;
        private Action<T> _effect;

        internal Transition(Vertex<T> source, Vertex<T> target, TransitionKind kind)
        {
            Source = source;
            Target = target;
            Kind = kind;
        }

        public Vertex<T> Source { get; }

        public Vertex<T> Target { get; }

        public TransitionKind Kind { get; }

        internal bool IsCompletion => _guard == null;

        /// <summary>
        /// Accepts events of type TArg that the condition holds for.
        /// </summary>
        public Transition<T> When<TArg>(Func<TArg, bool> condition)
        {
            return AddGuard((evt, instance) => evt is TArg arg && condition(arg));
        }

        public Transition<T> When<TArg>(Func<TArg, T, bool> condition)
        {
            return AddGuard((evt, instance) => evt is TArg arg && condition(arg, instance));
        }

        public Transition<T> When<TArg, TInstance>(Func<TArg, TInstance, bool> condition) where TInstance : T
        {
            return AddGuard((evt, instance) => evt is TArg arg && instance is TInstance typed && condition(arg, typed));
        }

        /// <summary>
        /// Runs when the transition is taken, after the states are left and before the target
        /// is entered.
        /// </summary>
        public Transition<T> Effect(Action<T> effect)
        {
            _effect += effect;
            return this;
        }

        internal bool Accepts(object evt, T instance) => _guard != null && _guard(evt, instance);

        internal void RunEffect(T instance) => _effect?.Invoke(instance);

        private Transition<T> AddGuard(Func<object, T, bool> guard)
        {
            var previous = _guard;
            _guard = previous == null ? guard : (evt, instance) => previous(evt, instance) || guard(evt, instance);
            return this;
        }
    }
}
