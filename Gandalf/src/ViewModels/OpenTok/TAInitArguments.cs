/*
 * Pairs a Guid key with a view model so navigation state can be tracked by Id.
 */
using Gandalf.Classes;
using MvvmCross.ViewModels;
using System;

namespace Gandalf.ViewModels.OpenTok
{
    public class TAInitArguments : INavigationStateManagerItem<Guid>
    {
        public Guid Id { get; set; }
        public MvxViewModel ViewModel { get; set; }
    }
}
