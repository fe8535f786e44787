using Gandalf.Managers;
using CyveZo.App.Model;

namespace Gandalf.Managers
{
    /// <summary>
    /// A program manager which uses a statemachine to change hearing instrument programs
    /// </summary>
    public interface IProgramState
    {
        /// <summary>
        /// Executes current state and goes transits to next state  
        /// </summary>
        void TransitionToNextState(IProgramManager manager, HearingInstrumentSide side);
        /// <summary>
        /// Accepts the previous state object and execute the program change operation
        /// </summary>
        void Accept(IProgramState previousState);

        /// <summary>
        /// Reset the state machine
        /// </summary>
        void ResetStateMachine();
    }
}
