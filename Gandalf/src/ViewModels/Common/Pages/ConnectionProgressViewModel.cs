/*
 * Page element that shows connection progress for a left and a right hearing instrument. The
 * constructor wraps the ConnectionProgress view model and, outside demo mode with auto-update on,
 * fetches the current hearing system from the IoC container. Assigning that system subscribes to
 * each side's first instrument and paints its current state; afterwards each State change re-runs
 * the mapping from instrument state to display status. Callers can also drive the display through
 * the public UpdateDisplay, which is the only route in demo mode or with auto-update off. Dispose
 * unsubscribes the system's instruments.
 */
using System.ComponentModel;
using System.Linq;
using CyveZo.App.Common;
using Gandalf.Classes;
using Gandalf.ConnectionProgress;
using MvvmCross;
using CyveZo.App.Model;

namespace Gandalf.ViewModels.Common.Pages
{
    public class ConnectionProgressViewModel : PageElementViewModel
    {
        public ConnectionProgressViewModel(bool enableCheckMark, bool autoUpdate = true)
        {
            // autoUpdate is passed through to the inner model as well; EnableCheckMark is set
            // right after its construction.
            ConnectionStatus = new Gandalf.ConnectionProgress.ConnectionProgressViewModel(autoUpdate) {EnableCheckMark = enableCheckMark};
            if (!DemoModeHelper.IsInDemoMode && autoUpdate)
            {
                // Goes through the HearingSystem setter, which does the subscribing and the first
                // paint.
                HearingSystem = Mvx.IoCProvider.GetSingleton<IHearingModel>().CurrentHearingSystem;
            }
        }

        public Gandalf.ConnectionProgress.ConnectionProgressViewModel ConnectionStatus { get; private set; }

        /// <summary>
        /// Pass-through to the inner model; no state kept here.
        /// </summary>
        public bool HideErrors
        {
            get { return ConnectionStatus.HideErrors; }
            set { ConnectionStatus.HideErrors = value; }
        }

        private IHearingSystem hearingSystem;

        private IHearingSystem HearingSystem
        {
            get { return hearingSystem; }
            set
            {
                hearingSystem = value;

                if (value != null)
                {
                    // Only the first instrument per side is watched; a system with no left
                    // instrument leaves the left display untouched.
                    var leftHearingInstrument = value.Instruments.FirstOrDefault(x => x.Side == HearingInstrumentSide.Left);
                    var rightHearingInstrument = value.Instruments.FirstOrDefault(x => x.Side == HearingInstrumentSide.Right);

                    if (leftHearingInstrument != null)
                    {
                        leftHearingInstrument.PropertyChanged += HI_PropertyChanged;
                    }

                    if (rightHearingInstrument != null)
                    {
                        rightHearingInstrument.PropertyChanged += HI_PropertyChanged;
                    }

                    // Paints the current state right away, since the handler only fires on later
                    // changes.
                    UpdateDisplay(leftHearingInstrument);
                    UpdateDisplay(rightHearingInstrument);
                }
            }
        }

        /// <summary>
        /// Passing no tint still touches the colour through ResetTintColor, so every call settles
        /// the tint rather than only calls that supply one.
        /// </summary>
        public void UpdateDisplay(HearingInstrumentSide side, HearingInstrumentState state,
            PelnoDor? tintColor = null)
        {
            var deviceViewModel = side == HearingInstrumentSide.Left
                ? ConnectionStatus.LeftDeviceProgressViewModel
                : ConnectionStatus.RightDeviceProgressViewModel;
            if (tintColor != null)
            {
                deviceViewModel.ApplyTintColor(tintColor.Value);
            }
            else
            {
                deviceViewModel.ResetTintColor();
            }

            // Disconnected is shown as Connecting, Paired as connected. Any other state throws
            // NotSupportedException.
            switch (state)
            {
                case HearingInstrumentState.Undefined:
                    deviceViewModel.Status = Gandalf.ConnectionProgress.ConnectionStatus.NotAvailable;
                    break;
                case HearingInstrumentState.Faulty:
                    deviceViewModel.Status = Gandalf.ConnectionProgress.ConnectionStatus.ConnectionFailed;
                    break;
                case HearingInstrumentState.Disconnected:
                    deviceViewModel.Status = Gandalf.ConnectionProgress.ConnectionStatus.Connecting;
                    break;
                case HearingInstrumentState.Paired:
                case HearingInstrumentState.Connected:
                    deviceViewModel.Status = Gandalf.ConnectionProgress.ConnectionStatus.ConnectionSucceeded;
                    break;
                default:
                    throw new System.NotSupportedException(string.Format("The state '{0}' is not supported", state));
            }
        }

        private void UpdateDisplay(IHearingInstrument hi)
        {
            if (hi == null)
                return;
            // The instrument path never passes a tint, so it always goes through ResetTintColor.
            UpdateDisplay(hi.Side, hi.State);
        }

        private void HI_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var hi = sender as IHearingInstrument;

            // Events for other properties are ignored, so only a State change repaints.
            if (hi == null || e.PropertyName != "State")
                return;
            UpdateDisplay(hi);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Unhooks the instruments only on explicit dispose, not from the finaliser.
            if (disposing && hearingSystem != null)
            {
                foreach (var hi in hearingSystem.Instruments)
                {
                    hi.PropertyChanged -= HI_PropertyChanged;
                }
            }
        }
    }
}
