/*
 * Tracks firmware update packages and installs. RFUPackageReceived sends a PackageReceived event
 * with the package type and app state. FirmwareUpdateInstalled sends FirmwareUpdateInstalled with
 * how the flow was left, the failure reason and the result, but only when a filter lets it
 * through.
 */
using System.Collections.Generic;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class RFUEvent : ActionEvent, IRFUEvent
    {
        public RFUEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }

        public void RFUPackageReceived(string receivedWhen, string type)
        {
            // receivedWhen is stored under AppState.
            var attributes = new Dictionary<string, string>
            {
                { "Type", type },
                { "AppState", receivedWhen },
            };

            EventTracker.Event(GandalfEventType.PackageReceived, attributes);
        }

        public void FirmwareUpdateInstalled(string leaveFrom, string result, string failReason = "NoFail")
        {
            var attributes = new Dictionary<string, string>
            {
                { "LeaveFlow", leaveFrom },
                { "FailReason", failReason },
                { "Result", result }
            };

            // The event is skipped only when leaveFrom is the empty string and failReason equals
            // AllChecksOK. With the default NoFail reason it is always sent, whatever leaveFrom
            // holds.
            if (leaveFrom != "" || failReason != "AllChecksOK")
            {
                EventTracker.Event(GandalfEventType.FirmwareUpdateInstalled, attributes);
            }
        }
    }
}
