/*
 * Event data for the connection events of HearingSystemManager: the hearing system concerned, its
 * connection state at the moment the event is raised, and whether it is the model's live system.
 */
using System;
using CyveZo.App.Model;

namespace Gandalf.Managers.HearingSystemManager
{
    public class HearingSystemEventArgs : EventArgs
    {
        public readonly bool IsLiveSystem;
        public readonly IHearingSystem HearingSystem;
        public readonly HearingSystemConnectedState ConnectedState;

        public HearingSystemEventArgs(IHearingSystem hearingSystem, HearingSystemConnectedState connectedState, bool isLiveSystem)
        {
            IsLiveSystem = isLiveSystem;
            HearingSystem = hearingSystem;
            ConnectedState = connectedState;
        }
    }
}
