/*
 * Navigation argument for help pages keyed by a Guid, plus a state manager that stores them by
 * that key.
 */
using System;
using Gandalf.Classes;

namespace Gandalf.ViewModels.Help
{
    public class HelpViewModelInitArguments : INavigationStateManagerItem<Guid>
	{
		public Guid Id { get; set; }
		public HelpGroupsViewModel HelpGroup { get; set; }
	}

    public class HelpViewModelStateManager : NavigationStateManager<Guid, HelpViewModelInitArguments>
    {
    }
}
