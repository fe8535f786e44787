/*
 * Runs the page that installs an RFT, or rolls one back, onto the registered HIs and shows its
 * progress, failure and success states. In demo mode a timed simulation replaces the work;
 * otherwise InstallRft checks the paired HI count, builds a package per HI with CreatePackage,
 * starts one apply task per HI whose progress feeds a composite reporter, and waits on
 * WhenAllOrError. Once every apply succeeds it runs the queued post actions, waits for the HIs to
 * reconnect and finish batch updating, records the new status in the cloud and RftCache, and
 * navigates to the success page. Each failure goes through ShowException, which counts failures,
 * picks the footer buttons and may arm reportFailureAction, which NavigationWillOccur runs on
 * leaving. Retry builds a ready check whose confirmation starts a reboot state machine, and
 * RftRebootNeededInstance calls InstallRft again once the reboot succeeds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.ConnectionProgress;
using Gandalf.Managers;
using Gandalf.NavigationFlow;
using Gandalf.ROS.Common;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Newtonsoft.Json;
using CyveZo.App.Cloud;
using CyveZo.App.Cloud.Extensions;
using CyveZo.App.Common;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Common.Logging;
using CyveZo.App.Common.Statemachine.Runtime;
using CyveZo.App.Model;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.XPlatform.Tracking;
using Color = System.Drawing.Color;

namespace Gandalf.ROS.InstallRfx
{
    /// <summary>
    /// Holds the whole install flow's state between attempts: the failure counter, the current
    /// retry and close buttons, the pending failure report, the ready check and the reboot instance
    /// all live here and are reused when InstallRft runs again after a reboot.
    /// </summary>
    [NavigationFlow(hasTabs: true)]
    public class InstallationViewModel : RfxPageViewModel<PageViewModelInitArguments>
    {
        /// <summary>
        /// Scales the reconnect phase in WaitForReconnect: progress there is BootProgressOffset
        /// plus half of the slowest HI's connecting percentage, so that phase spans 50 to 100.
        /// </summary>
        private const double BootProgressFactor = 0.5;
        /// <summary>
        /// 0x32 is 50, the point where the apply phase (0 to 50, see
        /// ProgressReporter_ProgressChanged) hands over to the reconnect phase.
        /// </summary>
        private const int BootProgressOffset = 0x32;
        /// <summary>
        /// ShowException compares the running count against this, so the first three retryable
        /// failures offer a retry button and the fourth shows the final error with a close button.
        /// </summary>
        private const int MaxFailureCount = 3;
        /// <summary>
        /// Only incremented, once per ShowException call, so it counts failures across every
        /// InstallRft run on this instance.
        /// </summary>
        private int currentFailureCount;
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<InstallationViewModel>();
        private ToolbarButtonViewModel retryBtn;
        private ToolbarButtonViewModel closeBtn;
        /// <summary>
        /// Armed by ShowException on the first reported failure and run from NavigationWillOccur,
        /// so the cloud status and tracking event for a failure are sent when the user leaves the
        /// page; cleared after a successful reconnect and by any ShowException call with
        /// reportError false.
        /// </summary>
        private Action reportFailureAction;
        /// <summary>
        /// Shared progress element that is re-added to the page in every state (install,
        /// simulation, error), so its Progress, CheckMark and HideErrors settings carry over
        /// between them.
        /// </summary>
        private Gandalf.ViewModels.Common.Pages.ConnectionProgressViewModel rfxConnectionProgressViewModel = new Gandalf.ViewModels.Common.Pages.ConnectionProgressViewModel(true, false) { HideErrors = true };
        /// <summary>
        /// Exists only while InstallRft runs: created at its start and unsubscribed, disposed and
        /// nulled in its finally block.
        /// </summary>
        private CompositeProgressReporter<double> progressReporter;
        /// <summary>
        /// Set when the paired HI check fails so that the next InstallRft call, reached through
        /// retry, waits retryDelayInSeconds before checking again.
        /// </summary>
        private volatile bool delayRetry;
        private const int retryDelayInSeconds = 5;
        private readonly ErrorDisplayHelper conDisplayHelper = new ErrorDisplayHelper();
        private ReadyCheckListViewModel readyCheck;
        private RebootNeededStateMachine rebootStateMachine;
        private RebootNeededInstance rebootNeededInstance;
        private PageViewModelInitArguments args;

        /// <summary>
        /// Clears the footer and back navigation so the user can leave only through the buttons
        /// this page adds, and opens the ROSCacheHelper apply scope that NavigationWillOccur
        /// closes.
        /// </summary>
        public InstallationViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
            Footer.ButtonList.Clear();
            HidesBackNavigation = true;
            rfxConnectionProgressViewModel.ConnectionStatus.EnableCheckMark = false;
            conDisplayHelper.UpdateProgressDisplay(rfxConnectionProgressViewModel, HearingInstrumentState.StreamingWithoutError, false);
            ClearRFTPushNotifications();
            ROSCacheHelper.BeginApplyRft();
        }

        /// <summary>
        /// Keeps the arguments for this page; the install itself reads its data from StateData
        /// rather than from these.
        /// </summary>
        public override void Prepare(PageViewModelInitArguments arguments)
        {
            base.Prepare(arguments);
            this.args = arguments;
        }

        /// <summary>
        /// Starts the work once the page elements exist; as an async void override, exceptions
        /// escaping RunInstallation are not observed by any caller.
        /// </summary>
        protected override async void OnItemsCreatedAsync()
        {
            base.OnItemsCreatedAsync();
            if (IsInDemoMode)
            {
                RunSimulation();
            }
            else
            {
                await RunInstallation(StateData.InstallData);
            }
        }

        /// <summary>
        /// Default page content used by ResetElements: a header saying to wait, a next-step
        /// message, and empty StringsIds entries before and after them.
        /// </summary>
        protected override Task<PageElementViewModel[]> CreateItems()
            => Task.FromResult(new PageElementViewModel[]
            {
                MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds()),
                MessagePageElementViewModel.CreateHeaderWithText(new StringsIds("RemoteOptimizationRFXInstallationLabelInstallUpdatePleaseWait")),
                MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds("RemoteOptimizationRFXInstallationLabelInstallUpdateNextStep")),
                MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds()),
            });

        private ReadyCheckListViewModel ReadyCheck
        {
            get => readyCheck;
            set => readyCheck = value;
        }

        /// <summary>
        /// Demo-only progress animation: every 500 ms it adds 2 to 6 (rand.Next(5) gives 0 to 4),
        /// clamped so the last step lands exactly on 100; at 97 a draw of 6 becomes Math.Min(6, 3)
        /// = 3. It then shows the close button and navigates to the success page without touching
        /// any HI or the cloud.
        /// </summary>
        private async void RunSimulation()
        {
            await ResetElements();
            Footer.ButtonList.Clear();
            AddElements(rfxConnectionProgressViewModel);
            var status = rfxConnectionProgressViewModel.ConnectionStatus;
            status.Progress = 0;
            RosStylingHelper.UpdateStatusText(status);
            status.DisplayProgress = true;

            var rand = new Random();
            while (status.Progress < 100)
            {
                status.Progress += Math.Min(2 + rand.Next(5), 100 - status.Progress);
                DisplayProgress(status);
                await Task.Delay(500);
            }
            AddCloseButton();

            await ShowSuccessAsync();
        }

        /// <summary>
        /// Navigates to the success page with the flow id and action from StateData, then logs the
        /// success tracking event.
        /// </summary>
        private async Task ShowSuccessAsync()
        {
            await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<RftSuccessViewModel, PageViewModelInitArguments>(new PageViewModelInitArguments { FlowId = StateData.Id, InstallAction = StateData.Action });
            Tracker.RSREvent().FineTuningInstalled(GetStateDataAction(), "Installation Complete", "Success", "N/A");
        }

        private async Task RunInstallation(RftInstallationData data)
        {
            await InstallRft(data);
        }

        /// <summary>
        /// Full install attempt; it is also re-entered from RftRebootNeededInstance.ReportSucceeded
        /// after a retry, so every step resets the page and builds fresh tasks and reporters.
        /// </summary>
        private async Task InstallRft(RftInstallationData data)
        {
            // Handed to every apply task; WhenAllOrError cancels it as soon as any apply task
            // faults or is cancelled, so the remaining HIs can stop.
            var installRftCts = new CancellationTokenSource();
            await ResetElements();
            progressReporter = new CompositeProgressReporter<double>();
            // Each HI's reporter is added to this composite in AddApplyPackageTask, and the
            // handler shows the lowest of them, so the bar follows the slowest HI.
            progressReporter.ProgressChanged += ProgressReporter_ProgressChanged;
            try
            {
                var rftId = data.RFXInfo.RFTID;
                Footer.ButtonList.Clear();
                var verificationMessage = MessagePageElementViewModel.CreateDefaultCenteredWithText(new StringsIds());
                verificationMessage.Message.FontStyle = verificationMessage.Message.FontStyle.Bolded();
                var detailMessage = MessagePageElementViewModel.CreateDefaultCenteredWithText(new StringsIds());
                conDisplayHelper.UpdateProgressDisplay(rfxConnectionProgressViewModel);
                AddElements(rfxConnectionProgressViewModel, verificationMessage, detailMessage);
                var status = rfxConnectionProgressViewModel.ConnectionStatus;
                status.Progress = 0;
                RosStylingHelper.UpdateStatusText(status);
                status.DisplayProgress = true;
                var applyRftTasks = new List<Task>();
                var postActionTasks = new List<Task>();

                // Either side may be null for a single-HI registration; the package loop and
                // VerifyConnectedHIs skip null entries.
                var hiLeft = CloudManager.CurrentRegistrationInfo.HILeftInfo;
                var hiRight = CloudManager.CurrentRegistrationInfo.HIRightInfo;
                CyveZo.App.Cloud.HearingInstrumentInfo[] hiArray = new[] { hiLeft, hiRight };
                // Retry does not reinstall directly: it shows a ready check whose confirm callback
                // reboots through RebootAndContinueAsync, and the reboot success path calls
                // InstallRft again with the same data.
                Action retryAction = async () =>
                {
                    ReadyCheck = new ReadyCheckListViewModel(Footer, async () => { await RebootAndContinueAsync(data, rftId, hiLeft, hiRight); }, Elements, null)
                    {
                        CancelButtonCommand = CreateCancelReadyCheckCommand(rftId, hiLeft, hiRight),
                    };
                    ReadyCheck.Refresh();
                };

                if (delayRetry)
                {
                    delayRetry = false;
                    // Small delay before retrying to protect against too many calls at once in case of continuous operation requests
                    await Task.Delay((int)TimeSpan.FromSeconds(retryDelayInSeconds).TotalMilliseconds);
                }

                var hm = Mvx.IoCProvider.GetSingleton<IHearingModel>();
                // Non-null when the number of paired HIs differs from the number of non-null
                // registered HIs; e.g. two registered but one paired gives an error shown as final
                // (allowRetry false) and sets delayRetry for the next attempt.
                VerifyConnectedHIsResult? result = VerifyConnectedHIs(hm, hiArray);
                if (result != null)
                {
                    delayRetry = true;
                    ShowException(result?.Header, result?.Message, result?.FinalErrorHeader, result?.FinalErrorMessage, retryAction, rftId, hiLeft, hiRight, allowRetry: false, showErrors: true, reportError: false);
                    return;
                }

                // Demo mode waits 1.5 seconds and adds no post actions, so the later post-action
                // phase has nothing to run.
                if (IsInDemoMode)
                {
                    applyRftTasks.Add(Task.Run(async () => { await Task.Delay(1500); }));
                }
                else
                {
                    // Create any tasks needed to download packages for our HIs
                    foreach (var hiInfo in hiArray.Where(x => x != null))
                    {
                        logger.Trace("Creating package for hi – {0}", new LogArgumentDeferred(() => JsonConvert.SerializeObject(hiInfo)));

                        RFXPackageInfo pkg = null;
                        try
                        {
                            // An exception while building a package is logged and treated like a
                            // missing package below.
                            pkg = await CreatePackage(data, hiInfo, postActionTasks);
                        }
                        catch (Exception e)
                        {
                            logger.Error(e, "Failed to create packages with exception");
                        }

                        if (pkg != null)
                        {
                            // Starts the apply for this HI straight away; the tasks are awaited
                            // together after the loop.
                            AddApplyPackageTask(hiInfo, pkg, applyRftTasks, installRftCts.Token);
                        }
                        else
                        {
                            logger.Trace("WARNING: No package found for hi {0}", new LogArgumentDeferred(() => JsonConvert.SerializeObject(hiInfo)));
                            // A missing package for any HI ends the attempt with the final error
                            // and no retry, and AddCloseButton replaces any close button
                            // ShowException already added, so only one remains.
                            ShowException(null, null, new StringsIds("ROSRftInstallationFailedTitleLabel"), conDisplayHelper.InstallationFailedPleaseRestart, retryAction, rftId, hiLeft, hiRight, allowRetry: false);
                            AddCloseButton();
                            return;
                        }
                    }
                }

                // Wait (in the background) for all tasks to complete. Can't use e.g. WhenAny here due to risk of applying the same RFT again if interrupted. The PM stack should be able to manage this...

                var resultTask = WhenAllOrError<Task[]>(installRftCts, applyRftTasks.ToArray());
                try
                {
                    // The failure is read from resultTask.Exception just after, so the exception
                    // from the await is ignored here.
                    await resultTask;
                }
                catch (Exception) // everything is accounted for using the aggregate exception
                {
                }

                // Install failure: retry is offered, and cancel is offered only when the HI count
                // still matches and every connected HI's apply task faulted; e.g. with two HIs and
                // one faulted task, rebootFail is false and no cancel button is shown.
                if (resultTask.Exception != null)
                {
                    LogAggregateException(resultTask.Exception);
                    var notification = true;
                    var rebootFail = true;
                    if (notification)
                    {
                        var connectedHIs = CloudManager.CurrentRegistrationInfo.HearingInstrumentInfos.ToArray();
                        VerifyConnectedHIsResult? innerResult = VerifyConnectedHIs(hm, connectedHIs);
                        rebootFail = innerResult == null && applyRftTasks.Count(t => t.IsFaulted) == connectedHIs.Length;
                    }

                    ShowException(new StringsIds("RemoteOptimizationRFXInstallationLabelTitleInstallUpdateWentWrong"),
                                    new StringsIds("RemoteOptimizationRFXInstallationLabelThereWasAProblemInstalling"),
                                    new StringsIds("ROSRftInstallationFailedTitleLabel"),
                                    conDisplayHelper.InstallationFailedPleaseRestartHiAndTryLaterMessage,
                                    retryAction,
                                    rftId,
                                    hiLeft,
                                    hiRight,
                                    allowRetry: notification,
                                    allowCancel: rebootFail,
                                    showErrors: false,
                                    debugMessageAppendix: resultTask.Exception.InnerException.Message);
                    return;
                }

                // After all applies succeed a retry is no longer meaningful, so any earlier retry
                // button is removed.
                if (retryBtn != null)
                {
                    Footer.ButtonList.Remove(retryBtn);
                }

                // The post actions were created unstarted in CreatePackage and run only here,
                // after every apply succeeded, so rollback info and applied-package markers are
                // written only for a complete install.
                Task[] tasks = new Task[postActionTasks.Count];
                for (var i = 0; i < tasks.Length; i++)
                {
                    tasks[i] = RunIt(postActionTasks[i]);
                }
                var postActionsTask = Task.WhenAll(tasks);
                try
                {
                    await postActionsTask;
                }
                catch (Exception) // everything is accounted for using the aggregate exception
                {
                }

                // A failing post action is reported with the restored-message text and, through
                // the ShowException defaults, still offers retry and cancel.
                if (postActionsTask.Exception != null)
                {
                    LogAggregateException(postActionsTask.Exception);
                    ShowException(null,
                        new StringsIds("ROSRftInstallationFailedAndRestoredMessageLabel"),
                        null,
                        null,
                        retryAction,
                        rftId,
                        hiLeft,
                        hiRight,
                        reportError: true);
                    return;
                }

                try
                {
                    // Timeout or any other exception while waiting for the HIs to come back is
                    // treated as a final failure with a close button.
                    await WaitForReconnect(TimeSpan.FromMinutes(1));
                }
                catch (Exception x)
                {
                    logger.Error(x, x.Message);
                    ShowException(null,
                                    null,
                                    new StringsIds("ROSRftInstallationFailedTitleLabel"),
                                    conDisplayHelper.InstallationFailedAndRestoredMessage,
                                    null,
                                    rftId,
                                    hiLeft,
                                    hiRight,
                                    allowRetry: false,
                                    reportError: true);
                    AddCloseButton();
                    return;
                }

                // in case the user opts to go back and cancel after install above... deactivate
                reportFailureAction = null;

                // Status and cache updates wait until no connected HI is batch updating, then the
                // close button is added before navigating to the success page.
                await WaitWhileBatchUpdating();
                await UpdateRftStatus(data, hiLeft, hiRight);
                AddCloseButton();
                ShowSuccessAsync();
            }
            finally
            {
                // Runs on every exit path, including the early returns above, so the handler never
                // outlives this attempt's reporter.
                progressReporter.ProgressChanged -= ProgressReporter_ProgressChanged;
                progressReporter.Dispose();
                progressReporter = null;
            }
        }

        /// <summary>
        /// Cancel button for the ready check; it only opens the confirmation dialog, which decides
        /// whether to end with the final error.
        /// </summary>
        private IMvxCommand CreateCancelReadyCheckCommand(string rftId, CyveZo.App.Cloud.HearingInstrumentInfo hiLeft, CyveZo.App.Cloud.HearingInstrumentInfo hiRight)
        {
            return new SimplePageButtonCommand(
                _ =>
                {
                    logger.Trace("User cancelled the ready check");
                    DisplayCancelConfirmation(rftId, hiLeft, hiRight);
                },
                _ => true);
        }

        /// <summary>
        /// Waits for the given tasks and fails fast: a continuation on each task records the first
        /// fault or cancellation in killWork and cancels cts so the other tasks can stop. The loop
        /// awaits each continuation in turn, so it returns only after every task has finished; then
        /// WhenAny completes with killWork's fault or cancellation if one was recorded, otherwise
        /// with WhenAll. With no tasks the loop is skipped and WhenAll completes at once.
        /// </summary>
        private async Task WhenAllOrError<TResult>(CancellationTokenSource cts, params Task[] tasks)
        {
            var killWork = new TaskCompletionSource<TResult[]>();

            // Store continuation for fail fast
            foreach (var t in tasks)
            {
                await t.ContinueWith(ant =>
                {
                    if (ant.IsCanceled)
                    {
                        killWork.TrySetCanceled();
                        cts.Cancel();
                    }
                    else if (ant.IsFaulted)
                    {
                        // Only the first fault is kept, since TrySetException does nothing once
                        // killWork is already completed; the caller sees it as the inner exception
                        // of the returned task.
                        killWork.TrySetException(ant.Exception.InnerException);
                        cts.Cancel();
                    }
                });
            }

            await await Task.WhenAny(killWork.Task, Task.WhenAll(tasks));
        }

        /// <summary>
        /// Task.Yield returns control to the caller first, so the loop in InstallRft creates every
        /// RunIt task before any post action runs; RunSynchronously then executes the unstarted
        /// task on the current context and throws if the task was already started.
        /// </summary>
        private async Task RunIt(Task task)
        {
            await Task.Yield();
            task.RunSynchronously();
        }

        /// <summary>
        /// Replaces all page elements with a caption, the given message and sub-message, and the
        /// shared progress element.
        /// </summary>
        private void ShowMessage(StringsIds msg, StringsIds subMsg = null)
        {
            Elements.Reload(new PageElementViewModel[]
            {
                MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds()),
                MessagePageElementViewModel.CreateCaptionHeaderWithText(msg),
                MessagePageElementViewModel.CreateHeaderMessageWithText(subMsg),
                rfxConnectionProgressViewModel,
            });
        }

        /// <summary>
        /// Marks the finished RFT: rollback actions map to Rollback_306 with a rollback
        /// notification, everything else to Delivered_303 with an update notification. The cloud
        /// update is skipped in demo mode and its failure only logged; the local cache update by
        /// StateData.RfxId is likewise only traced on failure.
        /// </summary>
        private async Task UpdateRftStatus(RftInstallationData data, CyveZo.App.Cloud.HearingInstrumentInfo leftHi, CyveZo.App.Cloud.HearingInstrumentInfo rightHi)
        {
            RFTStatus status = RFTStatus.Delivered_303;
            var showNotification = Mvx.IoCProvider.GetSingleton<HomeNotificationData>();
            var stateAction = StateData.Action;
            switch (stateAction)
            {
                case PageViewModelAction.RollBack:
                case PageViewModelAction.RollBackDispenser:
                    showNotification.NotificationType = HomeNotificationType.Rollback;
                    status = RFTStatus.Rollback_306;
                    break;

                default:
                    showNotification.NotificationType = HomeNotificationType.Update;
                    status = RFTStatus.Delivered_303;
                    break;
            }

            if (!IsInDemoMode)
            {
                // Update the cloud RFT status - don't break everything if this fails... we have some alerting in place to handle this case
                try
                {
                    await CloudManager.RFT.SetRFTStatusAsync(data.RFXInfo.RFTID, status);
                }
                catch (Exception e)
                {
                    logger.Error(e, "Updating cloud status failed");
                }
            }

            // Update the local status for the last RFT, useful for right orchestration with pending RFTs which may need same or similar updated packages
            try
            {
                RftCache.GetByRftId(StateData.RfxId).RFTStatus = status;
                RftCache.Save();
            }
            catch (Exception e)
            {
                logger.Trace(e, "Failed to update the local RFT cache with new status {0}", status);
            }

            showNotification.ShowNotification = true;

            // Apply rollback data
            foreach (var hiInfo in new[] { leftHi, rightHi })
            {
                if (hiInfo == null)
                    continue;

                var rftCacheEntry = RftCache[hiInfo.HIIDAsString];

                if (rftCacheEntry != null)
                {
                    rftCacheEntry.LastFittedId = GetLastFittedId(hiInfo);
                    RftCache.Save(); // Should save due to event of add HI
                }
            }
        }

        /// <summary>
        /// Rebuilds the default page content from CreateItems, drops the ready check and disposes
        /// the reboot instance left from a previous attempt.
        /// </summary>
        private async Task ResetElements()
        {
            var newPageElements = await CreateItems();
            RemoveElements(Elements.ToArray());
            AddElements(newPageElements);
            ReadyCheck = null;
            rebootNeededInstance?.Dispose();
        }

        /// <summary>
        /// Matches the registered HI by HIID (First throws InvalidOperationException if none
        /// matches), gives it its own progress reporter inside the composite, and starts the apply
        /// with the shared cancellation token.
        /// </summary>
        private void AddApplyPackageTask(CyveZo.App.Cloud.HearingInstrumentInfo hiInfo, CyveZo.App.Cloud.RFXPackageInfo pkg, List<Task> applyRftTasks, CancellationToken token)
        {
            var hi = CloudManager.CurrentRegistrationInfo.HearingInstruments.First(x => x.Info.HIID.CompareTo(hiInfo.HIID) == 0);
            var progressByHi = new ProgressReporter<double>();
            progressReporter.ProgressReporters.Add(progressByHi);
            applyRftTasks.Add(hi.ApplyRemoteFineTuningPackageAsync(pkg.AuthenticationData, pkg.PayloadData, progressByHi, token));
        }

        /// <summary>
        /// Chooses the package by StateData.Action: RollBack and RollBackDispenser need stored
        /// rollback info, any other action takes the latest package from the details. Rollback info
        /// counts only when its LastFittedId equals the HI's current one; e.g. stored 7 against
        /// current 8 drops it, so a rollback returns null and the install stops. The queued post
        /// action is created unstarted and runs only after every apply succeeded.
        /// </summary>
        private async Task<RFXPackageInfo> CreatePackage(RftInstallationData data, CyveZo.App.Cloud.HearingInstrumentInfo hiInfo, List<Task> postActionTasks)
        {
            // See if any rollback data is present for this HI
            if (!data.RollBackData.TryGetValue(hiInfo.HIIDAsString, out var rollBackInfo))
            {
                rollBackInfo = null;
            }

            if (rollBackInfo != null && (!rollBackInfo.LastFittedId.HasValue || rollBackInfo.LastFittedId.Value != hiInfo.LastFittedId))
            {
                rollBackInfo = null;
            }

            RFXPackageInfo pkg = null;
            switch (StateData.Action)
            {
                case PageViewModelAction.RollBack:
                    if (rollBackInfo == null)
                    {
                        logger.Trace("Found no rollback to previous info for {0} HIID {1}", hiInfo.EarSide, hiInfo.HIIDAsString);
                        return null;
                    }

                    pkg = rollBackInfo.RollbackPackage;
                    postActionTasks.Add(new Task(() => { rollBackInfo.AppliedPackage = RftRollBackAppliedPackage.Rollback; }));

                    break;

                case PageViewModelAction.RollBackDispenser:
                    if (rollBackInfo == null)
                    {
                        logger.Trace("Found no rollback to dispenser info for {0} HIID {1}", hiInfo.EarSide, hiInfo.HIIDAsString);
                        return null;
                    }
                    pkg = rollBackInfo.DispenserPackage;
                    postActionTasks.Add(new Task(() => { rollBackInfo.AppliedPackage = RftRollBackAppliedPackage.Dispenser; }));

                    break;

                default:
                    pkg = data.DetailsInfo.GetLatestPackageForHi(hiInfo.HIID);
                    postActionTasks.Add(new Task(() => { ApplyRftUpdatePostAction(data, hiInfo); }));

                    break;
            }

            logger.Trace("Created an install package for hi – HIID: \"{0}\", BTAddress: \"{1}\". Rollback info – RFTId: {2}",
                hiInfo.HIIDAsString, hiInfo.BluetoothAddress, rollBackInfo?.RftId);

            return pkg;
        }

        /// <summary>
        /// Waits (up to the given timeout) for the HI's to reconnect
        /// </summary>
        private async Task WaitForReconnect(TimeSpan timeout)
        {
            var watch = new Stopwatch();
            var hm = Mvx.IoCProvider.GetSingleton<IHearingModel>();

            watch.Start();
            var status = rfxConnectionProgressViewModel.ConnectionStatus;
            status.Progress = BootProgressOffset;

            while (!hm.CurrentHearingSystem.HearingSystemFullyConnected() && (watch.Elapsed < timeout))
            {
                // Example: slowest HI at 0.4 gives 50 + Convert.ToInt32(40 * 0.5) = 70; the value
                // is only applied when it is higher, so the bar never moves back.
                var newProgress = BootProgressOffset + Convert.ToInt32(hm.CurrentHearingSystem.GetPairedHearingInstruments().Min(x => x.ConnectingProgress * 100) * BootProgressFactor);
                if (newProgress > status.Progress)
                {
                    status.Progress = newProgress;
                    logger.Trace("Rebooting, progress = {0}", status.Progress);
                }

                RosStylingHelper.UpdateStatusText(status);
                await Task.Delay(100);
            }

            if (!hm.CurrentHearingSystem.HearingSystemFullyConnected())
            {
                throw new TimeoutException(Resources.Strings.RemoteOptimizationRFXInstallationLabelFailedToReconnect);
            }

            // Many apply/rollback packages change program 10 names – we force a broadcast of this event here for all HIs to ensure the UI isn't stuck with old names
            foreach (var hi in hm.CurrentHearingSystem.GetConnectedHearingInstruments())
            {
                // We merely get and set the program name to ensure the event is broadcast
                var prog10 = hi.GetProgramForIndex(ProgramIndex.Program10);
                var name = prog10.Name;
                prog10.Name = name;
            }

            // Reaching here means every HI reconnected, so progress is completed and the check
            // mark is shown.
            status.Progress = 100;
            RosStylingHelper.UpdateStatusText(status);
            status.EnableCheckMark = true;
            logger.Trace("Reboot completed");
        }

        /// <summary>
        /// Logs every inner exception separately so no HI's failure is lost from the log.
        /// </summary>
        private static void LogAggregateException(AggregateException exception)
        {
            foreach (var ex in exception.InnerExceptions)
            {
                logger.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Polls every 100 ms with no timeout until no connected HI reports IsBatchUpdating.
        /// </summary>
        private async Task WaitWhileBatchUpdating()
        {
            logger.Trace("WaitWhileBatchUpdating: waiting");
            var hm = Mvx.IoCProvider.GetSingleton<IHearingModel>();
            while (hm.CurrentHearingSystem.GetConnectedHearingInstruments().Where(hi => hi.IsBatchUpdating).Any())
            {
                await Task.Delay(100);
            }
            logger.Trace("WaitWhileBatchUpdating: done");
        }

        /// <summary>
        /// Each dialog button only sets the cancel flag and closes the dialog; the dismissal
        /// callback reads it afterwards, so only the confirm button leads to the final error, and
        /// dismissing any other way leaves the flag false and does nothing.
        /// </summary>
        private void DisplayCancelConfirmation(string rftId, CyveZo.App.Cloud.HearingInstrumentInfo hiLeft, CyveZo.App.Cloud.HearingInstrumentInfo hiRight)
        {
            bool cancel = false;
            Action<DialogViewModel> onDialogDismissed = dlg =>
            {
                if (cancel)
                {
                    ShowException(new StringsIds("RemoteOptimizationRFXInstallationLabelTitleInstallUpdateWentWrong"),
                                  new StringsIds("RemoteOptimizationRFXInstallationLabelThereWasAProblemInstalling"),
                                  new StringsIds("ROSRftInstallationFailedTitleLabel"),
                                  conDisplayHelper.InstallationFailedPleaseRestart,
                                  retryAction: null,
                                  rftId,
                                  hiLeft,
                                  hiRight,
                                  allowRetry: false,
                                  allowCancel: false,
                                  showErrors: false,
                                  debugMessageAppendix: "User cancelled ready check",
                                  reportError: true);
                }
            };

            var cancelCommand = new MvxCommand(() => cancel = true);
            var declineCommand = new MvxCommand(() => cancel = false);

            var buttons = new List<DialogButtonViewModel>
            {
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("RFXInstallationErrorAbortNotificationConfirmButtonText"), cancelCommand, isCloseButton: true),
                DialogViewModelInitArguments.CreateBoldButton(new StringsIds("RFXInstallationErrorAbortNotificationDeclineButtonText"), declineCommand, isCloseButton: true),
            };

            DialogViewModel.ShowDialog(
                new StringsIds("RFXInstallationErrorAbortNotificationTitle"),
                new StringsIds("RFTInstallationErrorAbortNotificationBody"),
                buttons,
                float.NaN,
                DialogPlacement.NotSet,
                null,
                false,
                onDialogDismissed,
                false,
                GNOrientation.Horizontal,
                UITestIDs.DialogBoxHiInstallationAbort,
                null,
                false,
                false);
        }

        /// <summary>
        /// Sends any pending failure report before leaving, then closes the ROSCacheHelper apply
        /// scope opened in the constructor.
        /// </summary>
        protected override void NavigationWillOccur()
        {
            base.NavigationWillOccur();
            if (reportFailureAction != null)
            {
                reportFailureAction();
            }
            ROSCacheHelper.EndApplyRft();
        }

        /// <summary>
        /// Central failure display: clears the page and footer, then shows a header, message and
        /// the progress element. Without a header it falls back to an install or rollback failed
        /// title chosen by StateData.Action. When retry is not allowed or the count passes
        /// MaxFailureCount, the final header and message (or their defaults) replace the given ones
        /// and a close button replaces retry. Cancel is added independently when allowCancel is
        /// true.
        /// </summary>
        private async void ShowException(StringsIds header,
                                         StringsIds message,
                                         StringsIds finalErrorHeader,
                                         StringsIds finalErrorMessage,
                                         Action retryAction,
                                         string rftId,
                                         CyveZo.App.Cloud.HearingInstrumentInfo hiLeft,
                                         CyveZo.App.Cloud.HearingInstrumentInfo hiRight,
                                         bool allowRetry = true,
                                         bool allowCancel = true,
                                         bool showErrors = false,
                                         string debugMessageAppendix = null,
                                         bool reportError = true)
        {
            rfxConnectionProgressViewModel.HideErrors = !showErrors;
            conDisplayHelper.UpdateProgressDisplay(rfxConnectionProgressViewModel);

            var tempHeader = header ?? (StateData.Action == PageViewModelAction.Apply ?
                                        new StringsIds("ROSRftInstallationFailedTitleLabel") + ": " :
                                        new StringsIds("ROSRollbackFailedTitleLabel") + ": ");

            RemoveElements(Elements.ToArray());
            Footer.ButtonList.Clear();

            // The first call with reportError, outside demo mode and with at least one HI, arms
            // the deferred cloud report; later calls do not re-arm it.
            currentFailureCount++;
            if (reportError && !IsInDemoMode && currentFailureCount == 1)
            {
                // Only report failure if an RFX has applied to an HI
                if (hiLeft != null || hiRight != null)
                {
                    reportFailureAction = async () =>
                    {
                        logger.Trace("Install RFT failed. Updating cloud status.");
                        // Records the ready check reason when a ready check exists, so failures
                        // after a retry carry the reason the user saw.
                        Tracker.RSREvent().FineTuningInstalled(GetStateDataAction(), "N/A", "Fail", ReadyCheck == null ? "Unknown" : ReadyCheck.GetReadyCheckReason());
                        try
                        {
                            await CloudManager.RFT.SetRFTStatusAsync(rftId, RFTStatus.Failed_305);
                        }
                        catch (Exception e)
                        {
                            logger.Error(e, "Failed to update cloud status to failed.");
                        }
                    };
                }
            }
            // A non-reported failure withdraws any report armed earlier, so the page only reports
            // when the latest failure asked for it.
            if (!reportError)
            {
                reportFailureAction = null;
            }

            if (!allowRetry || currentFailureCount > MaxFailureCount)
            {
                tempHeader = finalErrorHeader ?? new StringsIds("ROSRftInstallationFailedTitleLabel");
                message = finalErrorMessage ?? new StringsIds("ROSRftInstallationFailedAndRestoredMessageLabel");
                if (retryBtn != null)
                {
                    Footer.ButtonList.Remove(retryBtn);
                }

                // Final state: the progress bar is hidden and the check mark is switched to the
                // fail icon in the theme's alert colour.
                rfxConnectionProgressViewModel.ConnectionStatus.DisplayProgress = false;
                rfxConnectionProgressViewModel.ConnectionStatus.CheckMark = new IconViewModel
                {
                    IconName = "con_middle_fail",
                    NormalColor = SharedThemeManager.LightTheme.Alert,
                };

                rfxConnectionProgressViewModel.ConnectionStatus.Success = true;
                rfxConnectionProgressViewModel.ConnectionStatus.EnableCheckMark = true;
                AddCloseButton();
            }
            else
            {
                AddRetryButton(retryAction);
            }

            if (allowCancel)
            {
                Footer.AddButton(CreateCancelButton(Alignment.Right));
            }

            AddElements(
                MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds()),
                MessagePageElementViewModel.CreateHeaderWithText(tempHeader),
                MessagePageElementViewModel.CreateHeaderMessageWithText(message),
                MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds()),
                rfxConnectionProgressViewModel);
        }

        /// <summary>
        /// Replaces the previous retry button so the footer never shows two of them.
        /// </summary>
        private void AddRetryButton(Action retryAction)
        {
            if (retryBtn != null)
            {
                Footer.ButtonList.Remove(retryBtn);
            }

            var command = new SimplePageButtonCommand(_ => retryAction(), _ => true);
            var content = CreateBoldButtonLabel(new StringsIds("RemoteOptimizationRFXInstallationRetryButtonText"));
            retryBtn = CreateButton(command, content, null, ToolbarButtonType.Standard, Alignment.Center, Alignment.Left);
            Footer.AddButton(retryBtn);
        }

        /// <summary>
        /// Adds the close button, replacing any earlier one so repeated calls leave a single
        /// button; pressing it logs the tracking event, ends the flow and closes the launching view
        /// if one was recorded.
        /// </summary>
        private void AddCloseButton()
        {
            if (StateData?.Wizard != null)
            {
                // Sets the wizard status to last step, not necessary but you never know at what step you were when opening :)
                StateData.Wizard.CurrentStep = StateData.Wizard.Steps.Count - 1;
            }

            if (closeBtn != null)
            {
                Footer.ButtonList.Remove(closeBtn);
            }

            var command = new SimplePageButtonCommand(async _ =>
            {
                var launcher = StateData.LauncherParent;        // because of CancelFlow resetting StateData we will need to store this here for navigation
                Tracker.RSREvent().FineTuningInstalled(GetStateDataAction(), "Installation Complete", "Success", "N/A");
                CancelFlow();
                if (launcher != null)
                {
                    await NavigationService.Close(launcher);
                }
            }, _ => true);

            var content = CreateBoldButtonLabel(new StringsIds("RemoteOptimizationRFXInstallationLabelCloseAfterInstall"));
            closeBtn = CreateButton(command, content, null, ToolbarButtonType.Standard, Alignment.Center, Alignment.Left);
            Footer.AddButton(closeBtn);
        }

        /// <summary>
        /// Runs as a post action after a successful apply and stores, per HIID string, the
        /// dispenser and rollback packages a later rollback will need; LastFittedId is not set here
        /// and is filled in by UpdateRftStatus, which runs after the post actions.
        /// </summary>
        private void ApplyRftUpdatePostAction(RftInstallationData data, CyveZo.App.Cloud.HearingInstrumentInfo hiInfo)
        {
            logger.Trace("Running ApplyRftPostAction");

            var info = new RftRollBackInfo();
            info.DispenserPackage = data.DetailsInfo.GetLatestDispenserPackageForHi(hiInfo.HIID);
            info.RollbackPackage = data.DetailsInfo.GetLatestRollBackPackageForHi(hiInfo.HIID);
            info.RftId = StateData.RfxId;
            info.HIID = hiInfo.HIIDAsString;

            logger.Trace("Saving roll back info for {0} HIID {1}", hiInfo.EarSide, hiInfo.HIIDAsString);
            logger.Trace("DispenserPackage: {0}", info.DispenserPackage == null ? "No" : "Yes");
            logger.Trace("RollbackPackage: {0}", info.RollbackPackage == null ? "No" : "Yes");

            RftCache[hiInfo.HIIDAsString] = info;
        }

        /// <summary>
        /// Retrieves the LastFittedId for the given <paramref name="hiInfo"/> ID.
        /// </summary>
        /// <param name="hiInfo"></param>
        /// <returns>The LastFittedId for the HI specified by the given <paramref name="hiInfo"/>. If no match found, <c>null</c> is returned.</returns>
        private ulong? GetLastFittedId(CyveZo.App.Cloud.HearingInstrumentInfo hiInfo)
        {
            foreach (var info in Mvx.IoCProvider.GetSingleton<IHearingModel>().CurrentHearingSystem.GetPairedHearingInstruments().Select(x => x.ToInfo()))
            {
                if (info.HIIDAsString == hiInfo.HIIDAsString)
                {
                    return info.LastFittedId;
                }
            }

            return null;
        }

        /// <summary>
        /// Compares counts only, not identities: paired HIs against non-null registered entries;
        /// e.g. registration with only the left HI and one paired HI passes.
        /// </summary>
        private VerifyConnectedHIsResult? VerifyConnectedHIs(IHearingModel hm, CyveZo.App.Cloud.HearingInstrumentInfo[] hiArray)
        {
            var numConnectedHIs = hm.CurrentHearingSystem.GetPairedHearingInstruments().Count;
            var numRftHIs = hiArray.Where(x => x != null).Count();
            if (numConnectedHIs != numRftHIs)
            {
                return new VerifyConnectedHIsResult
                {
                    Header = new StringsIds("RemoteOptimizationRFXInstallationLabelTitleInstallUpdateWentWrong"),
                    Message = conDisplayHelper.InstallationFailedPleaseRestart,
                    FinalErrorHeader = new StringsIds("ROSRftInstallationFailedTitleLabel"),
                    FinalErrorMessage = conDisplayHelper.InstallationFailedPleaseRestartHiAndTryLaterMessage,
                };
            }
            return null;
        }

        /// <summary>
        /// Used as a nullable result, so null from VerifyConnectedHIs means the counts matched and
        /// no error texts are needed.
        /// </summary>
        private struct VerifyConnectedHIsResult
        {
            public StringsIds Header;
            public StringsIds Message;
            public StringsIds FinalErrorHeader;
            public StringsIds FinalErrorMessage;
        }

        private void DisplayProgress(ConnectionProgress.ConnectionProgressViewModel status)
        {
            RosStylingHelper.UpdateStatusText(status);
        }

        /// <summary>
        /// Disposes the reboot instance only when the view is finishing, not on a temporary
        /// destroy.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);
            if (viewFinishing)
            {
                rebootNeededInstance?.Dispose();
                rebootNeededInstance = null;
            }
        }

        /// <summary>
        /// Maps the apply phase onto the first half of the bar: the lowest HI progress is halved,
        /// so a minimum of 0.6 gives 0.3 and Progress 30. Progress never goes back and is capped at
        /// 100.
        /// </summary>
        private void ProgressReporter_ProgressChanged(object sender, EventArgs e)
        {
            const double progressFactor = 0.5;
            var pct = (sender as CompositeProgressReporter<double>).MinValue() * progressFactor;
            var valueRef = rfxConnectionProgressViewModel.ConnectionStatus;
            var newValue = Math.Max(valueRef.Progress, Convert.ToInt32((pct * 100)));
            if (newValue != valueRef.Progress)
            {
                valueRef.Progress = Math.Min(newValue, 100);
                DisplayProgress(valueRef);
            }
        }

        /// <summary>
        /// Replaces any earlier reboot instance and starts a new state machine; its outcome returns
        /// through RftRebootNeededInstance's ReportSucceeded, ReportCancelled or ReportFailed.
        /// </summary>
        private async Task RebootAndContinueAsync(RftInstallationData data, string rftId, CyveZo.App.Cloud.HearingInstrumentInfo hiLeft, CyveZo.App.Cloud.HearingInstrumentInfo hiRight)
        {
            rebootNeededInstance?.Dispose();
            rebootStateMachine = new RebootNeededStateMachine();
            rebootNeededInstance = new RftRebootNeededInstance(rebootStateMachine, rftId, hiLeft, hiRight) { Page = this, InstallVM = this, InstallData = data };
            rebootStateMachine.Initialise(rebootNeededInstance, true);
        }

        /// <summary>
        /// Clears pending RFT push notifications through the notification checker each time this
        /// view model is created.
        /// </summary>
        private void ClearRFTPushNotifications()
        {
            //Early attempt to clear pending RFT push notifications when opening RFT flow, unfortunately it is to early as this view will be created for all wizard steps
            Mvx.IoCProvider.GetSingleton<IRosNotificationChecker>().ClearPendingRosNotifications(RosRemoteNotificationType.RFT);
        }

        /// <summary>
        /// Connects the reboot state machine back to this page: it keeps the RFT id and HIs for
        /// error reporting, and the page and install data for continuing the install.
        /// </summary>
        public class RftRebootNeededInstance : RebootNeededInstance
        {
            private readonly string rftId;
            private readonly CyveZo.App.Cloud.HearingInstrumentInfo hiLeft;
            private readonly CyveZo.App.Cloud.HearingInstrumentInfo hiRight;

            public RftRebootNeededInstance(RebootNeededStateMachine sm, string rftId, CyveZo.App.Cloud.HearingInstrumentInfo hiLeft, CyveZo.App.Cloud.HearingInstrumentInfo hiRight) : base(sm)
            {
                this.hiRight = hiRight;
                this.hiLeft = hiLeft;
                this.rftId = rftId;
            }

            public InstallationViewModel InstallVM { get; set; }
            public RftInstallationData InstallData { get; set; }

            protected override StringsIds CancelDialogMessage => new StringsIds("RFTInstallationErrorAbortNotificationBody");

            /// <summary>
            /// A successful reboot resumes the flow by running the full InstallRft again with the
            /// stored install data.
            /// </summary>
            public override async void ReportSucceeded()
            {
                base.ReportSucceeded();
                await InstallVM.InstallRft(InstallData);
            }

            /// <summary>
            /// A cancelled reboot ends the flow with the final error, no retry or cancel, and a
            /// reported failure.
            /// </summary>
            public override void ReportCancelled()
            {
                base.ReportCancelled();
                InstallVM.ShowException(new StringsIds("RemoteOptimizationRFXInstallationLabelTitleInstallUpdateWentWrong"),
                                new StringsIds("RemoteOptimizationRFXInstallationLabelThereWasAProblemInstalling"),
                                new StringsIds("ROSRftInstallationFailedTitleLabel"),
                                InstallVM.conDisplayHelper.InstallationFailedPleaseRestart,
                                null,
                                rftId,
                                hiLeft,
                                hiRight,
                                allowRetry: false,
                                allowCancel: false,
                                showErrors: false,
                                debugMessageAppendix: "User cancelled reboot",
                                reportError: true);
            }

            /// <summary>
            /// A failed reboot ends the flow the same way as a cancel, differing only in the debug
            /// text.
            /// </summary>
            public override void ReportFailed()
            {
                base.ReportFailed();
                InstallVM.ShowException(new StringsIds("RemoteOptimizationRFXInstallationLabelTitleInstallUpdateWentWrong"),
                                new StringsIds("RemoteOptimizationRFXInstallationLabelThereWasAProblemInstalling"),
                                new StringsIds("ROSRftInstallationFailedTitleLabel"),
                                InstallVM.conDisplayHelper.InstallationFailedPleaseRestart,
                                null,
                                rftId,
                                hiLeft,
                                hiRight,
                                allowRetry: false,
                                allowCancel: false,
                                showErrors: false,
                                debugMessageAppendix: "RFT reboot failed",
                                reportError: true);
            }
        }
    }
}
