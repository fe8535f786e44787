/*
 * Abstract string-parameter MvvmCross view model base; subclasses must implement Cleanup and
 * TearDown.
 */
using MvvmCross.ViewModels;

namespace Gandalf.StateMachine
{
    public abstract class StateMachineViewModel : MvxViewModel<string>
    {
        public abstract void Cleanup();
        public abstract void TearDown();

        protected virtual void OnInit()
        {
        }
    }
}
