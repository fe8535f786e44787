/*
 * Badge menu item that carries a command, which MenuViewModel runs when CanExecute(null) allows,
 * before any navigation to the optional destination with its parameters.
 */
using System;
using System.Windows.Input;

#pragma warning disable CS1591

namespace Gandalf
{
    public class CommandMenuItemBadgeViewModel : MenuItemBadgeViewModel, ICommandMenuItem
    {
        public ICommand Command { get; }

        public CommandMenuItemBadgeViewModel(ICommand command, Type destinationViewModelType = null,
                                             object parameterValues = null) : base(destinationViewModelType,
                                                 parameterValues)
        {
            Command = command;
        }
    }
}
