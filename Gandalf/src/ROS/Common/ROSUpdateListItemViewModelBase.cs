/*
 * Gives list-item view models a details command that subclasses build in CreateShowDetailsCommand;
 * the Lazy defers that call until ShowDetailsCommand is first read, and JSON serialization skips
 * the command.
 */
using System;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Newtonsoft.Json;

namespace Gandalf.ROS.Common
{
    public abstract class ROSUpdateListItemViewModelBase : MvxViewModel
    {
        private Lazy<MvxCommand> _showDetailsCommandLazy;

        protected ROSUpdateListItemViewModelBase()
        {
            _showDetailsCommandLazy = new Lazy<MvxCommand>(CreateShowDetailsCommand);
        }

        [JsonIgnore]
        public MvxCommand ShowDetailsCommand => _showDetailsCommandLazy.Value;

        protected abstract MvxCommand CreateShowDetailsCommand();
    }
}
