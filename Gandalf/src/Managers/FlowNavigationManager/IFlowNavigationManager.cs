/*
 * Declares navigation parameters naming a view-model type, back-button state and a settable
 * payload, plus an unload hook for view models.
 */
using System;

namespace Gandalf.Managers.FlowNavigationManager
{
    public interface IFlowNavigationParameters
    {
        Type ViewModelType { get; }
        bool BackButtonIsEnabled { get; }
        object Parameter { get; set; }
    }

    public interface IFlowNavigationViewModel
    {
        void WillUnload();
    }
}
