using System.Collections.Generic;
using CyveZo.App.Common.Statemachine.Model;

namespace CyveZo.App.Common.Statemachine.Runtime
{
    /// <summary>
    /// The run-time side of one state machine instance: its active states (outermost first),
    /// whether it has finished, and the events waiting while a step runs.
    /// </summary>
    public class ActiveConfiguration<T> where T : StateMachineInstance<T>
    {
        internal readonly object Sync = new object();
        internal readonly Queue<object> Pending = new Queue<object>();
        internal bool Busy;

        public StateMachine<T> Machine { get; internal set; }

        /// <summary>
        /// The active states, outermost first; empty before the start and after the end.
        /// </summary>
        public List<State<T>> ActiveStates { get; } = new List<State<T>>();

        public State<T> Leaf => ActiveStates.Count > 0 ? ActiveStates[ActiveStates.Count - 1] : null;

        public bool IsStarted { get; internal set; }

        public bool IsFinished { get; internal set; }
    }
}
