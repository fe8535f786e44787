/*
 * Event hub for the accessory firmware update flow: screens and the manager call the Raise
 * methods, and subscribers react. Each Raise method invokes its event with this instance as sender
 * and does nothing when there are no subscribers. FirmwareUpdateFailed and DidFinalizeFlow carry
 * the failedToConfirm flag given by the caller.
 */
using System;
using Gandalf.Accessory.FirmwareUpdate.Interfaces;

namespace Gandalf.Accessory.FirmwareUpdate.FlowNavigationEvents;

public class AccessoryFirmwareUpdateFlowNavigationEvents : IAccessoryFirmwareUpdateFlowNavigationEvents
{
    public event EventHandler UserTappedContinueFromIntroView;
    public event EventHandler UserTappedCancelFirmwareUpdateNavigationBarItem;
    public event EventHandler UserTappedStartFirmwareUpdate;
    public event EventHandler<bool> FirmwareUpdateFailed;
    public event EventHandler UserTappedRetryOnFirmwareUpdateFailed;
    public event EventHandler UserTappedExitOnFirmwareUpdateFailed;
    public event EventHandler FirmwareUpdateSucceeded;
    public event EventHandler UserTappedCloseToInstallationCompleted;
    /// <summary>
    /// Raised by the manager's Stop after the navigation flow is finalized, carrying that flow's
    /// FailedToConfirm value.
    /// </summary>
    public event EventHandler<bool> DidFinalizeFlow;

    public void RaiseUserTappedContinueFromIntroView()
    {
        UserTappedContinueFromIntroView?.Invoke(this, EventArgs.Empty);
    }

    public void RaiseUserTappedCancelFirmwareUpdateNavigationBarItem()
    {
        UserTappedCancelFirmwareUpdateNavigationBarItem?.Invoke(this, EventArgs.Empty);
    }

    public void RaiseUserTappedStartFirmwareUpdate()
    {
        UserTappedStartFirmwareUpdate?.Invoke(this, EventArgs.Empty);
    }

    public void RaiseFirmwareUpdateFailed(bool failedToConfirm)
    {
        FirmwareUpdateFailed?.Invoke(this, failedToConfirm);
    }

    public void RaiseUserTappedRetryOnFirmwareUpdateFailed()
    {
        UserTappedRetryOnFirmwareUpdateFailed?.Invoke(this, EventArgs.Empty);
    }

    public void RaiseUserTappedExitOnFirmwareUpdateFailed()
    {
        UserTappedExitOnFirmwareUpdateFailed?.Invoke(this, EventArgs.Empty);
    }

    public void RaiseFirmwareUpdateSucceeded()
    {
        FirmwareUpdateSucceeded?.Invoke(this, EventArgs.Empty);
    }

    public void RaiseUserTappedCloseToInstallationCompleted()
    {
        UserTappedCloseToInstallationCompleted?.Invoke(this, EventArgs.Empty);
    }

    public void RaiseDidFinalizeFlow(bool failedToConfirm)
    {
        DidFinalizeFlow?.Invoke(this, failedToConfirm);
    }
}
