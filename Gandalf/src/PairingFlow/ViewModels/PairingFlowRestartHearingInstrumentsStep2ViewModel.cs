/*
 * Second restart-instructions step of the pairing flow. Prepare picks the animation and numbered
 * steps from the hearing-instrument type, and the primary button starts the next phase. Depending
 * on the pairing flow manager, that phase either scans and waits for the user to pick an
 * instrument, or, while a trusted bond is being created, starts a 2-minute timer whose expiry
 * reports a timeout error. Results move the flow on by raising a navigation event or an error
 * through the manager, not by navigating directly.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.PairingFlow.ErrorDetection;
using Gandalf.PairingFlow.Interfaces;
using MvvmCross.Navigation;
using CyveZo.App.Common.Logging;
using static CyveZo.App.Model.HearingInstrumentCheckerJSON;

namespace Gandalf.PairingFlow.ViewModels
{
    public class PairingFlowRestartHearingInstrumentsStep2ViewModel : PairingFlowRestartHearingInstrumentStepsViewModel
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<PairingFlowRestartHearingInstrumentsStep2ViewModel>();

        public PairingFlowRestartHearingInstrumentsStep2ViewModel(IMvxNavigationService navigationService, IPairingFlowManager pairingFlowManager) : base(navigationService, pairingFlowManager)
        {
        }

        public override async Task Initialize()
        {            
            await base.Initialize();

            ActivityIndicator = new Gandalf.ViewModels.Common.ActivityIndicatorViewModel(new StringsIds("GCConnecting0Header"));
        }

        public override void Prepare(PairingFlowViewModelParameters parameter)
        {
            base.Prepare(parameter);

            // Rechargeable behind-the-ear shows steps 3 and 4, rechargeable in-the-ear shows 4 and
            // 5, and replaceable shows only 2. Any other type throws, so Prepare must receive one
            // of these three.
            switch (Parameter.HearingInstrumentType)
            {
                case PairingFlowHearingInstrumentType.RechargeableBehindTheEar:
                {
                    AnimationPath = "restarting_rechargeable_remove";

                    Steps = new ObservableCollection<StepModel>
                    {
                        StepModel.CreateStepModelWithLabel("3", new StringsIds("PairRestartRechargeable3")),
                        StepModel.CreateStepModelWithLabel("4", new StringsIds("PairRestartRechargeable4"))
                    };
                    break;
                }
                case PairingFlowHearingInstrumentType.RechargeableInTheEar:
                {
                    AnimationPath = "restarting_rechargeablecic_remove";

                    Steps = new ObservableCollection<StepModel>
                    {
                        StepModel.CreateStepModelWithLabel("4", new StringsIds("PairRestartRechargeable3")),
                        StepModel.CreateStepModelWithLabel("5", new StringsIds("PairRestartRechargeable4"))
                    };
                    break;
                }
                case PairingFlowHearingInstrumentType.Replaceable:
                {
                    AnimationPath = "restarting_replaceable_remove";

                    Steps = new ObservableCollection<StepModel>
                    {
                        StepModel.CreateStepModelWithLabel("2", new StringsIds("PairRestartReplaceables2"))
                    };
                    break;
                }
                default:
                    throw new ArgumentException($"Unsupported {nameof(parameter.HearingInstrumentType)}: {Parameter.HearingInstrumentType}", nameof(parameter));
            }
        }

        public override void WillUnload()
        {
            base.WillUnload();

            // Stops the trust-bond timer, if it was started, so TimerExpired cannot report a
            // timeout after the screen is gone.
            StopTimer();
        }

        protected override async Task DoPrimaryCommand()
        {
            // The UI is locked before the event is raised: the button hides, progress starts, and
            // back navigation is disabled in both the flow manager and the navigation bar.
            PrimaryActionVisible = false;
            IsProgressing = true;
            PairingFlowManager.FlowNavigationManager.BackButtonIsEnabled = false;
            LeftNavigationBarActionVisible = false;

            PairingFlowManager.FlowNavigationEvents.RaiseUserTappedContinueToRestartHearingInstrumentsStep2();

            // If neither ShouldScan nor IsCreatingTrustedBond holds, only the event is raised and
            // the screen stays locked.
            if (PairingFlowManager.ShouldScan)
            {
                Logger.Trace("StartScanning");

                await StartScanningAsync();
            }
            else if (PairingFlowManager.IsCreatingTrustedBond)
            {
                StartTimer(TimeSpan.FromMinutes(2));
            }
        }

        private async Task StartScanningAsync()
        {
            try
            {
                // Subscribed before scanning so that IsProgressing can drop as soon as scanning
                // stops, while the selection may still be pending; the finally block removes the
                // handler on every outcome.
                PairingFlowManager.ScanningCoordinator.ScanningStopped += ScanningCoordinator_ScanningStopped;

                var userData = PairingFlowManager.PairingFlowUserData;
                var selectedInstrument = await PairingFlowManager.ScanningCoordinator.ScanAndWaitForUserSelectingInstrument();

                // Stored even when null, overwriting any earlier selection.
                userData.SelectedBleScanPair = selectedInstrument;

                if (PairingFlowManager.PairingFlowUserData.SelectedBleScanPair != null)
                {
                    // A snapshot of the user data is taken only when the checker data lists any
                    // suggested app-supported instruments.
                    if (HearingInstrumentCheckerData.SuggestedAppSupportedHIs.Any())
                    {
                        PairingFlowManager.CreatePairingFlowUserDataSnapshot();
                    }

                    PairingFlowManager.FlowNavigationEvents.RaiseUserDidSelectHearingAidsFromScanResult();
                }
                else
                {
                    PairingFlowManager.PairingFlowErrorReporter.RaiseError(PairingFlowErrorEnum.HearingAidsNotFoundDuringScanning);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is reported as not found, the same as a null selection, while any
                // other exception reports ScanningException.
                Logger.Trace(nameof(OperationCanceledException));

                PairingFlowManager.PairingFlowErrorReporter.RaiseError(PairingFlowErrorEnum.HearingAidsNotFoundDuringScanning);
            }
            catch (Exception)
            {
                PairingFlowManager.PairingFlowErrorReporter.RaiseError(PairingFlowErrorEnum.ScanningException);
            }
            finally
            {
                PairingFlowManager.ScanningCoordinator.ScanningStopped -= ScanningCoordinator_ScanningStopped;
            }
        }

        private void ScanningCoordinator_ScanningStopped(object sender, EventArgs e)
        {
            IsProgressing = false;
        }

        protected override void TimerExpired()
        {
            base.TimerExpired();

            Logger.Trace("Timeout");

            // The timer is started here only in the trusted-bond branch, and its expiry reports
            // FailedTimeout.
            PairingFlowManager.PairingFlowErrorReporter.RaiseError(PairingFlowErrorEnum.FailedTimeout);
        }
    }
}
