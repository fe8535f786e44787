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

    void EnterEntryFlow();

    void ExitEntryFlow();
}
