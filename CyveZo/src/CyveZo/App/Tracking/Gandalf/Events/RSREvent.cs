/*
 * Tracks remote fitting and fine-tuning steps. One method reports when a fitting request finishes,
 * two report received packages, and one reports whether a fine-tuning was installed. Each builds a
 * fixed set of string attributes and sends it as a single event through EventTracker.
 */
using System.Collections.Generic;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class RSREvent : ActionEvent, IRSREvent
    {
        public RSREvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }

        /// <summary>
        /// summary defaults to N/A, so the Summary key is present on every call.
        /// </summary>
        public void FittingRequestFinished(string result, string leaveFrom, string summary = "N/A")
        {
            var attributes = new Dictionary<string, string>
            {
                { "Summary", summary },
                { "LeaveFlow", leaveFrom },
                { "Result", result }
            };

            EventTracker.Event(GandalfEventType.FittingRequestFinished, attributes);
        }

        /// <summary>
        /// Uses the same event type and keys as RSRPackageReceived and as
        /// RFUEvent.RFUPackageReceived. Identical arguments therefore yield identical records
        /// whichever of these methods is called.
        /// </summary>
        public void RFTPackageReceived(string receivedWhen, string type)
        {
            var attributes = new Dictionary<string, string>
            {
                { "Type", type },
                { "AppState", receivedWhen },
            };

            EventTracker.Event(GandalfEventType.PackageReceived, attributes);
        }

        /// <summary>
        /// receivedWhen is stored under AppState and type under Type.
        /// </summary>
        public void RSRPackageReceived(string receivedWhen, string type)
        {
            var attributes = new Dictionary<string, string>
            {
                { "Type", type },
                { "AppState", receivedWhen },
            };
            
            EventTracker.Event(GandalfEventType.PackageReceived, attributes);
        }

        /// <summary>
        /// failReason goes under ChecklistFail, not under the FailReason key that RFUEvent uses,
        /// and defaults to N/A.
        /// </summary>
        public void FineTuningInstalled(string type,string leaveFrom, string result, string failReason = "N/A")
        {
            var attributes = new Dictionary<string, string>
            {
                { "Type", type },
                { "LeaveFlow", leaveFrom },
                { "ChecklistFail", failReason },
                { "Result", result }
            };

            EventTracker.Event(GandalfEventType.FineTuningInstalled, attributes);
        }
    }
}
