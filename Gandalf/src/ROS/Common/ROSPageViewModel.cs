/*
 * Base class for the pages of a multi-step flow, where every page of one flow shares a single
 * `TState` object kept in a `TManager` and looked up by a Guid flow id. A continue button creates
 * that state on first use if the page has none, and passes its id to the next page in
 * `PageViewModelInitArguments`. The next page's `Prepare` uses the id to pick the state back up.
 * Cancelling removes the state from the manager. Most of the remaining members are factories that
 * build toolbar buttons and labels with the shared theme, some with confirmation dialogs or
 * navigation attached.
 */
using System;
using CyveZo.App.Cloud;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using System.Collections.ObjectModel;
using Gandalf.ViewModels;
using System.Collections.Generic;

namespace Gandalf.ROS.Common
{
    /// <summary>
    /// `TManager` stores the flow states keyed by Guid. `TState` needs a parameterless constructor
    /// because the manager's generic constraint requires `new()`.
    /// </summary>
    public abstract class ROSPageViewModel<TParameter, TManager, TState> : PageViewModelBase<TParameter>
        where TParameter : class, new()
        where TManager : NavigationStateManager<Guid, TState>
        where TState : PageViewModelNavigationStateBase, new()
    {
        /// <summary>
        /// Stays null until `Prepare` finds the flow id in the manager or a continue button starts
        /// a new flow. Members that read `.Id` depend on it being set.
        /// </summary>
        protected TState StateData { get; set; }
        protected TManager StateDataManager { get; set; }

        /// <summary>
        /// Static members of a generic class exist once per closed generic type. This logger,
        /// `CloudManager` and the static constructor below are therefore separate for each
        /// combination of type arguments.
        /// </summary>
        readonly static ILogger logger = LogProvider.LogManager.GetLogger<ROSPageViewModel<TParameter, TManager, TState>>();

        protected static ICloudManager CloudManager { get; private set; }

        /// <summary>
        /// Blocks synchronously on the singleton task. Any failure, including the
        /// `AggregateException` that `Wait` throws, is logged and leaves `CloudManager` null, so
        /// subclasses must handle a null manager.
        /// </summary>
        static ROSPageViewModel()
        {
            try
            {
                var task = Singleton.Get<ICloudManager>();
                task.Wait();
                CloudManager = task.Result;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to get CloudManager with exception");
                CloudManager = null;
            }
        }

        /// <summary>
        /// Prefers the manager registered in the MvvmCross IoC container, so all pages of a flow
        /// can share one manager.
        /// </summary>
        protected ROSPageViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
            try
            {
                // If resolution throws, the fallback needs a public parameterless constructor on
                // `TManager`. Each page built this way gets its own new manager, so it cannot find
                // state that another page stored.
                StateDataManager = Mvx.IoCProvider.GetSingleton<TManager>();
            }
            catch (Exception)
            {
                // A base NavigationStateManager has not been registered, use an instance managed by Gandalf.
                StateDataManager = Activator.CreateInstance<TManager>();
            }
        }

        /// <summary>
        /// Runs `base.Prepare` first and calls `OnInitComplete` last, whatever the parameter is.
        /// </summary>
        public override void Prepare(TParameter parameter)
        {
            base.Prepare(parameter);

            // State lookup happens only for init arguments with a non-empty flow id; any other
            // parameter leaves `StateData` unchanged.
            if (parameter is PageViewModelInitArguments args && args.FlowId != Guid.Empty)
            {
                // Since some ROS operations can be long-running, it's possible that a new request came in that
                // required the StateManager to wipe out previous state data. This check ensures that our current
                // state data instance wasn't wiped out.
                if (StateDataManager.TryGetItem(args.FlowId, out var stateData))
                {
                    // If the id is missing, the else branch only logs, and `StateData` keeps its
                    // earlier value, which is null on a new instance.
                    StateData = stateData;
                }
                else
                {
                    logger.Trace("Flow with id '{0}' not found", args.FlowId);
                }
                logger.Trace("--- PageViewModel.Init for Flow with id '{0}'", args.FlowId);
            }

            OnInitComplete();
        }


        /// <summary>
        /// Hook for subclasses, called at the end of `Prepare` after any flow state has been
        /// restored.
        /// </summary>
        protected virtual void OnInitComplete()
        {
        }

        /// <summary>
        /// Default returns an empty string; subclasses override it to supply their own value.
        /// </summary>
        protected virtual string LeaveView()
        {
            return string.Empty;
        }

        /// <summary>
        /// Removes this flow's state from the manager before the base cancel logic runs. The
        /// `StateData` reference itself is not cleared.
        /// </summary>
        protected override void CancelFlow()
        {
            if (null != StateData)
            {
                // The id is copied first so the same value is removed and logged.
                Guid currentFlowId = StateData.Id;
                StateDataManager.Remove(currentFlowId);
                logger.Trace("ROSPageViewModel has removed state data with id: {0}", currentFlowId);
            }

            base.CancelFlow();
        }

        /// <summary>
        /// Needs `StateData` to be set, otherwise reading `.Id` throws `NullReferenceException`.
        /// </summary>
        protected PageViewModelInitArguments CreateNextPageArgs()
        {
            return new PageViewModelInitArguments { FlowId = StateData.Id };
        }

        protected override ObservableCollection<PageElementViewModel> Elements
        {
            // Pages expose their elements through the base class's `PageElements` collection.
            get { return PageElements; }
        }

        /// <summary>
        /// Closes this page to go back one step. The command is disabled while `IsBusy` is true.
        /// </summary>
        protected ToolbarButtonViewModel CreateGoToPreviousButton(Alignment alignment = Alignment.Left)
        {
            var command = new SimplePageButtonCommand(async m => await NavigationService.Close(this),
                m => !IsBusy);

            var icon = new IconViewModel
            {
                IconName = "icon_arrow_left_circle_s",
                NormalColor = SharedThemeManager.LightTheme.Brand,
            };

            var label = new LabelViewModel
            {
                Text = new StringsIds("ROSNewRSRButtonPrevious"),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.ToolbarItemActiveCenter,
            };
            return CreateButton(command, label, icon, ToolbarButtonType.Standard, alignment);
        }


        /// <summary>
        /// Acts as a display-only title: the command has null execute and can-execute delegates.
        /// The empty icon plus the label meet `CreateButton`'s label-or-icon rule.
        /// </summary>
        protected ToolbarButtonViewModel CreateFooterTitle(StringsIds title, Alignment alignment = Alignment.Center)
        {
            var command = new SimplePageButtonCommand(null, null);
            var icon = new IconViewModel();

            var label = new LabelViewModel
            {
                Text = title,
                FontStyle = SharedThemeManager.LightTheme.FontStyles.ToolbarItemActiveCenter,
            };
            return CreateButton(command, label, icon, ToolbarButtonType.Standard, alignment);
        }

        /// <summary>
        /// Cancels the flow at once with no confirmation. The label is null, so the icon is what
        /// satisfies `CreateButton`.
        /// </summary>
        protected ToolbarButtonViewModel CreateCancelButton(Alignment alignment = Alignment.Right)
        {
            var command = new SimplePageButtonCommand(
                m =>
                {
                    CancelFlow();
                },
                m => true);

            var icon = new IconViewModel
            {
                IconName = "icon_close_m",
                NormalColor = SharedThemeManager.LightTheme.Element,
            };

            return CreateButton(command, null, icon, ToolbarButtonType.Cancel, alignment);
        }

        /// <summary>
        /// Shows a confirmation dialog before cancelling. The message is chosen by how many hearing
        /// instruments are paired, and on confirmation it runs `okAction`, or `CancelFlow` when
        /// `okAction` is null.
        /// </summary>
        protected ToolbarButtonViewModel CreateCancelButtonWithConfirmation(StringsIds dialogTitle, StringsIds dialogMessageBinaural, StringsIds dialogMessageMonaural, StringsIds cancelButtonText, StringsIds okButtonText, string uitestid, Action okAction = null, Alignment alignment = Alignment.Right)
        {

            var command = new SimplePageButtonCommand(
                m =>
                {
                    IsDisplayingDialog = true;
                    // Blocks on the hearing-model singleton task from inside the click handler.
                    var hearingSystem = Singleton.Get<IHearingModel>().Result.CurrentHearingSystem;
                    // Fewer than two paired instruments selects the monaural message; for example,
                    // one paired instrument gives `isMonaural == true`.
                    bool isMonaural = hearingSystem.GetPairedHearingInstruments().Count < 2;
                    // Captured by both button commands and the closure. It stays false unless the
                    // OK button ran, so closing the dialog any other way counts as declining.
                    bool userHasConfirmed = false;
                    MvxCommand buttonLeftCommand = new MvxCommand(() =>
                    {
                        userHasConfirmed = false;
                    });
                    MvxCommand buttonRightCommand = new MvxCommand(() =>
                    {
                        userHasConfirmed = true;
                    });

                    // Order matters: index 0 is OK and index 1 is the cancel button, which gets
                    // the bold style below.
                    List<DialogButtonViewModel> buttons = new List<DialogButtonViewModel>
                    {
                        DialogViewModelInitArguments.CreateDefaultButton(okButtonText, buttonRightCommand),
                        DialogViewModelInitArguments.CreateDefaultButton(cancelButtonText, buttonLeftCommand)
                    };

                    var fontStyle = SharedThemeManager.LightTheme.FontStyles.Button2;
                    fontStyle.Weight = "Bold";
                    buttons[1].Label.FontStyle = fontStyle;

                    // Closure passed to `ShowDialog`. It returns early if `IsDisplayingDialog` has
                    // already been cleared, so a repeat call does nothing.
                    Action<DialogViewModel> cancelClosure = (dlg) =>
                    {
                        if(!IsDisplayingDialog)
                        {
                            return;
                        }

                        if(userHasConfirmed)
                        {
                            // On confirmation, a strategy that blocks navigation is installed
                            // before the flag is cleared and the cancel or OK action runs.
                            var strategy = new ManualNavigationBlockedStrategy(() =>
                            {
                            })
                            {
                                IsNavigationBlockedValue = true
                            };

                            NavigationStrategy = strategy;
                        }

                        // Cleared before `okAction` or `CancelFlow` runs, so a second call into
                        // this closure returns at the guard above.
                        IsDisplayingDialog = false;
                        if(userHasConfirmed)
                        {
                            if(okAction != null)
                            {
                                okAction();
                            }
                            else
                            {
                                CancelFlow();
                            }
                        }
                    };

                    // The monaural or binaural message is chosen here; the closure and UI test id
                    // are passed through to the dialog.
                    DialogViewModel.ShowDialog(dialogTitle, isMonaural ? dialogMessageMonaural : dialogMessageBinaural,
                        buttons, float.NaN, DialogPlacement.NotSet, null, false, cancelClosure, true,
                        GNOrientation.Horizontal, uitestid);
                },
                m => true);

            var icon = new IconViewModel
            {
                IconName = "icon_close_m",
                NormalColor = SharedThemeManager.LightTheme.Element,
            };

            return CreateButton(command, null, icon, ToolbarButtonType.Cancel, alignment);
        }

        /// <summary>
        /// Preset of `CreateCancelButtonWithConfirmation` with the RFT abort texts and the
        /// installation-abort test id.
        /// </summary>
        protected ToolbarButtonViewModel CreateRftCancelButtonWithConfirmation(Action okAction = null)
        {
            return CreateCancelButtonWithConfirmation(new StringsIds("RFXInstallationErrorAbortNotificationTitle"),
                new StringsIds("RFTInstallationErrorAbortNotificationBody"),
                new StringsIds("RFTInstallationErrorAbortNotificationBodySingle"),
                new StringsIds("RFXInstallationErrorAbortNotificationDeclineButtonText"),
                new StringsIds("RFXInstallationErrorAbortNotificationConfirmButtonText"),
                UITestIDs.DialogBoxHiInstallationAbort,
                okAction);
        }

        /// <summary>
        /// Same as the RFT preset except for the two RFU body strings.
        /// </summary>
        protected ToolbarButtonViewModel CreateRfuCancelButtonWithConfirmation(Action okAction = null)
        {
            return CreateCancelButtonWithConfirmation(new StringsIds("RFXInstallationErrorAbortNotificationTitle"),
                new StringsIds("RFUInstallationErrorAbortNotificationBody"),
                new StringsIds("RFUInstallationErrorAbortNotificationBodySingle"),
                new StringsIds("RFXInstallationErrorAbortNotificationDeclineButtonText"),
                new StringsIds("RFXInstallationErrorAbortNotificationConfirmButtonText"),
                UITestIDs.DialogBoxHiInstallationAbort,
                okAction);
        }

        /// <summary>
        /// Passes one body string for both the monaural and binaural cases, so the
        /// paired-instrument count does not change the message.
        /// </summary>
        protected ToolbarButtonViewModel CreateRsrCancelButtonWithConfirmation(Action okAction = null)
        {
            return CreateCancelButtonWithConfirmation(new StringsIds("FPRAbortAlertHeader"),
                new StringsIds("ROSNewRSRAbortAlertBody"),
                new StringsIds("ROSNewRSRAbortAlertBody"),
                new StringsIds("FPRAbortAlertButtonLabelDontClose"),
                new StringsIds("RemoteOptimizationRFXInstallationLabelCloseAfterInstall"),
                UITestIDs.DialogBoxAbort,
                okAction);
        }

        /// <summary>
        /// The constraint limits `T` to pages of the same base class with the same type arguments,
        /// so the target page can share this flow state.
        /// </summary>
        protected ToolbarButtonViewModel CreateContinueButton<T>(Alignment alignment = Alignment.Right,
            bool includeIcon = true, StringsIds text = null) where T : ROSPageViewModel<TParameter, TManager, TState>
        {
            return CreateDynamicContinueButton(() => typeof(T), alignment, includeIcon, text);
        }

        /// <summary>
        /// Checks the resolver for null when the button is built, not when it is clicked. The
        /// resolver runs on every click, so the target type can depend on the page state at that
        /// moment.
        /// </summary>
        protected ToolbarButtonViewModel CreateDynamicContinueButton(Func<Type> viewModelResolveFunc,
            Alignment alignment = Alignment.Right,
            bool includeIcon = true, StringsIds text = null)
        {
            if(viewModelResolveFunc == null)
            {
                throw new ArgumentNullException(nameof(viewModelResolveFunc));
            }

            var command = new SimplePageButtonCommand(
                async m =>
                {
                    // The first continue from a page with no flow starts a new one under a fresh
                    // Guid.
                    if (StateData == null)
                    {
                        StateData = StateDataManager.StartNew(Guid.NewGuid());
                    }

                    // Records the page that launched the flow, unless a launcher is already set.
                    if (StateData.Launcher == null)
                    {
                        StateData.Launcher = this;
                    }

                    // `NavigationWillOccur` runs only when navigation is not blocked, before the
                    // target type is resolved.
                    if (NavigationBlocked == false)
                    {
                        NavigationWillOccur();
                    }

                    Type viewModelTypeToShow = viewModelResolveFunc();

                    // Passing the flow id lets the target page's `Prepare` find the same state.
                    var launchArgs = new PageViewModelInitArguments { FlowId = StateData.Id };
                    await NavigationService.Navigate(viewModelTypeToShow, launchArgs);
                },
                m => !NavigationBlocked);

            var icon = includeIcon ? new IconViewModel
            {
                IconName = "icon_arrow_right_circle_s",
                NormalColor = SharedThemeManager.LightTheme.Brand,
            } : null;

            var label = new LabelViewModel
            {
                Text = text ?? new StringsIds("ROSNewRSRButtonNext"),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.ToolbarItemActionActiveRight,
            };

            // The icon sits to the right of the label, for example an arrow after the "Next" text.
            return CreateButton(command, label, icon, ToolbarButtonType.Navigation, alignment, Alignment.Right);
        }

        protected ToolbarButtonViewModel CreateStartButton(Action<PageViewModelBase> execute,
            Func<PageViewModelBase, bool> canExecute = null, Alignment alignment = Alignment.Center,
            StringsIds text = null)
        {
            // A null `canExecute` makes the button always enabled.
            var command = new SimplePageButtonCommand(execute, m => canExecute == null ? true : canExecute(m));

            var label = CreateButtonLabel(text ?? new StringsIds("RemoteOptimizationRFXInstallationButtonStart"),
                SharedThemeManager.LightTheme.FontStyles.ToolbarItemActionActiveRight);

            return CreateButton(command, label, null, ToolbarButtonType.Standard, alignment);
        }

        protected ToolbarButtonViewModel CreateDynamicStartButton<T>(Alignment alignment = Alignment.Center,
    StringsIds text = null)
        {
            return CreateDynamicStartButton(() => typeof(T), alignment, text);
        }

        /// <summary>
        /// Reuses the continue button, so it keeps the Navigation type and its flow-starting click
        /// behaviour. It then removes the icon and swaps the label text; the label is never null
        /// here because the continue button always creates one.
        /// </summary>
        protected ToolbarButtonViewModel CreateDynamicStartButton(Func<Type> viewModelResolveFunc,
            Alignment alignment = Alignment.Center,
            StringsIds text = null)
        {
            var button = CreateDynamicContinueButton(viewModelResolveFunc, alignment);
            button.Icon = null;
            button.Label.Text = text ?? new StringsIds("RemoteOptimizationRFXInstallationButtonStart");
            return button;
        }

        /// <summary>
        /// Closes the flow: it reads the launcher's parent from the state, cancels the flow, closes
        /// that parent if there is one, then runs `additionalAction`.
        /// </summary>
        protected ToolbarButtonViewModel CreateCloseButton(Action additionalAction = null)
        {
            var command = new SimplePageButtonCommand(
                async vm =>
                {
                    // Read before `CancelFlow` so the parent is taken from the state before it is
                    // removed from the manager.
                    var closingLauncher = (StateData as PageViewModelNavigationStateBase)?.LauncherParent;
                    CancelFlow();
                    if (closingLauncher != null)
                    {
                        await NavigationService.Close(closingLauncher);
                    }
                    additionalAction?.Invoke();
                }, vm => true);

            var label = CreateBoldButtonLabel(new StringsIds("RemoteOptimizationRFXInstallationLabelCloseAfterInstall"));

            return CreateButton(command, label, null, ToolbarButtonType.Standard, Alignment.Center);
        }

        protected ToolbarButtonViewModel CreateButton(PageButtonCommand cmd, LabelViewModel label = null,
            IconViewModel icon = null, ToolbarButtonType type = ToolbarButtonType.Standard,
            Alignment alignment = Alignment.Default, Alignment iconAlignment = Alignment.Left)
        {
            // At least one of label or icon is required; for example, `CreateButton(cmd)` with
            // both defaults throws.
            if (label == null && icon == null)
            {
                throw new InvalidOperationException(
                    "Creating a page button without either a label or an icon is not allowed");
            }

            return new ToolbarButtonViewModel
            {
                ButtonType = type,
                Click = cmd,
                HorizontalAlignment = alignment,
                Label = label,
                Icon = icon,
                IconHorizontalAlignment = iconAlignment
            };
        }

        /// <summary>
        /// The label helpers differ only in the theme font style passed to the two-argument
        /// overload.
        /// </summary>
        protected LabelViewModel CreateButtonLabel(StringsIds text)
        {
            return CreateButtonLabel(text, SharedThemeManager.LightTheme.FontStyles.Button1);
        }

        protected LabelViewModel CreateAlternateButtonLabel(StringsIds text)
        {
            return CreateButtonLabel(text, SharedThemeManager.LightTheme.FontStyles.ToolbarItemActiveCenter);
        }

        protected LabelViewModel CreateBoldButtonLabel(StringsIds text)
        {
            return CreateButtonLabel(text, SharedThemeManager.LightTheme.FontStyles.ToolbarItemActionActiveRight);
        }

        /// <summary>
        /// Builds a label from the given text and font style; every other label helper ends up
        /// here.
        /// </summary>
        protected LabelViewModel CreateButtonLabel(StringsIds text, FontStyle style)
        {
            return new LabelViewModel { FontStyle = style, Text = text };
        }
    }
}
