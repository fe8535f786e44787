/*
 * Builds the state machine that runs an RFU installation: the constructor creates the states and
 * wires the transitions, and each state's entry and exit actions call into the
 * AbstractRfuInstallation context. Transitions fire on string events, so the installation moves
 * through showing tips, preparing, writing and finishing once per package, then reboots and ends
 * in success. Failure events lead to failure states that offer retry, restore (rollback) or close.
 * The static HasRunningInstances flag is shared by every instance: it is set once the first tips
 * finish and cleared when the finished state is exited or ResetHasRunningInstances is called.
 */
namespace Gandalf.ROS.RFU.States
{
    using System;

    using Gandalf.Classes;
    using Gandalf.Managers;

    using MvvmCross;

    using CyveZo.App.Common.Logging;
    using CyveZo.App.Common.Statemachine.Model;

    public class InstallationStateMachine : StateMachine<AbstractRfuInstallation>
    {
        #region Private Fields

        /// <summary>
        /// Used as the base name when the caller passes no name.
        /// </summary>
        private const string DefaultName = "RfuInstallation";

        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<InstallationStateMachine>();
        /// <summary>
        /// When true, the running-instance guard and flag apply even in demo mode.
        /// </summary>
        private readonly bool runFromUnitTest;

        #endregion Private Fields

        #region Constructors

        public InstallationStateMachine(string name = InstallationStateMachine.DefaultName,
            bool runFromUnitTest = false)
            : base(name)
        {
            this.runFromUnitTest = runFromUnitTest;

            var initial =
                this.CreatePseudoState("initial",
                    PseudoStateKind.Initial);

            // Parent of preparing, writing and finishingInstall, so the failure transitions
            // declared on installing apply to all three. Pending RFU notifications are cleared
            // before the status is set and the UI is built.
            var installing =
                this.CreateState("installing")
                    .Entry(s =>
                    {
                        this.ClearRFUPushNotifications();
                        s.SetInProgressStatus();
                        s.CreateInstallUIElements();
                    })
                    .Exit(s =>
                    {
                        // Clears the status as control leaves the installing parent, for example
                        // to a failure state.
                        s.ClearInstallationStatus();
                    });

            var showInstallationTips =
                this.CreateState("showingInstallTips")
                    .Entry(async s =>
                    {
                        s.CreateInstallTipsUIElements();
                        await s.ShowInstallTipsForCurrentPackage();
                        // The retry count is reset only after the tips have been awaited, so each
                        // package starts with a fresh count.
                        s.ResetRetryCount();
                    });
            // Each phase state runs one step on entry, and the machine moves on only when the
            // matching completion event arrives.
            var preparing =
                installing
                    .CreateState("preparing")
                    .Entry(async s =>
                    {
                        await s.PrepareAsync();
                    });

            var writing =
                installing
                    .CreateState("writing")
                    .Entry(async s =>
                    {
                        await s.WriteAsync();
                    });

            var finishingInstall =
                installing
                    .CreateState("finishingInstall")
                    .Entry(async s =>
                     {
                         await s.FinishInstallationAsync();
                     });

            // Parent of waitingforboot, so SystemNotFullyConnected is accepted while the reboot is
            // pending.
            var postInstallationReboot =
                this.CreateState("postInstallationReboot")
                    .Entry(async s =>
                    {
                        await s.SetupWaitingForBootDialog();
                    });

            var watingForBoot =
                postInstallationReboot
                    .CreateState("waitingforboot")
                    .Entry(async s =>
                    {
                        await s.PerformPostInstallationReboot();
                    });

            // Parent of the Bluetooth, certificate and general failure states, which share the
            // Retry, Restore, UserCancelled and Fail transitions declared on failing.
            var failing =
                this.CreateState("failing")
                    .Entry(s =>
                    {
                        s.SetFailingStatus();
                    });

            var bluetoothFailure =
                failing
                    .CreateState("bluetoothFailure")
                    .Entry(s =>
                    {
                        s.BluetoothFailingAsync();
                    })
                    .Exit(s =>
                    {
                        s.CleanupBluetoothFailing();
                    });
            var certificateFailure =
                failing
                    .CreateState("certificateFailure")
                    .Entry(async s =>
                    {
                        await s.CertificateFailingAsync();
                    });

            var generalFailure =
                failing
                    .CreateState("generalFailure")
                    .Entry(async s =>
                    {
                        await s.GeneralFailingAsync();
                    });

            // A top-level state rather than a child of failing, so it does not take failing's
            // Restore transition; it has its own Retry and Abort.
            var batteryFailure =
                this.CreateState("batteryFailure")
                    .Entry(s =>
                    {
                        s.HandleBatteryFailure();
                        s.CreateFailingUIElements();
                        s.ShowFailing();
                    });

            // Entered from the reboot phase; the SystemFullyConnected event sends it back to
            // waitingforboot.
            var systemnotfullyconnectedFailure =
                this.CreateState("systemnotfullyconnectedFailure")
                    .Entry(s =>
                    {
                        s.HandleSystemNotFullyConnected();
                    });

            // Parent of succeeded, failed and abortedBattery. Its exit action writes the cloud
            // status and clears HasRunningInstances, so another installation can start.
            var finished =
                this.CreateState("finished")
                    .Entry(s =>
                    {
                        logger.Trace("finished entry");
                    })
                    .Exit(async s =>
                    {
                        await s.WriteCloudStatusToCloudAsync();
                        HasRunningInstances = false;
                    });

            var success =
                finished
                    .CreateState("succeeded")
                    .Entry(async s =>
                    {
                        s.SetSucceededStatus();
                        await s.ShowSuccessAsync();
                    });

            var failure =
                finished
                    .CreateState("failed")
                    .Entry(async s =>
                    {
                        s.SetFailedStatus();
                        await s.ShowFailureAsync();
                    });


            var abortedBattery =
                finished
                    .CreateState("abortedBattery")
                    .Entry(s =>
                    {
                        s.SetAbortedStatus();
                        s.ShowAbortedBattery();
                    });
            // Its entry and exit match installing's, except that notifications are not cleared.
            var rollingback =
                this.CreateState("rollingBack")
                    .Entry(s =>
                    {
                        s.SetInProgressStatus();
                        s.CreateInstallUIElements();
                    })
                    .Exit(s =>
                    {
                        s.ClearInstallationStatus();
                    });

            var prepareRollback =
                rollingback
                    .CreateState("preparingRollback")
                    .Entry(async s =>
                    {
                        await s.PrepareRollbackAsync();
                    });

            var end =
                this.CreatePseudoState("end", PseudoStateKind.End);

            // Guard against two installations at once. With HasRunningInstances true, demo mode on
            // and runFromUnitTest false, nothing is thrown; in every other case with the flag set,
            // starting throws InvalidOperationException.
            initial
                .To(showInstallationTips, TransitionKind.Internal)
                .Effect(x =>
                {
                    if (HasRunningInstances)
                    {
                        // If HasRunningInstances is true, this means that another RFU installation is already running.
                        // Starting another RFU at the same time is not allowed.
                        if (this.runFromUnitTest || !DemoModeHelper.IsInDemoMode)
                        {
                            throw new InvalidOperationException("Cannot start a new RFU installation when another one is already running.");
                        }
                    }
                });

            // The flag is set here, not at start, so it is only held once tips are done. In demo
            // mode outside unit tests it is never set.
            showInstallationTips
                .To(preparing, TransitionKind.Internal)
                .When<string>(arg => arg == "ShowingInstallTipsCompleted")
                .Effect(x =>
                {
                    if (this.runFromUnitTest || !DemoModeHelper.IsInDemoMode)
                    {
                        HasRunningInstances = true;
                    }
                });

            // Event strings must match exactly; any other string leaves the state unchanged.
            preparing
                .To(writing, TransitionKind.Internal)
                .When<string>(arg => arg == "PreparingCompleted");

            writing
                .To(finishingInstall, TransitionKind.Internal)
                .When<string>(arg => arg == "WritingCompleted");

            // Note that it is assumed that the Package list is traversed
            // in the same order as the transfer... In this way the next
            // When clause determines if there is any more packages to install.
            finishingInstall
                .To(showInstallationTips, TransitionKind.Internal)
                .When<string, AbstractRfuInstallation>(
                    (evt, s) => evt == "FinishingCompleted" && s.NextPackage != null)
                .Effect(
                    s =>
                    {
                        // Write cloud state to cloud when moving to next package to audit it. 
                        s.WriteCloudStatusToCloudAsync();
                        // The cloud write is called before GoToNextPackage, so it is issued while
                        // the context still points at the package just finished.
                        s.GoToNextPackage();
                    });

            // This transition and the one above split on NextPackage. With two packages, the first
            // FinishingCompleted loops back to tips, and the second leads to the reboot.
            finishingInstall
                .To(watingForBoot, TransitionKind.Internal)
                .When<string, AbstractRfuInstallation>(
                    (evt, s) => evt == "FinishingCompleted" && s.NextPackage == null);

            // The event text must match the spelling used by whoever fires it.
            watingForBoot
                .To(success, TransitionKind.Internal)
                .When<string, AbstractRfuInstallation>(
                    (evt, s) => evt == "WatingForRebootFinished");

            systemnotfullyconnectedFailure
                .To(watingForBoot, TransitionKind.Internal)
                .When<string, AbstractRfuInstallation>(
                    (evt, s) => evt == "SystemFullyConnected");

            // Declared on the parent, so it fires from waitingforboot as well.
            postInstallationReboot
                .To(systemnotfullyconnectedFailure, TransitionKind.Internal)
                .When<string>(arg => arg == "SystemNotFullyConnected");

            // Any installing phase can fail. The four failure events below route to different
            // states, and only the battery failure leaves the failing parent.
            installing
                .To(bluetoothFailure, TransitionKind.Internal)
                .When<string>(arg => arg == "BluetoothFail");

            installing
                .To(certificateFailure, TransitionKind.Internal)
                .When<string>(arg => arg == "CertificateFail");

            installing
                .To(generalFailure, TransitionKind.Internal)
                .When<string>(arg => arg == "Fail");

            installing
                .To(batteryFailure, TransitionKind.Internal)
                .When<string>(arg => arg == "BatteryFail");

            // Has no trigger, so success moves on to end without an event.
            success
                .To(end, TransitionKind.Internal);

            // Retry goes back to preparing rather than to tips, so the current package is prepared
            // again without showing tips or resetting the retry count.
            failing
                .To(preparing, TransitionKind.Internal)
                .When<string>(arg => arg == "Retry");

            // Battery failures can be retried the same way, or aborted with the Abort event below.
            batteryFailure
                .To(preparing, TransitionKind.Internal)
                .When<string>(arg => arg == "Retry");

            batteryFailure
                .To(abortedBattery, TransitionKind.Internal)
                .When<string>(arg => arg == "Abort");

            // The closing states reach end only on an explicit Close, unlike success.
            abortedBattery
                .To(end, TransitionKind.Internal)
                .When<string>(arg => arg == "Close");

            failure
                .To(end, TransitionKind.Internal)
                .When<string>(arg => arg == "Close");

            // Restore from any failing substate starts a rollback.
            failing
                .To(prepareRollback, TransitionKind.Internal)
                .When<string>(arg => arg == "Restore");

            rollingback
                .To(failure, TransitionKind.Internal)
                .When<string, AbstractRfuInstallation>(
                    (evt, s) => evt == "RestoreCompleted");

            // Both rollback outcomes end in failed. This path also marks RestoreFailed on the
            // context before the failed state's entry runs.
            rollingback
                .To(failure, TransitionKind.Internal)
                .When<string, AbstractRfuInstallation>(
                    (evt, s) => evt == "RestoreFailed")
                .Effect(s =>
                    {
                        s.RestoreFailed = true;
                    });

            // A rollback can fail again and re-enter the failure states, so Retry or Restore can
            // follow a failed rollback.
            rollingback
                .To(bluetoothFailure, TransitionKind.Internal)
                .When<string>(arg => arg == "BluetoothFail");

            rollingback
                .To(certificateFailure, TransitionKind.Internal)
                .When<string>(arg => arg == "CertificateFail");

            rollingback
                .To(generalFailure, TransitionKind.Internal)
                .When<string>(arg => arg == "Fail");

            rollingback
                .To(batteryFailure, TransitionKind.Internal)
                .When<string>(arg => arg == "BatteryFail");

            // Cancelling or a further Fail while already failing goes straight to failed, without
            // a rollback.
            failing
                .To(failure, TransitionKind.Internal)
                .When<string>(s => s == "UserCancelled");

            failing
               .To(failure, TransitionKind.Internal)
               .When<string>(s => s == "Fail");
        }

        /// <summary>
        /// Resolves the notification checker from the MvvmCross IoC container each time it is
        /// called and clears only pending RFU-type notifications.
        /// </summary>
        private void ClearRFUPushNotifications()
        {
            Mvx.IoCProvider.GetSingleton<IRosNotificationChecker>().ClearPendingRosNotifications(RosRemoteNotificationType.RFU);
        }


        #endregion Constructors

        #region Properties

        /// <summary>
        /// Static, so one flag covers all instances of the machine in the process.
        /// </summary>
        public static bool HasRunningInstances { get; private set; }

        #endregion Properties


        #region Methods

        /// <summary>
        /// Clears the flag without going through the finished state, for callers that must start a
        /// new installation after an abandoned run.
        /// </summary>
        public static void ResetHasRunningInstances()
        {
            HasRunningInstances = false;
        }


        #endregion Methods

    }
}
