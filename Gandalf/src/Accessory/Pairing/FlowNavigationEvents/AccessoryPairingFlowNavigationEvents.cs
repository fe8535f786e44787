/*
 * A hub of pairing-flow events that lets screens and dialogs tell the flow what the user did or
 * what happened, without knowing who reacts. Each Raise method synchronously invokes the matching
 * event on the caller's thread, with this object as sender. It does nothing when no handler is
 * attached. Only DidSelectAccessoryType and SearchForAccessorySucceeded carry data; every other
 * event sends EventArgs.Empty. The pairing screen base raises
 * UserTappedCancelPairingNavigationBarItem through the manager's FlowNavigationEvents when the
 * cancel bar item is tapped.
 */
using System;
using Gandalf.Accessory.Pairing.Interfaces;
using CyveZo.App.Accessory.Device;
using CyveZo.App.Accessory.Enums;

namespace Gandalf.Accessory.Pairing.FlowNavigationEvents
{
    /// <summary>
    /// Holds no state besides the handler lists, so one instance has to be shared by every raiser
    /// and listener in a flow for events to reach each other.
    /// </summary>
    public class AccessoryPairingFlowNavigationEvents : IAccessoryPairingFlowNavigationEvents
    {
        public event EventHandler UserTappedExitPairing;
        /// <summary>
        /// Carries the type the user picked; listeners can store it as the selected type in the
        /// pairing parameters.
        /// </summary>
        public event EventHandler<AccessoryType> DidSelectAccessoryType;
        public event EventHandler PairingMobilePhoneWithAccessoryFailed;
        public event EventHandler PairingMobilePhoneWithAccessorySucceeded;
        public event EventHandler UserTappedDoneWithMagicPairingIntro;
        public event EventHandler UserTappedDoneWithMagicPairingGuide;
        public event EventHandler MagicPairingSucceeded;
        public event EventHandler UserTappedShowMeHowToEnableMagicPairingMode;
        public event EventHandler UserTappedOkToPairingCompleted;
        public event EventHandler UserTappedCancelPairingNavigationBarItem;
        public event EventHandler SearchForAccessoryTimedOut;
        /// <summary>
        /// Carries the device that was found; a device that reports a known type overrides the
        /// selected type in the parameters.
        /// </summary>
        public event EventHandler<IAccessoryDevice> SearchForAccessorySucceeded;
        public event EventHandler SearchForHearingInstrumentsTimedOut;
        public event EventHandler MagicPairingFailed;
        public event EventHandler AccessoryAdded;
        /// <summary>
        /// Events named Dialog_Action stand for a button pressed in that dialog, one event per
        /// button.
        /// </summary>
        public event EventHandler CancelPairingDialog_Resume;
        public event EventHandler CancelPairingDialog_Cancel;
        public event EventHandler CouldNotBeFoundDialog_SearchAgain;
        public event EventHandler CouldNotBeFoundDialog_Cancel;
        public event EventHandler PairingFailedDialog_Retry;
        public event EventHandler PairingFailedDialog_Cancel;
        public event EventHandler HearingInstrumentsNotConnectedDialog_TryAgain;


        /// <summary>
        /// Handlers run before this returns, so the code that raises an event sees their effects
        /// right after the call.
        /// </summary>
        public void RaiseUserTappedExitPairing()
        {
            UserTappedExitPairing?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseDidSelectAccessoryType(AccessoryType accessoryType)
        {
            // The chosen type is passed as the event argument, not through a property, so a
            // handler must read it from that argument.
            DidSelectAccessoryType?.Invoke(this, accessoryType);
        }

        public void RaiseMagicPairingSucceeded()
        {
            MagicPairingSucceeded?.Invoke(this, EventArgs.Empty);
        }

        public void RaisePairingMobilePhoneWithAccessoryFailed()
        {
            PairingMobilePhoneWithAccessoryFailed?.Invoke(this, EventArgs.Empty);
        }

        public void RaisePairingMobilePhoneWithAccessorySucceeded()
        {
            PairingMobilePhoneWithAccessorySucceeded?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseUserTappedDoneWithMagicPairingIntro()
        {
            UserTappedDoneWithMagicPairingIntro?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseUserTappedDoneWithMagicPairingGuide()
        {
            UserTappedDoneWithMagicPairingGuide?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The pairing screen base calls this when the right navigation bar item is tapped.
        /// </summary>
        public void RaiseUserTappedCancelPairingNavigationBarItem()
        {
            UserTappedCancelPairingNavigationBarItem?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseUserTappedOkToPairingCompleted()
        {
            UserTappedOkToPairingCompleted?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseUserTappedShowMeHowToEnableMagicPairingMode()
        {
            UserTappedShowMeHowToEnableMagicPairingMode?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseSearchForAccessory_TimedOut()
        {
            SearchForAccessoryTimedOut?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseSearchForAccessorySucceeded(IAccessoryDevice accessoryDevice)
        {
            // The device reference is passed through as given, including null.
            SearchForAccessorySucceeded?.Invoke(this, accessoryDevice);
        }

        public void RaiseSearchForHearingInstrumentsTimedOut()
        {
            SearchForHearingInstrumentsTimedOut?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseMagicPairingFailed()
        {
            MagicPairingFailed?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseAccessoryAdded()
        {
            AccessoryAdded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The dialog raisers below fire only the event for the chosen button; the flow decides
        /// what to do next.
        /// </summary>
        public void RaiseCancelPairingDialog_Resume()
        {
            CancelPairingDialog_Resume?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseCancelPairingDialog_Cancel()
        {
            CancelPairingDialog_Cancel?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseCouldNotBeFoundDialog_SearchAgain()
        {
            CouldNotBeFoundDialog_SearchAgain?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseCouldNotBeFoundDialog_Cancel()
        {
            CouldNotBeFoundDialog_Cancel?.Invoke(this, EventArgs.Empty);
        }

        public void RaisePairingFailedDialog_Retry()
        {
            PairingFailedDialog_Retry?.Invoke(this, EventArgs.Empty);
        }

        public void RaisePairingFailedDialog_Cancel()
        {
            PairingFailedDialog_Cancel?.Invoke(this, EventArgs.Empty);
        }
        public void RaiseHearingInstrumentsNotConnectedDialog_TryAgain()
        {
            HearingInstrumentsNotConnectedDialog_TryAgain?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised only through RaiseBluetoothEnabled, like every other event here. A Bluetooth
        /// state change seen by the error reporter does not raise it.
        /// </summary>
        public event EventHandler BluetoothEnabled;

        public void RaiseBluetoothEnabled()
        {
            BluetoothEnabled?.Invoke(this, EventArgs.Empty);
        }
    }
}
