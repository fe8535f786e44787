/*
 * Reports to the tracker whenever mix-in becomes active or inactive anywhere in the live hearing
 * system. The constructor seeds a cached flag and subscribes to PropertyChanged on each
 * instrument. Each MixInState change recomputes the flag over all instruments, and a tracker event
 * is sent only when the combined value flips. Dispose unsubscribes from the instruments of the
 * live hearing system.
 */
using System;
using System.ComponentModel;
using System.Linq;

using CyveZo.App.Common.Extensions;
using CyveZo.App.Model;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Extensions;

using Gandalf.Managers;

namespace Gandalf.Services.Tracking
{
    public class HearingInstrumentTrackingService : IHearingInstrumentTrackingService, IDisposable
    {
        private readonly IHearingModel _hearingModel;
        private readonly IProgramManager _programManager;
        private readonly ICallManager _callManager;
        private readonly ITracker _tracker;
        private bool _isMixinActive;

        public HearingInstrumentTrackingService(IHearingModel hearingModel, IProgramManager programManager, ICallManager callManager, ITracker tracker)
        {
            _hearingModel = hearingModel;
            _programManager = programManager;
            _callManager = callManager;
            _tracker = tracker;

            // The initial flag is stored without sending an event, so only later changes are
            // reported.
            AttachToHearingInstrumentsChanges(_hearingModel.LiveHearingSystem);
        }

        public void Dispose()
        {
            DetachToHearingInstrumentsChanges(_hearingModel.LiveHearingSystem);
        }

        private void HiPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only MixInState changes matter, and the check covers every instrument rather than
            // only the sender.
            if (e.PropertyName == "MixInState")
            {
                SetIsMixinActive(GetIsMixinActive(_hearingModel.LiveHearingSystem));
            }
        }

        private bool GetIsMixinActive(IHearingSystem hearingSystem)
        {
            // Active if any instrument is not none; for example, left none and right active gives
            // true.
            return hearingSystem.Instruments.Any(hi => hi.MixInState != HIMixInState.none);
        }

        private void SetIsMixinActive(bool value)
        {
            // Repeated notifications with an unchanged combined value are ignored. An event
            // carries the current environment id, the program index as uint, the call status and
            // the new flag.
            if (value != _isMixinActive)
            {
                _isMixinActive = value;
                _tracker.MixInEvent().StatusChanged(_programManager.GetCurrentSelectedEnvironmentID(), _programManager.GetCurrentSelectedProgramIndex().ToUInt(), _callManager.IsInCall, _isMixinActive);
            }
        }

        private void AttachToHearingInstrumentsChanges(IHearingSystem hearingSystem)
        {
            _isMixinActive = GetIsMixinActive(hearingSystem);

            hearingSystem.Instruments.ForEach(hi => hi.PropertyChanged += HiPropertyChanged);
        }

        private void DetachToHearingInstrumentsChanges(IHearingSystem hearingSystem)
        {
            // Unsubscribes from the instruments present at the time Dispose runs.
            hearingSystem.Instruments.ForEach(hi => hi.PropertyChanged -= HiPropertyChanged);
        }
    }
}
