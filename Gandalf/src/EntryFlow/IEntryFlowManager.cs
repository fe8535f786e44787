using System;

namespace Gandalf.EntryFlow;

public interface IEntryFlowManager
{
    event EventHandler DidEnterEntryFlow;

    event EventHandler DidExitEntryFlow;

    event EventHandler DidRestartEntryFlow;

    /// <summary>
    /// Pending, in-flow and completed are separate flags; one need not imply another.
    /// </summary>
    bool IsEntryFlowPending { get; }

    bool IsInEntryFlow { get; }

    bool IsEntryFlowCompleted { get; set; }

    /// <summary>
    /// True once the entry flow has passed the module (a flow manager type) that the pointer names.
    /// </summary>
    bool HasPassedModulePointer(Type module);

    /// <summary>
    /// Set while an entry flow step must not be left upwards.
    /// </summary>
    bool PreventUpwardNavigation { get; set; }

    void EnterEntryFlow();

    void ExitEntryFlow();
}
