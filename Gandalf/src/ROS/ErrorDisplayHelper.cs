/*
 * Picks localized message ids and progress-display states and colors for a left/right hearing
 * instrument pair. The constructor reads the current hearing system once and decides whether it is
 * binaural, and each message property uses that flag to return either the plain key or its
 * "Single" variant. UpdateProgressDisplay walks both sides, looks up each side's live instrument
 * state, optionally overrides it, and pushes the state and an alert color into the view model. The
 * binaural flag is fixed at construction, while instrument states are re-read on every call.
 */
using Gandalf.Classes;
using Gandalf.ViewModels.Common.Pages;
using CyveZo.App.Common;
using CyveZo.App.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gandalf.ROS
{
    public class ErrorDisplayHelper
    {
        public ErrorDisplayHelper()
        {
            // Reads Result synchronously, so construction waits until the hearing model lookup has
            // finished.
            hm = Singleton.Get<IHearingModel>().Result;
            // Binaural means more than one paired instrument; because this is computed once, later
            // pairing changes do not alter the chosen message keys.
            IsBinauralSystem = hm.CurrentHearingSystem.GetPairedHearingInstruments().Count > 1;
        }

        public HearingInstrumentState LeftState
        {
            get
            {
                return GetState(HearingInstrumentSide.Left);
            }
        }

        public HearingInstrumentState RightState
        {
            get
            {
                return GetState(HearingInstrumentSide.Right);
            }
        }

        /// <summary>
        /// Fixed order, Left then Right, which is the order UpdateProgressDisplay updates the view
        /// model in.
        /// </summary>
        public IEnumerable<HearingInstrumentSide> Sides
        {
            get
            {
                yield return HearingInstrumentSide.Left;
                yield return HearingInstrumentSide.Right;
            }
        }
        public bool IsBinauralSystem { get; }

        /// <summary>
        /// Same pattern as the message properties below: binaural systems get the plain key,
        /// single-instrument systems the key with the "Single" suffix.
        /// </summary>
        public StringsIds InstallationFailedPleaseRestart
        {
            get
            {
                if (IsBinauralSystem)
                {
                    return new StringsIds("ROSRftInstallationFailedPleaseRestartHiBody");
                }
                else
                {

                    return new StringsIds("ROSRftInstallationFailedPleaseRestartHiBodySingle");
                }
            }
        }

        public StringsIds InstallationFailedPleaseRestartHiAndTryLaterMessage
        {
            get
            {
                if (IsBinauralSystem)
                {
                    return new StringsIds("ROSRftInstallationFailedPleaseRestartHiAndTryLaterBody");
                }
                else
                {

                    return new StringsIds("ROSRftInstallationFailedPleaseRestartHiAndTryLaterBodySingle");
                }
            }
        }

        public StringsIds InstallationFailedAndRestoredMessage
        {
            get
            {
                if (IsBinauralSystem)
                {
                    return new StringsIds("ROSRftInstallationFailedAndRestoredMessageLabel");
                }
                else
                {

                    return new StringsIds("ROSRftInstallationFailedAndRestoredMessageLabelSingle");
                }
            }
        }

        public StringsIds CancelRfuInstallationMessage
        {
            get
            {
                if (IsBinauralSystem)
                {
                    return new StringsIds("RFUInstallationErrorAbortNotificationBody");
                }
                else
                {

                    return new StringsIds("RFUInstallationErrorAbortNotificationBodySingle");
                }
            }
        }

        /// <summary>
        /// Example: with forcedState Connected, a paired left instrument is shown as Connected
        /// whatever its real state, while a right side with no paired instrument stays Unknown.
        /// With useAutoColor false, a null color is passed for both sides.
        /// </summary>
        public void UpdateProgressDisplay(ConnectionProgressViewModel vm, HearingInstrumentState? forcedState = null, Boolean useAutoColor = true)
        {
            foreach (var side in Sides)
            {
                var state = GetState(side);
                // Unknown sides are never overridden, so a side without an instrument does not
                // appear to take the forced state.
                if (state != HearingInstrumentState.Unknown && forcedState.HasValue)
                {
                    state = forcedState.Value;
                }

                // The color is chosen from the final state, after any override.
                vm.UpdateDisplay(side, state, useAutoColor ? ColorForConnectionState(state) : null);
            }
        }

        private HearingInstrumentState GetState(HearingInstrumentSide side)
        {
            // Only the first paired instrument on the requested side is used; having no instrument
            // on that side yields Unknown.
            var hi = hm.CurrentHearingSystem.GetPairedHearingInstruments().FirstOrDefault(x => x.Side == side);
            if (hi == null)
            {
                return HearingInstrumentState.Unknown;
            }

            return hi.State;
        }

        /// <summary>
        /// Connected maps to null, and every other state, Unknown included, maps to the light
        /// theme's Alert color.
        /// </summary>
        private PelnoDor? ColorForConnectionState(HearingInstrumentState state)
        {
            switch (state)
            {
                case HearingInstrumentState.Connected:
                    return null;
            }
            return SharedThemeManager.LightTheme.Alert;
        }

        private IHearingModel hm;
    }
}
