/*
 * Root view model with no state or behaviour of its own; its empty constructor adds nothing to
 * MvxViewModel.
 */
using Gandalf.Managers.StartupManager;
using Microsoft.Maui.Storage;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using CyveZo.App.Common.Firework;
using CyveZo.App.Common.Logging;
using CyveZo.App.Tracking;

namespace Gandalf.ViewModels
{
    public class DefaultRootViewModel : MvxViewModel
    {
        public DefaultRootViewModel()
        {

        }
    }
}
