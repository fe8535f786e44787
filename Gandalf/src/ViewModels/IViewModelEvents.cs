/*
 * Contract for an event carrying a bool result, plus a method that raises it on behalf of a given
 * sender.
 */
using System;

namespace Gandalf.ViewModels
{
    public interface IViewModelEvents
    {
        event EventHandler<bool> ViewModelCompletedWithResult;
        void RaiseViewModelCompletedWithResult(object sender, bool result);
    }
}
