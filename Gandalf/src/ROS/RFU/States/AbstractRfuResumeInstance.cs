using CyveZo.App.Common.Statemachine.Model;
using System.Threading.Tasks;

namespace Gandalf.ROS.RFU.States;

/// <summary>
///     This state machine instance defines a full state diagram showing the flow of states to build a flow where the
///     RHAs may have been reset to factory settings or not potentially requiring a reboot after the installation
///     It is a combined statemachine with reset and normal path handling
/// </summary>
public abstract class AbstractRfuResumeInstance : StateMachineInstance<AbstractRfuResumeInstance>
{
    /// <summary>
    /// A reboot may not be needed if the user cancelled the RFU process
    /// after already having updated the mRHA.
    /// Or it may not be needed any longer if the first connection to GB has succeeded.
    /// </summary>
    public bool RebootNeeded { get; set; }

    /// <summary>
    /// Only subclasses can set this flag, so outside code can read it but never clear it. This
    /// differs from RebootNeeded, which any caller may set.
    /// </summary>
    public bool RebootFailed { get; protected set; }

    /// <summary>
    /// Only the class hierarchy can change this value; callers of the state machine only read it.
    /// </summary>
    public bool InNormalMode { get; protected set; }

    /// <summary>
    ///     This method is called before any state is entered.
    ///     Sub class must implement this to prepare the UI for the next state.
    /// </summary>
    public abstract Task SetupAsync();

    /// <summary>
    ///     Sub class must implement this to prepare the UI for IntroPage
    /// </summary>
    public abstract void SetupIntroDisplay();

    /// <summary>
    ///     Sub class must implement this to prepare the UI for RebootNeeded
    /// </summary>
    public abstract void SetupRebootNeededDisplay();

    /// <summary>
    ///     Sub class must implement this to prepare the UI prior to Cancelling
    /// </summary>
    public abstract void SetupCancellingDisplay();

    /// <summary>
    ///     Sub class must implement this to prepare the UI prior to ResumeInstallation
    /// </summary>
    public abstract void DisplayResumeInstallation();

    /// <summary>
    ///     Sub class must implement this to prepare the UI prior to CancellingReboot
    /// </summary>
    public abstract void SetupCancellingRebootDisplay();

    /// <summary>
    ///     Sub class must implement this to prepare the UI for WaitingForReboot
    /// </summary>
    public abstract void SetupWaitingForRebootDisplay();

    /// <summary>
    ///     Sub class must implement this to handle waiting for the mRHA to reconnect even in "reset" mode
    /// </summary>
    public abstract Task HandleWaitForRebootAsync();

    /// <summary>
    ///     Sub class must implement this to prepare the UI for RebootCompleted
    /// </summary>
    public abstract void SetupRebootCompletedDisplay();

    /// <summary>
    ///     Sub class must implement this to handle the reconnect to the mRHA, hence asks the user for confirmation
    /// </summary>
    public abstract Task HandleRebootCompletedAsync();

    /// <summary>
    ///     Sub class must implement this to prepare the UI when the user has decided, he/she wants to cancel waiting for the
    ///     mRHA after having reset a "patient device"
    /// </summary>
    public abstract void SetupCancellingWaitingForRebootDisplay();

    /// <summary>
    ///     Sub class must implement this to prepare the UI in case installation was cancelled and some missing partner needs to
    ///     be aquired
    /// </summary>
    public abstract void SetupFailedNotWorkingDisplay();

    /// <summary>
    ///     Sub class must implement this prepare the UI to inform the user, that he/she should contact the customer service
    /// </summary>
    public abstract void SetupFailedWithWorkingHIsDisplay();

    /// <summary>
    /// Sub class must implement this handle/report the problem occured during RFU and gracefully shutdown terminating all related activities
    /// </summary>
    public abstract Task ReportFailureAsync();

    /// <summary>
    /// Sub class must implement this release all resources allocated for the installation kind
    /// </summary>
    public abstract void Cleanup();

}
