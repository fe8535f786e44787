/*
 * Declares a three-level connection state and a manager contract with a settable timeout, the
 * current state, and events for hearing systems connecting, connected and disconnected.
 */
using System;

namespace Gandalf.Managers.HearingSystemManager
{
    public enum HearingSystemConnectedState
    {
        Disconnected,
        PartialConnected,
        FullConnected
    }

    public interface IHearingSystemManager
    {
        TimeSpan Timeout { get; set; }
        HearingSystemConnectedState ConnectedState { get; }
        event EventHandler<HearingSystemEventArgs> HearingSystemConnected;
        event EventHandler<HearingSystemEventArgs> HearingSystemConnecting;
        event EventHandler<HearingSystemEventArgs> HearingSystemDisconnected;
    }
}
