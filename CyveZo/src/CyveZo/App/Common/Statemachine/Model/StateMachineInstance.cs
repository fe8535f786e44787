using CyveZo.App.Common.Statemachine.Runtime;

namespace CyveZo.App.Common.Statemachine.Model
{
    /// <summary>
    /// An object run by a state machine: the machine's actions, guards and effects are called on
    /// it, and it keeps which states it is in.
    /// </summary>
    public abstract class StateMachineInstance<T> where T : StateMachineInstance<T>
    {
        public ActiveConfiguration<T> Configuration { get; } = new ActiveConfiguration<T>();

        /// <summary>
        /// The innermost active state; null before the start and after the end.
        /// </summary>
        public State<T> CurrentState => Configuration.Leaf;

        public bool IsFinished => Configuration.IsFinished;

        public bool IsInState(string name) => Configuration.ActiveStates.Exists(s => s.Name == name);
    }
}
