/*
 * Drives the two-sided connection picture and the percent label of a hearing-system entry screen
 * from the connection manager's discovery state. Events arrive through the EntryFlowViewModel
 * hooks. Progress updates refresh the percent label and bar, and state changes recompute the left
 * and right device statuses. While discovery is initializing or running, both sides show
 * Connecting. Afterwards each side's status depends on whether the configuration includes that
 * side and whether discovery found it. Subclasses adjust the outcome through
 * ConnectionStatusForDiscovery and ConfigureDimConnectionLines.
 */
using Gandalf.Classes;
using Gandalf.Helpers;
using Gandalf.ViewModels.Common;
using MvvmCross.Navigation;
using CyveZo.App.Common;
using CyveZo.App.Model;

namespace Gandalf.ConnectionProgress
{
    public class ConnectionProgressBaseViewModel : EntryFlowViewModel
    {
        /// <summary>
        /// Stores the raw discovery fraction and converts it to a whole percent; it is updated only
        /// once pairing has succeeded.
        /// </summary>
        protected HearingSystemDiscoverProgress HearingSystemDiscoverProgress { get; }  = new HearingSystemDiscoverProgress();

        /// <summary>
        /// Holds the left and right device view models whose Status this class writes; it is
        /// created with autoUpdate true, so its Success flag follows those statuses.
        /// </summary>
        protected ConnectionProgressViewModel _connectionViewModel;

        private int _progressbar;


        private LabelViewModel _progressTextLabelModel;
        /// <summary>
        /// Starts with empty text. The constructor assigns this same object to
        /// ProgressTextLabelModel, so the color set there and every later Text write from
        /// UpdateProgress also land on EmptyText.
        /// </summary>
        protected readonly LabelViewModel EmptyText = new LabelViewModel()
        {
            Text = new StringsIds(),
            FontStyle = SharedThemeManager.LightTheme.FontStyles.CardTitle1Active
        };

        public ConnectionProgressBaseViewModel(IMvxNavigationService navigationService, IConnectionManager connectionManager) : base(navigationService, connectionManager)
        {
            ProgressTextLabelModel = EmptyText;
            ProgressTextLabelModel.NormalColor = SharedThemeManager.LightTheme.Element;

            _connectionViewModel = new ConnectionProgressViewModel(true);
        }

        public override void Prepare()
        {
            // base.Prepare subscribes to discovery events and replays the current state through
            // HandleIdleDiscoverState before this refresh runs.
            base.Prepare();
            RefreshConnectionBasedOnDiscoverState();
        }

        protected override void HandleDiscoverProgressChanged(double discoverProgress)
        {
            // Progress events are acted on only after direct or app pairing has succeeded; for any
            // other idle status they are dropped, leaving the bar and label unchanged.
            if (_connectionManager.DiscoverIdleStatus == ConnectionManagerDiscoverIdleStatus.DirectPairingSuccess || _connectionManager.DiscoverIdleStatus == ConnectionManagerDiscoverIdleStatus.AppPairingSuccess)
            {
                HearingSystemDiscoverProgress.UpdateDiscoverProgress(discoverProgress);
                UpdateProgress(HearingSystemDiscoverProgress);
                RefreshConnectionBasedOnDiscoverState();
            }
        }

        protected override void HandleIdleDiscoverState(ConnectionManagerDiscoverIdleStatus discoverIdleStatus)
        {
            // The idle status argument is not used; the refresh reads the current state from
            // _connectionManager again.
            RefreshConnectionBasedOnDiscoverState();
        }

        /// <summary>
        /// Evaluated on each read through the virtual hook, so a subclass decides the value; the
        /// base answer is false.
        /// </summary>
        public bool DimConnectionLines => ConfigureDimConnectionLines();

        protected virtual bool ConfigureDimConnectionLines()
        {
            return false;
        }

        public int Progressbar
        {
            get { return _progressbar; }
            set
            {
                // Notifies only on a real change, so repeated progress events with the same
                // percent cause no rebinding.
                if (value != _progressbar)
                {
                    _progressbar = value;
                    RaisePropertyChanged(() => (Progressbar) );
                }
            }
        }

        public ConnectionProgressViewModel ConnectionViewModel
        {
            get { return _connectionViewModel; }
            set { _connectionViewModel = value; }
        }

        public LabelViewModel ProgressTextLabelModel
        {
            get { return _progressTextLabelModel; }
            set
            {
                if (value != _progressTextLabelModel)
                {
                    _progressTextLabelModel = value;
                    RaisePropertyChanged(() => ProgressTextLabelModel);
                }
            }
        }

        void UpdateProgress(HearingSystemDiscoverProgress e)
        {
            if (e == null)
            {
                return;
            }

            // DiscoverProgress is already a floored whole percent, so the cast loses nothing: a
            // fraction of 0.456 becomes 45 and the label reads "45 %".
            Progressbar = (int)e.DiscoverProgress;

            // Writes Text on the existing label object instead of replacing
            // ProgressTextLabelModel, so that property's setter raises nothing here.
            ProgressTextLabelModel.Text = new StringsIds(UITestIDs.DiscoverProgress, e.DiscoverProgressFormatted);
        }

        /// <summary>
        /// expected means the configuration includes this side; missing is true when discovery
        /// did not find this side, or when HiFailed holds.
        /// </summary>
        ConnectionStatus ConnectionStatusForProgress(bool expected, bool missing)
        {
            // A side in the configuration fails when missing and otherwise takes the discovery
            // status. Example: DoubleDevice with only LeftDeviceFound gives Left
            // ConnectionSucceeded (the base default) and Right ConnectionFailed.
            if (expected)
            {
                if (missing)
                {
                    return ConnectionStatus.ConnectionFailed;
                }
                return ConnectionStatusForDiscovery();
            }
            // A side outside the configuration is hidden as NotAvailable. The exception is when
            // the configuration still has its default value yet both devices were found, which
            // counts as a failure on that side.
            if (_connectionManager.HearingSystemDescriptor.HearingSystemConfiguration == default(HearingSystemConfiguration) && _connectionManager.HearingSystemDescriptor.DiscoveredHearingSystemStatus == DiscoveredHearingSystemStatus.BothDevicesFound)
            {
                return ConnectionStatus.ConnectionFailed;
            }
            return ConnectionStatus.NotAvailable;
        }

        /// <summary>
        /// Status for a configured, found side; the base reports success, and subclasses may return
        /// another status instead.
        /// </summary>
        protected virtual ConnectionStatus ConnectionStatusForDiscovery()
        {
            return ConnectionStatus.ConnectionSucceeded;
        }

        protected bool HiSystemIsReady()
        {
            // && binds tighter than ||, so this reads as Paired, or DevicesFound, or IdleState
            // together with AppPairingSuccess; IdleState after DirectPairingSuccess is not ready.
            return _connectionManager.DiscoverState == ConnectionManagerDiscoverState.Paired
                    || _connectionManager.DiscoverState == ConnectionManagerDiscoverState.DevicesFound
                || _connectionManager.DiscoverState == ConnectionManagerDiscoverState.IdleState
                && _connectionManager.DiscoverIdleStatus == ConnectionManagerDiscoverIdleStatus.AppPairingSuccess;
        }

        void RefreshConnectionBasedOnDiscoverState()
        {
            ExceptionHelper.CatchAll(
                () =>
                {
                    // During Initializing or Discovering, both sides are set to Connecting without
                    // consulting the configuration or the found devices.
                    if (_connectionManager.DiscoverState == ConnectionManagerDiscoverState.Initializing || _connectionManager.DiscoverState == ConnectionManagerDiscoverState.Discovering)
                    {
                        SetupInitialState();
                    }
                    else
                    {
                        UpdateConnectionsStatus();
                    }
                });
        }

        void SetupInitialState()
        {
            _connectionViewModel.LeftDeviceProgressViewModel.Status = ConnectionStatus.Connecting;
            _connectionViewModel.RightDeviceProgressViewModel.Status = ConnectionStatus.Connecting;
        }

        void UpdateConnectionsStatus()
        {
            // Left is expected for DoubleDevice or SingleLeft. It counts as missing unless
            // LeftDeviceFound or BothDevicesFound holds, or whenever HiFailed is true. The right
            // side mirrors this with SingleRight and RightDeviceFound.
            SetStatusForDeviceModel(_connectionManager.HearingSystemDescriptor.HearingSystemConfiguration == HearingSystemConfiguration.DoubleDevice || _connectionManager.HearingSystemDescriptor.HearingSystemConfiguration == HearingSystemConfiguration.SingleLeft, !(_connectionManager.HearingSystemDescriptor.DiscoveredHearingSystemStatus == DiscoveredHearingSystemStatus.LeftDeviceFound || _connectionManager.HearingSystemDescriptor.DiscoveredHearingSystemStatus == DiscoveredHearingSystemStatus.BothDevicesFound) || HiFailed(), ConnectionSide.Left);
            SetStatusForDeviceModel(_connectionManager.HearingSystemDescriptor.HearingSystemConfiguration == HearingSystemConfiguration.DoubleDevice || _connectionManager.HearingSystemDescriptor.HearingSystemConfiguration == HearingSystemConfiguration.SingleRight, !(_connectionManager.HearingSystemDescriptor.DiscoveredHearingSystemStatus == DiscoveredHearingSystemStatus.RightDeviceFound || _connectionManager.HearingSystemDescriptor.DiscoveredHearingSystemStatus == DiscoveredHearingSystemStatus.BothDevicesFound) || HiFailed(), ConnectionSide.Right);
        }

        bool HiFailed()
        {
            // True only when no hearing system was found and neither app nor direct pairing
            // succeeded; NoHearingSystemFound after a successful pairing does not count here.
            return _connectionManager.HearingSystemDescriptor.DiscoveredHearingSystemStatus == DiscoveredHearingSystemStatus.NoHearingSystemFound && (_connectionManager.DiscoverIdleStatus != ConnectionManagerDiscoverIdleStatus.AppPairingSuccess && _connectionManager.DiscoverIdleStatus != ConnectionManagerDiscoverIdleStatus.DirectPairingSuccess);
        }

        void SetStatusForDeviceModel(bool expected, bool missing, ConnectionSide side)
        {
            // The write to the side's Status notifies the parent ConnectionProgressViewModel,
            // which then recomputes Success.
            ConnectionStatus status = ConnectionStatusForProgress(expected, missing);
            if (side == ConnectionSide.Left)
            {
                _connectionViewModel.LeftDeviceProgressViewModel.Status = status;
                return;
            }
            _connectionViewModel.RightDeviceProgressViewModel.Status = status;
        }
    }
}
