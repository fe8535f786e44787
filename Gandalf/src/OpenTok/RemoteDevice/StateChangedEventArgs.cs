/*
 * Event data holding the remote fitting flow state machine's current state; the setter is private,
 * so receivers cannot alter it.
 */
using System;

namespace Gandalf.OpenTok.RemoteDevice
{
    public class StateChangedEventArgs : EventArgs
    {
        public RemoteFittingFlowStateMachine.RemoteFittingFlowState CurrentState { get; private set; }
        public StateChangedEventArgs(RemoteFittingFlowStateMachine.RemoteFittingFlowState currentState)
        {
            CurrentState = currentState;
        }
    }
}
