/*
 * Generic base for consent pages: it links each page to a shared flow state, looked up by the
 * FlowId in its init arguments. It also builds the toolbar buttons that move through, leave or
 * cancel the flow. Continue buttons start a new flow when none is loaded, record the launching
 * page, and pass the flow id to the next page, which reads it back in Prepare. The consent and
 * persistence managers are fetched once and shared by all pages of the same closed generic type.
 */
using System;
using System.Collections.ObjectModel;
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross;
using MvvmCross.Navigation;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.Consent;

namespace Gandalf.Consent.ViewModels
{
#pragma warning disable SA1402
    public abstract class ConsentPageViewModel<TParameter, TManager, TState> : PageViewModelBase<TParameter>
        where TParameter : class, new() where TManager : NavigationStateManager<Guid, TState>
        where TState : PageViewModelNavigationStateBase, new()
    {
        private static readonly ILogger logger =
            LogProvider.LogManager.GetLogger<ConsentPageViewModel<TParameter, TManager, TState>>();

        /// <summary>
        /// Static fields of a generic class exist per closed type, so each
        /// TParameter/TManager/TState combination holds its own references.
        /// </summary>
        protected static readonly IConsentManager _consentManager;
        protected static readonly Persistence.IPersistenceManager _persistenceManager;

        static ConsentPageViewModel()
        {
            // Runs once per closed type before first use and blocks until each singleton task
            // finishes; if a task faults, Wait throws and the type cannot be initialised.
            var consentManager = Singleton.Get<IConsentManager>();
            consentManager.Wait();
            _consentManager = consentManager.Result;

            var persistanceManager = Singleton.Get<Persistence.IPersistenceManager>();
            persistanceManager.Wait();
            _persistenceManager = persistanceManager.Result;
        }

        /// <summary>
        /// Gets or sets the element that should be opened
        /// </summary>
        public int Item { get; set; }

        /// <summary>
        /// Gets or sets the consent state
        /// </summary>
        public ConsentState State { get; set; }

        /// <summary>
        /// Gets or sets the StateData for the navigation flow
        /// </summary>
        protected TState StateData { get; set; }

        /// <summary>
        /// Gets or sets the StateDataManager for the navigation state manager.
        /// </summary>
        protected TManager StateDataManager { get; set; }

        protected ConsentPageViewModel(IMvxNavigationService navigationService)
            : base(navigationService)
        {
            try
            {
                // Any failure resolving the IoC singleton falls back to a new instance created
                // through TManager's parameterless constructor.
                StateDataManager = Mvx.IoCProvider.GetSingleton<TManager>();
            }
            catch (Exception)
            {
                StateDataManager = Activator.CreateInstance<TManager>();
            }
        }

        /// <summary>
        /// The page's rendered elements are the base PageElements collection.
        /// </summary>
        protected override ObservableCollection<PageElementViewModel> Elements => PageElements;

        public override void Prepare(TParameter parameter)
        {
            base.Prepare(parameter);

            // Any other parameter type leaves StateData, Item and State as they were.
            if (IsConsentPageViewModelInitArguments(parameter))
            {
                LoadPassedParameters(parameter as ConsentPageViewModelInitArguments);
            }
        }

        private bool IsConsentPageViewModelInitArguments(TParameter parameter)
        {
            return parameter is ConsentPageViewModelInitArguments;
        }

        private void LoadPassedParameters(ConsentPageViewModelInitArguments args)
        {
            // An empty FlowId skips the lookup, and an unknown id is only traced; in both cases
            // StateData stays as it was (null on a fresh page). Item and State are copied in every
            // case.
            if (args.FlowId != Guid.Empty)
            {
                TState data;
                if (StateDataManager.TryGetItem(args.FlowId, out data))
                {
                    StateData = data;
                }
                else
                {
                    logger.Trace("Flow with id '{0}' not found", args.FlowId);
                }
            }

            Item = args.Item;
            State = args.State;
        }

        /// <summary>
        /// Create the arguments for next page.
        /// </summary>
        /// <returns>The next page view model arguments.</returns>
        protected ConsentPageViewModelInitArguments CreateNextPageArgs()
        {
            // Only FlowId is set, so Item and State are default on the next page; requires
            // StateData to be loaded.
            return new ConsentPageViewModelInitArguments { FlowId = StateData.Id };
        }

        protected ToolbarButtonViewModel CreateGoToPreviousButton(Alignment alignment = Alignment.Left)
        {
            // Closes this page; disabled while the page is busy.
            var cmd = new SimplePageButtonCommand(
                                                  async m => await NavigationService.Close(this),
                                                  m => !IsBusy);

            var icon = new IconViewModel
            {
                IconName = Icons.IconArrowLeftCircleS,
                NormalColor = SharedThemeManager.LightTheme.Brand
            };

            var label = new LabelViewModel
            {
                Text = new StringsIds(LanguageStrings.ROSNewRSRButtonPrevious),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.ToolbarItemActiveCenter
            };

            return CreateButton(cmd, label, icon, ToolbarButtonType.Standard, alignment, Alignment.Left);
        }

        protected ToolbarButtonViewModel CreateFooterTitle(StringsIds title, Alignment alignment = Alignment.Center)
        {
            // A command with no actions, so the title behaves as a label; the empty icon and the
            // label satisfy CreateButton's check.
            var cmd = new SimplePageButtonCommand(null, null);

            var icon = new IconViewModel();

            var label = new LabelViewModel
            {
                Text = title,
                FontStyle = SharedThemeManager.LightTheme.FontStyles.ToolbarItemActiveCenter
            };

            return CreateButton(cmd, label, icon, ToolbarButtonType.Standard, alignment, Alignment.Left);
        }

        protected ToolbarButtonViewModel CreateCancelButton(Alignment alignment = Alignment.Right)
        {
            // Always enabled; tells the consent manager to abort before running this page's
            // CancelFlow, which subclasses may override to close the flow's launcher.
            var cmd = new SimplePageButtonCommand(m =>
            {
                _consentManager.AbortConsentFlow();
                CancelFlow();
            },
                                                  m => true);

            var icon = new IconViewModel()
            {
                IconName = Icons.IconCloseM,
                NormalColor = SharedThemeManager.LightTheme.Element
            };

            return CreateButton(cmd, null, icon, ToolbarButtonType.Cancel, alignment, Alignment.Left);
        }

        protected ToolbarButtonViewModel CreateContinueButton<T>(
            Alignment alignment = Alignment.Right,
            bool includeIcon = true,
            StringsIds text = null)
            where T : ConsentPageViewModel<TParameter, TManager, TState>
        {
            // The target type is fixed at compile time and limited to pages of the same generic
            // family.
            return CreateDynamicContinueButton(() => typeof(T), alignment, includeIcon, text);
        }

        /// <summary>
        /// Throws ArgumentNullException when no resolver is given. The resolver is called on each
        /// click, so the target page can change between clicks.
        /// </summary>
        protected ToolbarButtonViewModel CreateDynamicContinueButton(
            Func<Type> viewModelResolveFunc,
            Alignment alignment = Alignment.Right,
            bool includeIcon = true,
            StringsIds text = null)
        {
            if (viewModelResolveFunc == null)
            {
                throw new ArgumentNullException("viewModelResolveFunc");
            }

            // Everything in this lambda runs when the button is clicked, not when it is built, so
            // the flow state is checked at that moment.
            var cmd = new SimplePageButtonCommand(async m =>
            {
                // The first page of a flow has no state yet and starts one under a new Guid; later
                // pages have already loaded it from FlowId.
                if (StateData == null)
                {
                    StateData = StateDataManager.StartNew(Guid.NewGuid());
                }

                // The first page to continue stays the launcher; later pages leave it unchanged.
                if (StateData.Launcher == null)
                {
                    StateData.Launcher = this;
                }

                // NavigationWillOccur is skipped while navigation is blocked, and the button's
                // enabled check also returns false then.
                if (!NavigationBlocked)
                {
                    NavigationWillOccur();
                }

                // The next page receives only the flow id and finds the same state through its
                // StateDataManager.
                await NavigationService.Navigate(
                                           viewModelResolveFunc(),
                                           new ConsentPageViewModelInitArguments { FlowId = StateData.Id });
            },
                                                  m => !NavigationBlocked);

            // With includeIcon false, the button has only its label.
            var icon = includeIcon
                           ? new IconViewModel
                           {
                               IconName = Icons.IconArrowRightCircleS,
                               NormalColor = SharedThemeManager.LightTheme.Brand,
                           }
                           : null;

            var label = new LabelViewModel
            {
                Text = text ?? new StringsIds(LanguageStrings.ROSNewRSRButtonNext),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.ToolbarItemActionActiveRight
            };

            return CreateButton(cmd, label, icon, ToolbarButtonType.Navigation, alignment, Alignment.Right);
        }

        /// <summary>
        /// Unlike the continue buttons, this runs the given action and does not touch the flow
        /// state.
        /// </summary>
        protected ToolbarButtonViewModel CreateStartButton(
            Action<PageViewModelBase> execute,
            Func<PageViewModelBase, bool> canExecute = null,
            Alignment alignment = Alignment.Center,
            StringsIds text = null)
        {
            // A null canExecute leaves the button always enabled.
            var cmd = new SimplePageButtonCommand(execute, m => canExecute == null || canExecute.Invoke(m));
            var label = CreateButtonLabel(
                                          text ?? new StringsIds(LanguageStrings.RemoteOptimizationRFXInstallationButtonStart),
                                          SharedThemeManager.LightTheme.FontStyles.ToolbarItemActionActiveRight);

            return CreateButton(cmd, label, null, ToolbarButtonType.Standard, alignment, Alignment.Left);
        }

        protected ToolbarButtonViewModel CreateDynamicStartButton<T>(
            Alignment alignment = Alignment.Center,
            StringsIds text = null)
        {
            // Resolves T lazily through the same path as the Func overload.
            return CreateDynamicStartButton(() => typeof(T), alignment, text);
        }

        protected ToolbarButtonViewModel CreateDynamicStartButton(
            Func<Type> viewModelResolveFunc,
            Alignment alignment = Alignment.Center,
            StringsIds text = null)
        {
            // Built as a continue button, then stripped of its icon and relabelled; it keeps the
            // Navigation type, right icon alignment and the continue label's font.
            var viewmodel = CreateDynamicContinueButton(viewModelResolveFunc, alignment);
            viewmodel.Icon = null;
            viewmodel.Label.Text = text ?? new StringsIds(LanguageStrings.RemoteOptimizationRFXInstallationButtonStart);

            return viewmodel;
        }

        protected ToolbarButtonViewModel CreateButton(
            PageButtonCommand cmd,
            LabelViewModel label = null,
            IconViewModel icon = null,
            ToolbarButtonType type = ToolbarButtonType.Standard,
            Alignment alignment = Alignment.Default,
            Alignment iconAlignment = Alignment.Left)
        {
            // At least one of label or icon is required; the cancel button passes only an icon.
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
        /// These overloads differ only in the theme font applied to the label.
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

        protected LabelViewModel CreateButtonLabel(StringsIds text, FontStyle style)
        {
            return new LabelViewModel
            {
                FontStyle = style,
                Text = text,
            };
        }
    }
}
