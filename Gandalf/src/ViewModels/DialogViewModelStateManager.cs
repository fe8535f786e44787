/*
 * Guid-keyed store of dialog arguments, resolved by DialogViewModel as an IoC singleton.
 */
using System;
using CyveZo.App.Common.Firework;

namespace Gandalf.ViewModels
{
    public class DialogViewModelStateManager : Classes.NavigationStateManager<Guid, DialogViewModelInitArguments>
    {
    }
}
