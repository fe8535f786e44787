/*
 * Reports that a device supports direct audio streaming. DeviceSupported puts the make, model,
 * hardware, build id and Android version into a string map. It sends that map as one
 * DirectAudioStreamingSupport event through the EventTracker that the constructor hands to the
 * ActionEvent base.
 */
using System.Collections.Generic;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class MobileDeviceSupportsStreamingEvent : ActionEvent, IMobileDeviceSupportsStreamingEvent
    {
        public MobileDeviceSupportsStreamingEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }

        public void DeviceSupported(
            string deviceMake,
            string deviceModel,
            string hardware,
            string buildId,
            string androidVersion)
        {
            // Arguments go in unchanged, so a null one becomes a null value under its key rather
            // than dropping the key.
            var attributes = new Dictionary<string, string>
            {
                { "Make", deviceMake },
                { "Model", deviceModel },
                { "Hardware", hardware },
                { "BuildId", buildId },
                { "AndroidVersion", androidVersion }
            };

            EventTracker.Event(GandalfEventType.DirectAudioStreamingSupport, attributes);
        }
    }
}
