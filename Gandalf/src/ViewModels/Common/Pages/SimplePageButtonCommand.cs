/*
 * Page button command built from two delegates: one decides whether the command can run for a
 * page, and the other runs it.
 */
using System;

namespace Gandalf.ViewModels.Common.Pages
{
    public class SimplePageButtonCommand : PageButtonCommand
    {
        private readonly Action<PageViewModelBase> _execute;
        private readonly Func<PageViewModelBase, bool> _canExecute;

        public  SimplePageButtonCommand(Action<PageViewModelBase> execute, Func<PageViewModelBase, bool> canExecute)
        {
            // Both delegates are required, and a null one throws at construction rather than at
            // first use.
            _execute = execute ?? throw new ArgumentNullException("execute");
            _canExecute = canExecute ?? throw new ArgumentNullException("canExecute");
        }

        protected override bool CanExecuteImpl(PageViewModelBase model)
        {
            return _canExecute(model);
        }

        protected override void ExecuteImpl(PageViewModelBase model)
        {
            _execute(model);
        }
    }
}
