/*
 * Event hub for the firmware update screens. Each event has a matching Raise method, so one party
 * calls the Raise method and the handlers subscribed to that event are notified. Screens can
 * therefore signal taps and outcomes without holding references to each other.
 */
using System;

namespace Gandalf.Accessory.FirmwareUpdate.Interfaces
{
    public interface IAccessoryFirmwareUpdateFlowNavigationEvents
    {
        event EventHandler UserTappedContinueFromIntroView;
        void RaiseUserTappedContinueFromIntroView();

        event EventHandler UserTappedCancelFirmwareUpdateNavigationBarItem;
        void RaiseUserTappedCancelFirmwareUpdateNavigationBarItem();

        event EventHandler UserTappedStartFirmwareUpdate;
        void RaiseUserTappedStartFirmwareUpdate();

        /// <summary>
        /// Only this event and DidFinalizeFlow carry data: a bool, which their Raise methods take
        /// as failedToConfirm.
        /// </summary>
        event EventHandler<bool> FirmwareUpdateFailed;
        void RaiseFirmwareUpdateFailed(bool failedToConfirm);

        event EventHandler UserTappedRetryOnFirmwareUpdateFailed;
        void RaiseUserTappedRetryOnFirmwareUpdateFailed();

        event EventHandler UserTappedExitOnFirmwareUpdateFailed;
        void RaiseUserTappedExitOnFirmwareUpdateFailed();

        event EventHandler FirmwareUpdateSucceeded;
        void RaiseFirmwareUpdateSucceeded();
        
        event EventHandler UserTappedCloseToInstallationCompleted;
        void RaiseUserTappedCloseToInstallationCompleted();

        event EventHandler<bool> DidFinalizeFlow;
        void RaiseDidFinalizeFlow(bool failedToConfirm);

    }
}
