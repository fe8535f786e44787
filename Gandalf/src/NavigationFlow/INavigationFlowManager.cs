using Microsoft.Extensions.Logging;
using Gandalf.Logging;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using CyveZo.App.Common;
using CyveZo.App.Services;
using System;

namespace Gandalf.NavigationFlow
{
    /// <summary>
    /// Progress through a navigation flow; CurrentStep is null while no flow is active.
    /// </summary>
    public interface INavigationFlowManager
    {

        /// <summary>
        /// Number of steps in the current flow
        /// </summary>
        int NumberOfSteps { get; set; }

        /// <summary>
        /// Current step in the current flow, null when flow is not active
        /// </summary>
        int? CurrentStep { get; set; }

        /// <summary>
        /// Raised when CurrentStep changes.
        /// </summary>
        event EventHandler<CurrentStepEventArgs> CurrentStepChanged; 
    }
}
