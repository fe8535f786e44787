namespace Gandalf.StateMachine
{
    /// <summary>
    /// A flow state machine: its current state, and the events that move it on.
    /// </summary>
    public interface IStateMachine<TState, TEvent>
    {
        TState CurrentState { get; }
        void OnEvent(TEvent evnt, StateMachineViewModel sourceModel);
    }
}
