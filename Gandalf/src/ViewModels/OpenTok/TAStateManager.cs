/*
 * A navigation state manager keyed by Guid that holds TAInitArguments and adds no members of its
 * own.
 */
using Gandalf.Classes;
using System;

namespace Gandalf.ViewModels.OpenTok
{
    public class TAStateManager : NavigationStateManager<Guid, TAInitArguments>
    {
    }
}
