/*
 * Drives the connecting screen of the pairing flow, which shows a spinner with a fixed title and
 * no primary button. Once the view exists, it starts a two-minute timeout, may create a bond with
 * the selected scan pair, then waits on MFi devices and triggers hearing-instrument discovery.
 * Failures are not thrown but reported through the flow manager's error reporter as bonding
 * failure, hearing aids not found or timeout. WillUnload stops the timer so that a screen which
 * has been left raises no timeout.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.PairingFlow.ErrorDetection;
using Gandalf.PairingFlow.Interfaces;
using MvvmCross.Navigation;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.Managers.Scanning;
using CyveZo.App.Model.PairingProvider;
using H.Mobile;
using Gandalf.ViewModels.Common;
using CyveZo.App.BLE;

namespace Gandalf.PairingFlow.ViewModels
{
    public class PairingFlowConnectHearingInstrumentViewModel : BasePairingFlowViewModel
    {
        private readonly IConnectionManager _connectionManager;
        private readonly IPairingProvider _pairingProvider;
        private readonly IPairingFlowHelperFunctions _pairingFlowHelperFunctions;
        private readonly IBLEManager _bleManager;

        public PairingFlowConnectHearingInstrumentViewModel(IMvxNavigationService navigationService,
            IPairingFlowManager pairingFlowManager, IPairingProvider pairingProvider,
            IConnectionManager connectionManager, IPairingFlowHelperFunctions pairingFlowHelperFunctions)
                : base(navigationService, pairingFlowManager)
        {
            _pairingProvider = pairingProvider ?? throw new ArgumentNullException(nameof(pairingProvider));
            _connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
            
            _pairingFlowHelperFunctions = pairingFlowHelperFunctions ?? throw new ArgumentNullException(nameof(pairingFlowHelperFunctions));

            AnimationPath = "connecting_progress_spinner";
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // Hide "OK" button.
            PrimaryActionVisible = false;
        }

        /// <summary>
        /// The timer starts before bonding, so bond time counts toward the two minutes. Discovery
        /// starts only after the bond attempt returns, including when it failed and an error was
        /// raised.
        /// </summary>
        public override async void ViewCreated()
        {
            base.ViewCreated();

            StartTimer(TimeSpan.FromMinutes(2));

            if (ShouldCreateBond())
            {
                await CreateBondAsync();
            }

            StartHiDiscovery();
        }

        public override void WillUnload()
        {
            base.WillUnload();
            StopTimer();
        }

        /// <summary>
        /// Ignores the requested text, so the title is always PairProgressBinaural.
        /// </summary>
        protected override LabelViewModel CreateTitle(StringsIds text, FontStyle fontStyle)
        {
            return base.CreateTitle(new StringsIds("PairProgressBinaural"), fontStyle);
        }

        /// <summary>
        /// Returns false when no scan pair was selected, and on iOS when either side reports MFi
        /// capability, with a missing side counting as not capable. Otherwise it returns true on
        /// every platform.
        /// </summary>
        private bool ShouldCreateBond()
        {
            if (this.PairingFlowManager.PairingFlowUserData.SelectedBleScanPair == null)
            {
                return false;
            }

            if (Platform.IsIOS)
            {
                var selectedBleScanPair = this.PairingFlowManager.PairingFlowUserData.SelectedBleScanPair;
                var isMFiDevice = (selectedBleScanPair.LeftHearingInstrument?.IsMFiCapable ?? false) || (selectedBleScanPair.RightHearingInstrument?.IsMFiCapable ?? false);
                if (isMFiDevice)
                {
                    //Need to wait until a device is "bonded" before trying to create one.
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Only BondingFailedException is turned into a BondingFailed error; other exceptions are
        /// not caught here.
        /// </summary>
        private async Task CreateBondAsync()
        {
            try
            {
                await _pairingProvider.CreateBondAsync(this.PairingFlowManager.PairingFlowUserData.SelectedBleScanPair, _pairingFlowHelperFunctions.IsOsSupportingLeAudioCSIP);
            }
            catch (BondingFailedException)
            {
                this.PairingFlowManager.PairingFlowErrorReporter.RaiseError(PairingFlowErrorEnum.BondingFailed);
            }
        }

        /// <summary>
        /// When MFi settings list hearing aids, discovery is gated on their connection state;
        /// otherwise the method goes straight to triggering discovery.
        /// </summary>
        private async Task StartHiDiscovery()
        {
            if(_pairingFlowHelperFunctions.AnyHearingAidsInMFiSettings)
            {
                // Polls once per second, up to ten tries, until no MFi device is connected. If the
                // count never reaches zero, the loop just ends and the next wait runs anyway.
                for (var i = 0; i < 10; i++)
                {
                    if(await _pairingFlowHelperFunctions.CountMFiDevicesConnectedAsync() == 0)
                    {
                        break;
                    }
                    await Task.Delay(System.TimeSpan.FromSeconds(1));
                }

                // Then polls up to ten more times until all MFi devices are connected, so the two
                // loops together wait about twenty seconds at most.
                for (var i = 0; i < 10; i++)
                {
                    if(await _pairingFlowHelperFunctions.AllMFiDevicesAreConnectedAsync())
                    {
                        break;
                    }
                    await Task.Delay(System.TimeSpan.FromSeconds(1));
                }

                // Checks once more after the loops. If not all devices are connected,
                // HearingAidsNotFoundDuringScanning is raised and discovery is never triggered.
                if(!await _pairingFlowHelperFunctions.AllMFiDevicesAreConnectedAsync())
                {
                    this.PairingFlowManager.PairingFlowErrorReporter.RaiseError(PairingFlowErrorEnum.HearingAidsNotFoundDuringScanning);
                    return;
                }
            }

            // A side that is an incomplete scan item, or no selected pair at all, yields a null
            // UUID for that side in the discovery call.
            var leftSideUuid = this.PairingFlowManager.PairingFlowUserData.SelectedBleScanPair?.LeftHearingInstrument is InCompleteBleScanHiItem ? null : this.PairingFlowManager.PairingFlowUserData.SelectedBleScanPair?.LeftHearingInstrument.Uuid;
            var rightSideUuid = this.PairingFlowManager.PairingFlowUserData.SelectedBleScanPair?.RightHearingInstrument is InCompleteBleScanHiItem ? null : this.PairingFlowManager.PairingFlowUserData.SelectedBleScanPair?.RightHearingInstrument.Uuid;

            Logger.Trace($"StartHiDiscovery: leftSideUuid = {leftSideUuid}, rightSideUuid = {rightSideUuid}");

            _connectionManager.TriggerDiscoveryAttempt(false, leftSideUuid, rightSideUuid);
        }

        /// <summary>
        /// Raises FailedTimeout after the base handling when the two-minute timer from ViewCreated
        /// runs out.
        /// </summary>
        protected override void TimerExpired()
        {
            base.TimerExpired();
            Logger.Trace("Timeout");

            this.PairingFlowManager.PairingFlowErrorReporter.RaiseError(PairingFlowErrorEnum.FailedTimeout);
        }

        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<PairingFlowConnectHearingInstrumentViewModel>();
    }
}
