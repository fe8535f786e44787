/*
 * Routes incoming remote push notifications by type and by app state. When the VoIP manager is
 * bound, only a persisted offline counter is bumped. When the app is active, an in-app dialog is
 * shown and badge counts are updated. Otherwise the event is tracked, the offline counter is
 * incremented, and navigation is queued until the hearing system is fully connected and the main
 * screen is ready. HandleAppActivated later folds the persisted offline counts into the badge
 * manager. The same key strings serve both as user-setting keys for the offline counts and as
 * badge-manager keys.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Extensions;
using Gandalf.Managers.VoipManager;
using Gandalf.ROS.Common;
using Gandalf.ROS.RFU;
using Gandalf.ROS.RFU.States;
using Gandalf.ROS.UpdatesAndRequests;
using Gandalf.ViewModels;
using Gandalf.ViewModels.FittingRating;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Persistence;
using Persistence;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf.Extensions;
using MvvmCross;
using MvvmCross.Commands;
using CyveZo.App.Tracking.Gandalf;
using Gandalf.Managers.CloudAgentManager;
using CyveZo.Core.Model;

namespace Gandalf.ROS
{
    public static class RosNotificationHelper
    {
        /// <summary>
        /// Each key names both a persisted offline count (see the count properties below) and a
        /// badge-manager count. RFU and rating badges switch to separate demo keys in demo mode.
        /// </summary>
        const string RftPushCountKey = "RftPushCountKey";
        const string RfuPushCountKey = "RfuPushCountKey";
        const string RftRatingPushCountKey = "RftRatingPushCountKey";
        /// <summary>
        /// Resolved again on every access by blocking synchronously on the async singleton lookup,
        /// so each offline-count read or write pays that cost.
        /// </summary>
        private static IPersistenceManager PersistenceManager => Singleton.Get<IPersistenceManager>().GetAwaiter().GetResult();
        /// <summary>
        /// These services are resolved from the MvvmCross IoC container on each access rather than
        /// cached, so they must be registered before any notification is handled.
        /// </summary>
        private static IVoipManager VoipManager => Mvx.IoCProvider.Resolve<IVoipManager>();
        private static IBadgeManager BadgeManager => Mvx.IoCProvider.Resolve<IBadgeManager>();
        private static IFittingRatingRepository FittingRatingRepository => Mvx.IoCProvider.Resolve<IFittingRatingRepository>();
        private static IHearingModel HearingModel => Mvx.IoCProvider.Resolve<IHearingModel>();
        private static ITracker Tracker => Mvx.IoCProvider.Resolve<ITracker>();
        private static MvvmCross.Navigation.IMvxNavigationService NavigationService => Mvx.IoCProvider.Resolve<MvvmCross.Navigation.IMvxNavigationService>();
        private static IGNPresenter Presenter => Mvx.IoCProvider.Resolve<IGNPresenter>();
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger(typeof(RosNotificationHelper));
        /// <summary>
        /// Because the method is async void, callers cannot await it. Its only await is the rating
        /// "Later" branch, so every other path completes synchronously apart from fire-and-forget
        /// navigation. With enable set to false, navigation from the background paths is
        /// suppressed, but counters and tracking still run.
        /// </summary>
        public static async void HandleNotification(IApplicationStateReporter appReporter, RosRemoteNotificationInfo info, string buttonAction = null, bool enable = true)
        {
            Logger.Info($"Received a {info.NotificationType} push notification");

            switch (info.NotificationType)
            {
                case RosRemoteNotificationType.RFT:
                    // The VoIP check comes before the active-state check, so while bound, only the
                    // offline counter moves: no tracking, no dialog and no navigation.
                    if (VoipManager.IsBound)
                    {
                        IncrementRftOfflineCount();
                    }
                    else if (appReporter.IsApplicationActive)
                    {
                        IncrementRftNotificationCount();
                        Tracker.RSREvent().RFTPackageReceived("ForeGround", "Fitting");
                        ShowNewRftDialog();
                    }
                    else
                    {
                        Tracker.RSREvent().RFTPackageReceived("BackGround", "Fitting");
                        Logger.Info("Received a RFT notification while not running");
                        IncrementRftOfflineCount();

                        // Navigation runs only if the hearing system is fully connected; otherwise
                        // ShowViewModelIfApplicable drops it, because the type defaults to
                        // NotSupported.
                        if (enable)
                            ShowViewModelIfApplicable(async () => await NavigationService.Navigate<UpdatesAndRequestsViewModel>());
                    }
                    break;
                case RosRemoteNotificationType.RFU:
                    if (VoipManager.IsBound)
                    {
                        IncrementRfuOfflineCount();
                    }
                    else if (appReporter.IsApplicationActive)
                    {
                        Tracker.RFUEvent().RFUPackageReceived("ForeGround", "Firmware");
                        ShowNewRfuDialog();
                    }
                    else
                    {
                        Logger.Info("Received a RFU notification while not running");
                        IncrementRfuOfflineCount();
                        Tracker.RFUEvent().RFUPackageReceived("BackGround", "Firmware");

                        // This return leaves the whole method, after the offline count and
                        // tracking have already been recorded.
                        if (InstallationStateMachine.HasRunningInstances)
                        {
                            Logger.Info("Will not show RFU launch view because an installation is already running");

                            return;
                        }
                        // If the app was not running and user clicks on a push notification, go to the RFU page
                        if (enable)
                            ShowViewModelIfApplicable(async () => await NavigationService.Navigate<RfuLaunchViewModel>());
                    }
                    break;
                // A CloseRSR notification shares the RFT counters and badge key. The foreground
                // path logs an RFU tracker event, while the background path logs an RSR event.
                case RosRemoteNotificationType.CloseRSR:
                    if (VoipManager.IsBound)
                    {
                        IncrementRftOfflineCount();
                    }
                    else if (appReporter.IsApplicationActive)
                    {
                        IncrementRftNotificationCount();
                        Tracker.RFUEvent().RFUPackageReceived("ForeGround", "RFTreply");
                        ShowNewRsrDialog(info);
                    }
                    else
                    {
                        Logger.Info("Received a RSR notification while not running");
                        IncrementRftOfflineCount();
                        Tracker.RSREvent().RSRPackageReceived("BackGround", "RFTreply");

                        // If the app was not running and user clicks on a push notification, go to the Order Details page with the desired order
                        if (enable)
                            ShowViewModelIfApplicable(() => { ShowRsrDetailsViewModel(info); });
                    }
                    break;
                case RosRemoteNotificationType.RFTRating:
                case RosRemoteNotificationType.RFTRatingReminder:
                case RosRemoteNotificationType.RFTRatingFinal:
                    // Sets the rating badge to exactly 1, not an increment, for all three rating
                    // types before branching, so it happens even while the VoIP manager is bound.
                    RFTRatingNotificationsCount(1);
                    if (VoipManager.IsBound)
                    {
                        IncrementRftRatingOfflineCount();
                    }
                    else if (appReporter.IsApplicationActive)
                    {
                        // The final notice gets a two-button dialog with no "Later" choice.
                        // Reminders and first notices get all three buttons.
                        if (info.NotificationType == RosRemoteNotificationType.RFTRatingFinal)
                        {
                            ShowFRTRatingFinalDialog(info.NotificationType);
                        }
                        else
                        {
                            ShowRFTRatingDialog(info.NotificationType);
                        }
                    }
                    else
                    {
                        Logger.Info("Received a RFTRating notification while not running");
                        IncrementRftRatingOfflineCount();
                        // A null buttonAction (the default) passes this check but equals neither
                        // action name, so neither branch runs.
                        if (buttonAction != string.Empty)
                        {
                            if (buttonAction == RosRemoteActionType.Now.ToString())
                            {
                                // The notification type is passed along so that, if the hearing
                                // system is not fully connected, the cloud is told to remind later
                                // (or to stop, for a final notice) instead of navigating.
                                ShowViewModelIfApplicable(async () => await NavigationService.Navigate<FittingRatingParentViewModel, FittingRatingParentViewModel.Source>(
                                    new FittingRatingParentViewModel.Source { Caller = "PopUp" }),
                                    info.NotificationType);
                                Logger.Trace("Rate now");
                            }
                            else if (buttonAction == RosRemoteActionType.Later.ToString())
                            {
                                Logger.Trace("Rate later");
                                await FittingRatingRepository.RemindAnotherTime();
                            }
                        }
                    }
                    break;
                case RosRemoteNotificationType.NotSupported:
                    break;
                default:
                    // Any enum value not listed above throws here.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Runs the action only when the current hearing system is fully connected, and only after
        /// the main screen is ready. Otherwise the action is never run, and only the rating
        /// decision is recorded. With the default NotSupported type that recording does nothing, so
        /// RFT, RFU and RSR navigation is simply skipped.
        /// </summary>
        private static async void ShowViewModelIfApplicable(Action showViewModelAction, RosRemoteNotificationType type = RosRemoteNotificationType.NotSupported)
        {
            if (HearingModel.CurrentHearingSystem.HearingSystemFullyConnected())
            {
                await Presenter.WaitForMainScreen();
                // The action is invoked, not awaited. Async lambdas passed in become async void,
                // so their navigation finishes on its own.
                showViewModelAction.Invoke();
            }
            else
            {
                await UpdateCloudOnRatingDesicion(type);
            }
        }

        /// <summary>
        /// For example, RFTRating or RFTRatingReminder calls RemindAnotherTime. RFTRatingFinal
        /// calls StopReminding and then clears the rating badge to 0. Any other type does nothing.
        /// </summary>
        private static async Task UpdateCloudOnRatingDesicion(RosRemoteNotificationType type)
        {
            if (type == RosRemoteNotificationType.RFTRating || type == RosRemoteNotificationType.RFTRatingReminder)
            {
                await FittingRatingRepository.RemindAnotherTime();
            }
            else if (type == RosRemoteNotificationType.RFTRatingFinal)
            {
                await FittingRatingRepository.StopReminding();
                RFTRatingNotificationsCount(0);
            }
        }

        /// <summary>
        /// Builds the details arguments from the notification's RSR id and the connected
        /// instrument's cloud id and Bluetooth address, so a connected instrument is needed. The
        /// background path reaches this only after the fully-connected check. The navigation task
        /// is not awaited.
        /// </summary>
        private static void ShowRsrDetailsViewModel(RosRemoteNotificationInfo info)
        {
            var rsrId = info.RsrId;
            var hi = HearingModel.CurrentHearingSystem.GetConnectedHearingInstrument();
            var hiId = hi.GetCloudHIID();
            var btAddress = hi.GetCloudBluetoothAddress();
            var args = new PageViewModelInitArguments
            {
                RsrId = rsrId,
                HiId = hiId,
                BtAddress = btAddress,
            };
            NavigationService.Navigate<RSRDetailsViewModel, PageViewModelInitArguments>(args);
        }

        /// <summary>
        /// Moves each persisted offline count into the matching badge count. The offline value is
        /// reset before the badge is incremented. For example, an RFT offline count of 3 with an
        /// RFT badge of 1 leaves the offline count at 0 and the badge at 4.
        /// </summary>
        public static void HandleAppActivated()
        {
            var offlineCount = RftOfflineCount;
            if (offlineCount > 0)
            {
                ResetRftOfflineCount();
                IncrementRftNotificationCount(offlineCount);
            }

            // The RFU badge key follows demo mode inside IncrementRfuNotificationCount, while the
            // offline count always uses the non-demo key.
            offlineCount = RfuOfflineCount;
            if (offlineCount > 0)
            {
                ResetRfuOfflineCount();
                IncrementRfuNotificationCount(offlineCount);
            }

            offlineCount = RftRatingOfflineCount;
            if (offlineCount > 0)
            {
                ResetRftRatingOfflineCount();
                IncrementRftRatingOfflineCount(offlineCount);
            }

        }

        /// <summary>
        /// Writes an absolute count, not an increment: callers pass 1 to show the badge and 0 to
        /// clear it. Demo mode writes to a separate key, so demo and real badges stay apart.
        /// </summary>
        static private void RFTRatingNotificationsCount(int count)
        {
            BadgeManager.SetCount(count, DemoModeHelper.IsInDemoMode ? "RftRatingDemoCountKey" : RftRatingPushCountKey);
            BadgeManager.Save();
        }

        private static void ShowFRTRatingFinalDialog(RosRemoteNotificationType type)
        {
            // The completion handler does nothing; each button command does its own work when
            // tapped.
            Action<DialogViewModel> doneAction = delegate (DialogViewModel dlg) { };

            // "No thanks" stops further reminders in the repository, then clears the rating badge.
            var buttonCancel = new MvxCommand(async () =>
            {
                await FittingRatingRepository.StopReminding();
                RFTRatingNotificationsCount(0);
            });

            // "Rate" goes through ShowViewModelIfApplicable with the final type. If the system is
            // not fully connected, this stops reminding and clears the badge instead of
            // navigating.
            var buttonFinal = new MvxCommand(() =>
            {
                ShowViewModelIfApplicable(async () => await NavigationService.Navigate<FittingRatingParentViewModel>(), type);
            });

            var dialogButtons = new List<DialogButtonViewModel>
            {
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("FPRNotificationButtonLabelRate"), buttonFinal, true),
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ConsentPopupButtonNoThanks"), buttonCancel, true)
            };

            // Bolds the first button ("Rate"). The RFU, RFT and RSR dialogs below bold index 1
            // instead, their positive action.
            FontStyle buttonStyle = SharedThemeManager.LightTheme.FontStyles.Button2;
            buttonStyle.Weight = "Bold";
            dialogButtons[0].Label.FontStyle = buttonStyle;
            DialogViewModel.ShowDialog(
                new StringsIds("FPRTitle"),
                new StringsIds("FPRNotificationBody"),
                dialogButtons,
                completionHandler: doneAction,
                orientation: GNOrientation.Vertical,
                uitestid: UITestIDs.DialogBoxNotification
            );
        }
        private static void ShowRFTRatingDialog(RosRemoteNotificationType type)
        {
            Action<DialogViewModel> doneAction = delegate (DialogViewModel dlg) { };

            // "Later" asks for another reminder, then re-downloads the fitting rating so local
            // state reflects the change. The second call waits for the first to finish.
            var buttonRemindLater = new MvxCommand(async () =>
            {
                await FittingRatingRepository.RemindAnotherTime();
                await FittingRatingRepository.DownloadFittingRatingAsync();
            });

            // "No thanks" stops reminders, refreshes the rating from the repository and only then
            // clears the badge.
            var buttonCancel = new MvxCommand(async () =>
            {
                await FittingRatingRepository.StopReminding();
                await FittingRatingRepository.DownloadFittingRatingAsync();
                RFTRatingNotificationsCount(0);
            });

            // "Rate now" passes the rating type through. If the system is not connected, this
            // records "remind another time" instead of navigating.
            var buttonRateNow = new MvxCommand(() =>
            {
                ShowViewModelIfApplicable(async () => 
                    await NavigationService.Navigate<FittingRatingParentViewModel>(),
                    type);
            });

            var dialogButtons = new List<DialogButtonViewModel>
            {
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("FPRNotificationButtonLabelRate"), buttonRateNow, true),
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("FPRNotificationButtonLabelLater"), buttonRemindLater, true),
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ConsentPopupButtonNoThanks"), buttonCancel, true)
            };


            FontStyle buttonStyle = SharedThemeManager.LightTheme.FontStyles.Button2;
            buttonStyle.Weight = "Bold";
            dialogButtons[0].Label.FontStyle = buttonStyle;
            DialogViewModel.ShowDialog(
                new StringsIds("FPRTitle"),
                new StringsIds("FPRNotificationBody"),
                dialogButtons,
                completionHandler: doneAction,
                orientation: GNOrientation.Vertical,
                uitestid: UITestIDs.DialogBoxNotification
            );
        }

        /// <summary>
        /// Shows nothing and leaves the badge untouched while an installation state machine is
        /// running. The caller has already tracked the event in that case.
        /// </summary>
        private static void ShowNewRfuDialog()
        {
            // If another RFU installation is running, we cannot start a new one because only one can be running at a time in this version
            if (InstallationStateMachine.HasRunningInstances)
            {
                Logger.Trace("Will not show RFU dialog because an installation is already running");
                return;
            }

            // Captured by both button commands and by the completion handler. The handler reads
            // the value the tapped command set, so it relies on the command running before the
            // dialog's completion callback.
            bool installNow = false;
            Action<DialogViewModel> doneAction = async delegate (DialogViewModel dlg)
            {
                // The RFU badge is set to 1 on every dismissal, whichever button was pressed,
                // using the demo key in demo mode.
                BadgeManager.SetCount(1, DemoModeHelper.IsInDemoMode ? "RfuPushDemoCountKey" : RfuPushCountKey);
                BadgeManager.Save();

                if (installNow)
                    await NavigationService.Navigate<RfuLaunchViewModel>();
            };
            var buttonCancel = new MvxCommand(() => { installNow = false; Tracker.NotificationEvent().NotificationOpened("Firmware", "InApp", "Later"); });
            var buttonInstall = new MvxCommand(() => { Tracker.NotificationEvent().NotificationOpened("Firmware", "InApp", "Install"); installNow = true; });

            var dialogButtons = new List<DialogButtonViewModel>
            {
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ROSAlertButtonNewFittingLaterButton"), buttonCancel, true),
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ROSAlertButtonNewFittingAvailable"), buttonInstall, true)
            };

            FontStyle buttonStyle = SharedThemeManager.LightTheme.FontStyles.Button2;
            buttonStyle.Weight = "Bold";
            dialogButtons[1].Label.FontStyle = buttonStyle;
            DialogViewModel.ShowDialog(
                new StringsIds("RFUIntroSubtitle"),
                new StringsIds("RfuNotificationText"),
                dialogButtons,
                completionHandler: doneAction,
                orientation: GNOrientation.Horizontal,
                uitestid: UITestIDs.DialogBoxHiFirmwareNew
            );
        }

        /// <summary>
        /// Unlike the RFU and RSR dialogs, this dialog does not touch the badge. HandleNotification
        /// increments the RFT badge before calling it.
        /// </summary>
        public static void ShowNewRftDialog()
        {
            bool installNow = false;
            Action<DialogViewModel> doneAction = async delegate (DialogViewModel dlg)
            {
                // Navigation happens only after an "Install" tap. "Later" leaves installNow false
                // and just closes the dialog.
                if (installNow)
                    await NavigationService.Navigate<UpdatesAndRequestsViewModel>();
            };
            var buttonCancel = new MvxCommand(() => { installNow = false; Tracker.NotificationEvent().NotificationOpened("Fitting", "InApp", "Later"); });
            var buttonInstall = new MvxCommand(() => { Tracker.NotificationEvent().NotificationOpened("Fitting", "InApp", "Install"); installNow = true; });

            var dialogButtons = new List<DialogButtonViewModel>
            {
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ROSAlertButtonNewFittingLaterButton"), buttonCancel, true),
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ROSAlertButtonNewFittingAvailable"), buttonInstall, true)
            };

            FontStyle buttonStyle = SharedThemeManager.LightTheme.FontStyles.Button2;
            buttonStyle.Weight = "Bold";
            dialogButtons[1].Label.FontStyle = buttonStyle;
            DialogViewModel.ShowDialog(
                new StringsIds("ROSAlertTitleNewFittingAvailable"),
                new StringsIds("ROSAlertMessageNewFittingAvailable"),
                dialogButtons,
                completionHandler: doneAction,
                orientation: GNOrientation.Horizontal,
                uitestid: UITestIDs.DialogBoxHiFittingNew
            );
        }

        /// <summary>
        /// On dismissal the RFT badge is set to exactly 1 under the non-demo key. This replaces the
        /// incremented value HandleNotification wrote just before. "View now" then opens the
        /// details page directly, without the fully-connected check.
        /// </summary>
        private static void ShowNewRsrDialog(RosRemoteNotificationInfo info)
        {
            bool viewNow = false;
            Action<DialogViewModel> doneAction = delegate (DialogViewModel dlg)
            {
                BadgeManager.SetCount(1, RftPushCountKey);
                BadgeManager.Save();

                if (viewNow)
                    ShowRsrDetailsViewModel(info);
            };
            // Both commands set viewNow before the completion handler reads it; "Later" forces it
            // back to false.
            var buttonCancel = new MvxCommand(() => { viewNow = false; Tracker.NotificationEvent().NotificationOpened("RFTReply", "InApp", "Later"); });
            var buttonInstall = new MvxCommand(() => { viewNow = true; Tracker.NotificationEvent().NotificationOpened("RFTReply", "InApp", "Install"); });

            var dialogButtons = new List<DialogButtonViewModel>
            {
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ROSAlertButtonNewFittingLaterButton"), buttonCancel, true),
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ROSAlertNewFittingRequestViewNowButton"), buttonInstall, true)
            };

            FontStyle buttonStyle = SharedThemeManager.LightTheme.FontStyles.Button2;
            buttonStyle.Weight = "Bold";
            dialogButtons[1].Label.FontStyle = buttonStyle;
            DialogViewModel.ShowDialog(
                new StringsIds("ROSAlertNewFittingRequestTitle"),
                new StringsIds("ROSAlertNewFittingRequestBody"),
                dialogButtons,
                completionHandler: doneAction,
                orientation: GNOrientation.Horizontal,
                uitestid: UITestIDs.DialogBoxHiFittingUpdate
            );
        }

        /// <summary>
        /// A read-modify-write on the badge store: for example, a current total of 2 with the
        /// default increment gives 3. This count always uses the non-demo RFT key.
        /// </summary>
        internal static void IncrementRftNotificationCount(int increment = 1)
        {
            var rftCount = RftPushCountKey;

            var currentRftCount = BadgeManager.GetTotal(rftCount);
            BadgeManager.SetCount(currentRftCount + increment, rftCount);
            BadgeManager.Save();
        }

        /// <summary>
        /// Same read-modify-write as the RFT version, but the key switches to the demo RFU key in
        /// demo mode.
        /// </summary>
        internal static void IncrementRfuNotificationCount(int increment = 1)
        {
            var rfuCount = DemoModeHelper.IsInDemoMode ? "RfuPushDemoCountKey" : RfuPushCountKey;

            var currentRfuCount = BadgeManager.GetTotal(rfuCount);
            BadgeManager.SetCount(currentRfuCount + increment, rfuCount);
            BadgeManager.Save();
        }

        /// <summary>
        /// Persisted in user settings under the RFT key. Every write is flushed at once, so a count
        /// set while the app is in the background is on disk before HandleAppActivated reads it.
        /// </summary>
        public static int RftOfflineCount
        {
            get => PersistenceManager.GetUserSettingAsInt(RftPushCountKey);
            private set
            {
                PersistenceManager.SetUserSetting(RftPushCountKey, value);
                PersistenceManager.FlushUserSettings();
            }
        }

        /// <summary>
        /// Same storage pattern as the RFT count, keyed by the RFU key. It is incremented when a
        /// notification arrives while the VoIP manager is bound or the app is in the background.
        /// </summary>
        public static int RfuOfflineCount
        {
            get => PersistenceManager.GetUserSettingAsInt(RfuPushCountKey);
            private set
            {
                PersistenceManager.SetUserSetting(RfuPushCountKey, value);
                PersistenceManager.FlushUserSettings();
            }
        }

        /// <summary>
        /// Same storage pattern, keyed by the rating key. It is incremented for all three rating
        /// notification types.
        /// </summary>
        public static int RftRatingOfflineCount
        {
            get => PersistenceManager.GetUserSettingAsInt(RftRatingPushCountKey);
            private set
            {
                PersistenceManager.SetUserSetting(RftRatingPushCountKey, value);
                PersistenceManager.FlushUserSettings();
            }
        }

        /// <summary>
        /// "+=" goes through the property, so this does one settings read, one write and a flush.
        /// For example, a stored 2 with the default increment becomes 3.
        /// </summary>
        public static void IncrementRftOfflineCount(int increment = 1)
        {
            RftOfflineCount += increment;
        }

        /// <summary>
        /// The same read, write and flush as the RFT increment, applied to the RFU count.
        /// </summary>
        public static void IncrementRfuOfflineCount(int increment = 1)
        {
            RfuOfflineCount += increment;
        }

        /// <summary>
        /// The same read, write and flush, applied to the rating count.
        /// </summary>
        public static void IncrementRftRatingOfflineCount(int increment = 1)
        {
            RftRatingOfflineCount += increment;
        }

        /// <summary>
        /// Writes 0 through the setter, which also flushes. HandleAppActivated resets before
        /// incrementing the badge by the value it read earlier.
        /// </summary>
        public static void ResetRftOfflineCount()
        {
            RftOfflineCount = 0;
        }

        /// <summary>
        /// The same zero-and-flush as the RFT reset, used for the RFU count when the app is
        /// activated.
        /// </summary>
        public static void ResetRfuOfflineCount()
        {
            RfuOfflineCount = 0;
        }

        /// <summary>
        /// The same zero-and-flush, applied to the rating count.
        /// </summary>
        public static void ResetRftRatingOfflineCount()
        {
            RftRatingOfflineCount = 0;
        }
    }
}
