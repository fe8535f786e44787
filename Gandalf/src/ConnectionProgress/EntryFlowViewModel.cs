/*
 * Base for the entry-flow screens. It checks its two dependencies and sets up a wizard status
 * header and a footer whose button list is the Buttons collection. It relays the connection
 * manager's discovery events to two virtual hooks that subclasses override. Prepare subscribes and
 * at once replays the current state into HandleIdleDiscoverState. The view appearing subscribes
 * again, and the view disappearing unsubscribes.
 */
using Gandalf.Classes;
using Gandalf.Helpers;
using Gandalf.StateMachine;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using System;
using System.Collections.ObjectModel;

namespace Gandalf.ConnectionProgress
{
    public class EntryFlowViewModel : MvxViewModel, ICloseable
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<EntryFlowViewModel>();

        protected readonly IMvxNavigationService _navigationService;
        protected readonly IConnectionManager _connectionManager;
        private WizardStatusViewModel _wizardStatus;

        public ObservableCollection<ToolbarButtonViewModel> Buttons { get; } = new ObservableCollection<ToolbarButtonViewModel>();

        public EntryFlowViewModel(IMvxNavigationService navigationService,
            IConnectionManager connectionManager)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));

            WizardStatus = WizardStatusViewModelFactory.Create(4, "progress_1", true);

            WizardStatus.Title = new LabelViewModel
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.Title, Text = new StringsIds()
            };

            // The footer receives the same Buttons instance, so buttons added to Buttons later are
            // in the footer's list too.
            Footer = new FooterViewModel {FillColor = SharedThemeManager.LightTheme.PageStyle.FillColor, BorderColor = SharedThemeManager.LightTheme.PageStyle.BorderColor, ButtonList = Buttons};
        }

        public WizardStatusViewModel WizardStatus
        {
            get { return _wizardStatus; }
            set => SetProperty(ref _wizardStatus, value);
        }


        public FooterViewModel Footer { get; protected set; }

        public override void Prepare()
        {
            InnerInitAsync();
        }

        private void InnerInitAsync()
        {
            // Subscribing before replaying the current state means any change after the replay
            // still arrives as an event.
            AttachEventHandlers();
            ConnectionManager_DiscoverStateChanged(_connectionManager.DiscoverState, _connectionManager.DiscoverIdleStatus);
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            AttachEventHandlers();
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();

            DetachEventHandlers();
        }

        protected virtual void AttachEventHandlers()
        {
            // Detaching first makes repeated calls harmless, since Prepare and ViewAppearing both
            // call this and the same handler must not be added twice.
            DetachEventHandlers();

            _connectionManager.DiscoverStateChanged += ConnectionManager_DiscoverStateChanged;           
            _connectionManager.DiscoverProgressChanged += ConnectionManager_DiscoverProgressChanged;
        }

        protected virtual void DetachEventHandlers()
        {
            _connectionManager.DiscoverStateChanged -= ConnectionManager_DiscoverStateChanged;
            
            _connectionManager.DiscoverProgressChanged -= ConnectionManager_DiscoverProgressChanged;
        }


        private void ConnectionManager_DiscoverProgressChanged(double discoverProgress)
        {
            HandleDiscoverProgressChanged(discoverProgress);
        }

        private void ConnectionManager_DiscoverStateChanged(ConnectionManagerDiscoverState discoverState, ConnectionManagerDiscoverIdleStatus discoverIdleStatus)
        {
            // Only the idle status reaches subclasses; the discoverState argument is dropped, and
            // handlers read the state from _connectionManager when they need it.
            HandleIdleDiscoverState(discoverIdleStatus);
        }

        protected virtual void HandleIdleDiscoverState(ConnectionManagerDiscoverIdleStatus discoverIdleStatus)
        {
        }

        protected virtual void HandleDiscoverProgressChanged(double discoverProgress)
        {
        }

        public virtual void Close()
        {
            _navigationService.Close(this);
        }
    }
}
