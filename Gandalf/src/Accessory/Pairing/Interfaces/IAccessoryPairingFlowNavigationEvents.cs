/*
 * Declares the signals of the accessory pairing flow. Each event is paired with a Raise method, so
 * the code that reports an outcome and the code that reacts to it only need to share this one
 * object. Most events carry no data. Choosing an accessory type passes the AccessoryType, and a
 * successful search passes the found IAccessoryDevice. The first group covers user taps and search
 * or pairing results. The second covers the choices offered by the cancel, not-found,
 * pairing-failed and not-connected dialogs, plus Bluetooth being turned on.
 */
using System;

using CyveZo.App.Accessory.Device;
using CyveZo.App.Accessory.Enums;

namespace Gandalf.Accessory.Pairing.Interfaces;

public interface IAccessoryPairingFlowNavigationEvents
    {
        event EventHandler UserTappedExitPairing;
        void RaiseUserTappedExitPairing();

        /// <summary>
        /// This event carries the chosen type as its argument, unlike the plain EventHandler events
        /// around it, which pass only the sender and empty args.
        /// </summary>
        event EventHandler<AccessoryType> DidSelectAccessoryType;
        void RaiseDidSelectAccessoryType(AccessoryType accessoryType);

        event EventHandler SearchForAccessoryTimedOut;
        /// <summary>
        /// The Raise method's name has an underscore that the event name SearchForAccessoryTimedOut
        /// lacks, so a search by the event name will not find it.
        /// </summary>
        void RaiseSearchForAccessory_TimedOut();

        /// <summary>
        /// Subscribers get the found device only as the event argument; if it is needed later it
        /// has to be kept, for example in IAccessoryPairingManager.FoundDevice.
        /// </summary>
        event EventHandler<IAccessoryDevice> SearchForAccessorySucceeded;
        void RaiseSearchForAccessorySucceeded(IAccessoryDevice accessoryDevice);

        event EventHandler SearchForHearingInstrumentsTimedOut;
        void RaiseSearchForHearingInstrumentsTimedOut();

        event EventHandler PairingMobilePhoneWithAccessoryFailed;
        void RaisePairingMobilePhoneWithAccessoryFailed();

        event EventHandler PairingMobilePhoneWithAccessorySucceeded;
        void RaisePairingMobilePhoneWithAccessorySucceeded();

        event EventHandler UserTappedDoneWithMagicPairingGuide;
        void RaiseUserTappedDoneWithMagicPairingGuide();

        event EventHandler UserTappedDoneWithMagicPairingIntro;
        void RaiseUserTappedDoneWithMagicPairingIntro();

        event EventHandler MagicPairingSucceeded;
        void RaiseMagicPairingSucceeded();

        event EventHandler UserTappedShowMeHowToEnableMagicPairingMode;
        void RaiseUserTappedShowMeHowToEnableMagicPairingMode();

        event EventHandler UserTappedOkToPairingCompleted;
        void RaiseUserTappedOkToPairingCompleted();

        event EventHandler UserTappedCancelPairingNavigationBarItem;
        void RaiseUserTappedCancelPairingNavigationBarItem();

        event EventHandler MagicPairingFailed;
        void RaiseMagicPairingFailed();

        event EventHandler AccessoryAdded;
        void RaiseAccessoryAdded();

        // Dialogs
        event EventHandler CancelPairingDialog_Resume;
        void RaiseCancelPairingDialog_Resume();

        event EventHandler CancelPairingDialog_Cancel;
        void RaiseCancelPairingDialog_Cancel();

        event EventHandler CouldNotBeFoundDialog_SearchAgain;
        void RaiseCouldNotBeFoundDialog_SearchAgain();

        event EventHandler CouldNotBeFoundDialog_Cancel;
        void RaiseCouldNotBeFoundDialog_Cancel();

        event EventHandler PairingFailedDialog_Retry;
        void RaisePairingFailedDialog_Retry();

        event EventHandler PairingFailedDialog_Cancel;
        void RaisePairingFailedDialog_Cancel();

        event EventHandler HearingInstrumentsNotConnectedDialog_TryAgain;
        void RaiseHearingInstrumentsNotConnectedDialog_TryAgain();

        event EventHandler BluetoothEnabled;
        void RaiseBluetoothEnabled();
}
