/*
 * Shows hearing-instrument download progress and then a success state. Initialize sets the texts,
 * shows the progress container at 0%, hides the primary button, subscribes to the connection
 * manager's discovery events and starts a two-minute timeout. Progress events update the
 * percentage label. A successful idle state with a complete hearing-system descriptor
 * unsubscribes, stops the timer and shows the done state, whose primary button raises the
 * continue-to-pairing-completed event. Unloading unsubscribes and stops the timer, and a timeout
 * raises FailedTimeout.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.PairingFlow.ErrorDetection;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.ViewModels.Common;
using MvvmCross.Navigation;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;

namespace Gandalf.PairingFlow.ViewModels
{
    public class PairingFlowDownloadHearingInstrumentViewModel : BasePairingFlowViewModel
    {
        private readonly IConnectionManager _connectionManager;

        private bool _showDownloadContainer;
        private int _downloadProgressPercentage;
        private LabelViewModel _downloadProgressText;
        private string _downloadSuccessImagePath;

        public virtual bool ShowDownloadContainer
        {
            get => _showDownloadContainer;
            protected set => SetProperty<bool>(ref _showDownloadContainer, value, nameof(ShowDownloadContainer));
        }

        public int DownloadProgressPercentage
        {
            get => _downloadProgressPercentage;
            // The label text is rewritten on every set, even when SetProperty finds the value
            // unchanged, so DownloadProgressText must exist before the first assignment.
            protected set
            {
                SetProperty<int>(ref _downloadProgressPercentage, value, nameof(DownloadProgressPercentage));
                DownloadProgressText.InnerText = GetFormattedPercentageText(_downloadProgressPercentage);
            }
        }

        public LabelViewModel DownloadProgressText
        {
            get => _downloadProgressText;
            protected set => SetProperty<LabelViewModel>(ref _downloadProgressText, value, nameof(DownloadProgressText));
        }

        public string DownloadSuccessImagePath
        {
            get => _downloadSuccessImagePath;
            protected set => SetProperty<string>(ref _downloadSuccessImagePath, value, nameof(DownloadSuccessImagePath));
        }

        public PairingFlowDownloadHearingInstrumentViewModel(IMvxNavigationService navigationService, IPairingFlowManager pairingFlowManager, IConnectionManager connectionManager) :
            base(navigationService, pairingFlowManager)
        {
            _connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            this.Title.Text = new StringsIds("TrustedBondDownloading");
            this.Description.Text = new StringsIds("TrustedBondWait");
            // Created before DownloadProgressPercentage is set below, since that setter writes
            // into this label. Its initial text is the literal 0 formatted as a percentage, which
            // the next line replaces at once.
            DownloadProgressText = new LabelViewModel 
            { 
                FontStyle = SharedThemeManager.LightTheme.FontStyles.PairingFlowRegularText, 
                Text = new StringsIds(null, $"{0:P}") 
            };
            DownloadProgressPercentage = 0;
            ShowDownloadContainer = true;

            // The primary button stays hidden until the download is complete
            PrimaryActionVisible = false;

            Attach();

            StartTimer(TimeSpan.FromMinutes(2));
        }

        protected override ButtonViewModel CreatePrimaryButton(MvvmCross.Commands.IMvxCommand command, StringsIds text = null)
        {
            return base.CreatePrimaryButton(command, new StringsIds("ConsentPopupToolbarItemStart"));
        }

        protected override Task DoPrimaryCommand()
        {
            PrimaryActionVisible = false;
            this.PairingFlowManager.FlowNavigationEvents.RaiseUserTappedContinueToPairingCompleted();

            return Task.CompletedTask;
        }


        public override void WillUnload()
        {
            base.WillUnload();

            // Unsubscribing here covers leaving the screen before discovery succeeds; on the
            // success path the handlers were already removed.
            Detach();
            StopTimer();
        }

        private void Attach()
        {
            _connectionManager.DiscoverStateChanged += ConnectionManager_DiscoverStateChanged;
            _connectionManager.DiscoverProgressChanged += ConnectionManager_DiscoverProgressChanged;
        }

        private void Detach()
        {
            _connectionManager.DiscoverStateChanged -= ConnectionManager_DiscoverStateChanged;
            _connectionManager.DiscoverProgressChanged -= ConnectionManager_DiscoverProgressChanged;
        }

        /// <summary>
        /// Only a Success idle status with a complete descriptor ends the wait. Any other state, or
        /// an incomplete descriptor, is ignored, which leaves the timer to raise FailedTimeout if
        /// success never comes.
        /// </summary>
        private void ConnectionManager_DiscoverStateChanged(ConnectionManagerDiscoverState discoverState, ConnectionManagerDiscoverIdleStatus discoverIdleStatus)
        {
            if (discoverIdleStatus == ConnectionManagerDiscoverIdleStatus.Success)
            {
                // should know the descriptor is complete and can use the data
                if (_connectionManager.HearingSystemDescriptor.IsComplete)
                {
                    // Unsubscribing and stopping the timer first means later discovery events and
                    // the timeout can no longer change the finished screen.
                    Detach();
                    StopTimer();

                    ShowDone();
                }
            }
        }

        private void ConnectionManager_DiscoverProgressChanged(double discoverProgress)
        {
            // Converts the fraction to a whole percent by truncation, so 0.427 gives 42.7, which
            // the cast turns into 42.
            DownloadProgressPercentage = (int)(discoverProgress * 100);
        }

        private void ShowDone()
        {
            Title.Text = new StringsIds("TrustedBondWellDone");
            Description.Text = new StringsIds("TrustedBondAllSet");
            PrimaryActionVisible = true;
            DownloadSuccessImagePath = "icon_success";
            // Besides showing the continue button, the done state hides the right navigation
            // action and disables the exit button.
            RightNavigationBarActionVisible = false;
            this.PairingFlowManager.FlowNavigationManager.ExitButtonIsEnabled = false; 
        }


        private string GetFormattedPercentageText(int downloadProgressPercentage)
        {
            // Divides back to a fraction for the P0 format, then strips spaces that some cultures
            // put before the percent sign. For example, 42 becomes 0.42, is formatted as "42 %" or
            // "42%", and is shown as "42%".
            return $"{(double)downloadProgressPercentage / 100:P0}".Replace(" ", string.Empty);
        }

        /// <summary>
        /// Raised if no successful, complete discovery arrives within the two minutes started in
        /// Initialize.
        /// </summary>
        protected override void TimerExpired()
        {
            base.TimerExpired();
            Logger.Trace("Timeout");

            this.PairingFlowManager.PairingFlowErrorReporter.RaiseError(PairingFlowErrorEnum.FailedTimeout);
        }

        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<PairingFlowDownloadHearingInstrumentViewModel>();
    }
}
