/*
 * Builds a nested state machine for the RFU resume installation, where each state's entry action
 * calls a setup or handler method on the AbstractRfuResumeInstance being driven. Control starts in
 * initializing and then branches on RebootNeeded, either to the intro display or into a
 * reboot-handling sub-flow that returns to the intro on HandlingRebootCompleted. Transitions fire
 * on string events, and some guards also read flags on the instance. Cancel requests lead to
 * confirmation states, which can be aborted back or confirmed into a failure branch that Close
 * ends.
 */
using System;
using CyveZo.App.Common.Statemachine.Model;

namespace Gandalf.ROS.RFU.States
{
    public class RfuResumeStateMachine : StateMachine<AbstractRfuResumeInstance>
    {
        private const string DefaultName = "RfuResumeInstallation";

        public RfuResumeStateMachine(string name = DefaultName) : base(name)
        {
            var initial = this.CreatePseudoState("initial", PseudoStateKind.Initial);
            var end = this.CreatePseudoState("end", PseudoStateKind.Final);

            var initializing = this.CreateState("initializing")
                .Entry(async (s) => { await s.SetupAsync(); });
            // Composite parent with no entry action; transitions target its children
            // displayingIntro and cancelling instead.
            var resuming = this.CreateState("resuming");
            var displayingIntro = resuming.CreateState("displayingIntro")
                .Entry((s) => s.SetupIntroDisplay());
            var cancelling = resuming.CreateState("cancelling")
                .Entry((s) => s.SetupCancellingDisplay());
            // Groups the reboot states; the HandlingRebootCompleted transition is declared on this
            // parent, so it covers its child states rather than one of them.
            var handlingRebootNeeded = this.CreateState("handlingRebootNeeded");
            var displayingRebootNeeded = handlingRebootNeeded.CreateState("displayingRebootNeeded")
                .Entry((s) => s.SetupRebootNeededDisplay());
            var cancellingReboot = handlingRebootNeeded.CreateState("cancellingReboot")
                .Entry((s) => s.SetupCancellingRebootDisplay());
            // After showing the waiting display, entry awaits HandleWaitForRebootAsync; the later
            // WaitingForRebootCompleted event then routes on RebootFailed.
            var waitingForReboot = handlingRebootNeeded.CreateState("waitingForReboot")
                .Entry(async (s) =>
                {
                    s.SetupWaitingForRebootDisplay();
                    await s.HandleWaitForRebootAsync();
                });
            var displayingRebootCompleted = handlingRebootNeeded.CreateState("displayingRebootCompleted")
                .Entry(async (s) =>
                {
                    s.SetupRebootCompletedDisplay();
                    await s.HandleRebootCompletedAsync();
                });
            var cancellingWaitingForReboot = handlingRebootNeeded.CreateState("cancellingWaitingForReboot")
                .Entry((s) => s.SetupCancellingWaitingForRebootDisplay());
            // Both failure states are children of this parent, so its entry (ReportFailureAsync
            // then Cleanup) and its single Close transition to end serve either one.
            var recoveryCancelled = this.CreateState("recoveryCancelled")
                .Entry(async (s) =>
                {
                    await s.ReportFailureAsync();
                    s.Cleanup();
                });
            var failedNotWorking = recoveryCancelled.CreateState("failedNotWorking")
                .Entry((s) => s.SetupFailedNotWorkingDisplay());
            var failedWithWorkingHIs = recoveryCancelled.CreateState("failedWithWorkingHIs")
                .Entry((s) => s.SetupFailedWithWorkingHIsDisplay());

            initial.To(initializing);
            // The two InitCompleted guards split on RebootNeeded, so exactly one matches, e.g.
            // RebootNeeded true selects displayingRebootNeeded.
            initializing.To(displayingIntro).When<string>((evt, s) => evt == "InitCompleted" && s.RebootNeeded == false);
            initializing.To(displayingRebootNeeded).When<string>((evt, s) => evt == "InitCompleted" && s.RebootNeeded == true);
            displayingIntro.To(cancelling).When<string>((evt) => evt == "RequestCancel");
            // Resume goes straight to end, running DisplayResumeInstallation as the transition
            // effect.
            displayingIntro.To(end).When<string>((evt) => evt == "Resume").Effect((s) => s.DisplayResumeInstallation());
            cancelling.To(displayingIntro).When<string>((evt) => evt == "AbortCancel");
            displayingRebootNeeded.To(cancellingReboot).When<string>((evt) => evt == "RequestCancel");
            cancellingReboot.To(displayingRebootNeeded).When<string>((evt) => evt == "AbortCancel");
            // Confirming cancel from the reboot prompt lands in failedNotWorking whatever
            // InNormalMode holds.
            cancellingReboot.To(failedNotWorking).When<string>((evt) => evt == "Cancel");
            displayingRebootNeeded.To(waitingForReboot).When<string>((evt) => evt == "ContinueWaitForReboot");
            waitingForReboot.To(displayingRebootCompleted).When<string>((evt, s) => evt == "WaitingForRebootCompleted" && s.RebootFailed == false);
            waitingForReboot.To(failedNotWorking).When<string>((evt, s) => evt == "WaitingForRebootCompleted" && s.RebootFailed == true);
            waitingForReboot.To(cancellingWaitingForReboot).When<string>((evt) => evt == "RequestCancel");
            cancellingWaitingForReboot.To(waitingForReboot).When<string>((evt) => evt == "AbortCancel");
            handlingRebootNeeded.To(displayingIntro).When<string>((evt) => evt == "HandlingRebootCompleted");
            // Cancel from the intro splits on InNormalMode: false gives failedNotWorking, true
            // gives failedWithWorkingHIs.
            cancelling.To(failedNotWorking).When<string>((evt, s) => evt == "Cancel" && s.InNormalMode == false);
            cancelling.To(failedWithWorkingHIs).When<string>((evt, s) => evt == "Cancel" && s.InNormalMode == true);
            recoveryCancelled.To(end).When<string>((evt) => evt == "Close");
        }
    }
}
