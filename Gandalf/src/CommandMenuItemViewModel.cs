/*
 * Plain menu item with a command, which MenuViewModel runs when CanExecute(null) allows and before
 * it navigates to the optional destination.
 */
using System;
using System.Windows.Input;

#pragma warning disable CS1591

namespace Gandalf
{
    public class CommandMenuItemViewModel : MenuItemViewModel, ICommandMenuItem
    {
        public ICommand Command { get; }

        public CommandMenuItemViewModel(ICommand command, Type destinationViewModelType = null,
                                        object parameterValues = null) : base(destinationViewModelType, parameterValues)
        {
            Command = command;
        }
    }
}
