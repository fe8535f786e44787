/*
 * Forwards a boolean completion result to ViewModelCompletedWithResult subscribers; raising it
 * with no subscribers does nothing.
 */
using System;

namespace Gandalf.ViewModels
{
    public class ViewModelEvents : IViewModelEvents
    {
        public event EventHandler<bool> ViewModelCompletedWithResult;
        public void RaiseViewModelCompletedWithResult(object sender, bool result)
        {
            ViewModelCompletedWithResult?.Invoke(sender, result);
        }
    }
}
