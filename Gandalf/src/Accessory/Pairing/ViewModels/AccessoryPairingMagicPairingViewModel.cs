/*
 * Runs the magic pairing wait screen. It shows per-type instructions and a busy indicator, asks
 * the hearing system to refresh its streaming sources, and polls whether the found accessory is
 * magically paired. Polling starts two seconds after Initialize through a task that is not
 * awaited; each StartTimer then checks at once and calls base.StartTimer, and each TimerExpired
 * spends one of ten checks and restarts, with a source refresh halfway. Success updates the device
 * and raises the success event, while running out raises the failure event, and both outcomes are
 * tracked.
 */
using System.Threading.Tasks;
using Gandalf.Accessory.Pairing.Base;
using Gandalf.Accessory.Pairing.Interfaces;
using Gandalf.Classes;
using Gandalf.Extensions;
using Gandalf.ViewModels.Common;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.Helpers;
using CyveZo.App.Tracking;
using Tracking.Gandalf.Events;
using Tracking.Gandalf.Enums;
using MvvmCross.Navigation;
using System;
using CyveZo.App.BLE;
using CyveZo.App.Accessory.Model.Package;
using CyveZo.App.Accessory.Enums;

namespace Gandalf.Accessory.Pairing.ViewModels
{
    public class AccessoryPairingMagicPairingViewModel : BaseAccessoryPairingFlowStepsViewModel
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<AccessoryPairingMagicPairingViewModel>();

        /// <summary>
        /// Number of timer expiries allowed before giving up; the streaming-source refresh fires
        /// when the count left reaches half of it, which is 5.
        /// </summary>
        private const int MaxMagicPairingChecks = 10;
        private readonly IHearingModel _hearingModel;
        private readonly ITracker _tracker;
        /// <summary>
        /// Counts down once per TimerExpired and is only set back to the maximum by constructing a
        /// new instance.
        /// </summary>
        private int _magicPairingChecksLeft = MaxMagicPairingChecks;

        /// <summary>
        /// Passed to StartTimer for every check after the first delay.
        /// </summary>
        private readonly TimeSpan _magicPairingCheckInterval = TimeSpan.FromSeconds(7);

        /// <summary>
        /// Set in WillUnload and read after the two-second delay, so a screen unloaded during that
        /// wait never starts the timer.
        /// </summary>
        private bool _monitoringStopped;

        public AccessoryPairingMagicPairingViewModel(IMvxNavigationService navigationService,
                                                     IAccessoryPairingManager accessoryPairingManager,
                                                     IHearingModel hearingModel,
                                                     ITracker tracker,
                                                     Demo.IDemoAccessoryManager demoAccessoryManager) : base(navigationService, accessoryPairingManager, demoAccessoryManager)
        {
            _tracker = tracker ?? throw new ArgumentNullException(nameof(tracker));
            _hearingModel = hearingModel;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            switch (Parameter.ActualAccessoryType)
            {
                case AccessoryType.MultiMic:
                    NavigationBarTitleLabel.Text = new StringsIds("AccPairMic4");
                    ImagePath = "accessory_multimic_pairing_mode";
                    Steps = new System.Collections.ObjectModel.ObservableCollection<StepModel>
                    {
                        StepModel.CreateStepModelWithImage(imageSource: "accessory_led", text: new StringsIds("AccPairButtonMic4"))
                    };
                    break;

                case AccessoryType.TVConnector:
                default:
                    NavigationBarTitleLabel.Text = new StringsIds("AccPairTVStreamer3");
                    ImagePath = "accessory_tvstreamer_pairing_mode";
                    Steps = new System.Collections.ObjectModel.ObservableCollection<StepModel>
                    {
                        StepModel.CreateStepModelWithImage(imageSource: "accessory_led", text: new StringsIds("AccPairButtonTV4"))
                    };
                    break;
            }

            PrimaryActionVisible = false;
            SecondaryActionVisible = false;
            ActivityIndicator = new ActivityIndicatorViewModel(new StringsIds("PairingACC"));
            PrimaryAction.Label.Text = new StringsIds("PairingACC");

            // Not awaited, so Initialize goes straight on to request a streaming-source refresh
            // without waiting out the two-second delay.
            StartDelayedMonitoring().FireAndForgetSafeAsync();
            await TriggerUpdateStreamingSources();
        }

        private static async Task TriggerUpdateStreamingSources()
        {
            // The method is static, so it resolves the hearing model through Singleton instead of
            // using the injected field.
            var hm = await Singleton.Get<IHearingModel>();
            MagicPairingHelper.TriggerUpdateStreamSources(hm.CurrentHearingSystem);
        }

        protected override Task DoRightNavigationBarCommand()
        {
            StopTimer();
            return base.DoRightNavigationBarCommand();
        }

        protected override Task DoSecondaryCommand()
        {
            StopTimer();
            _accessoryPairingManager.FlowNavigationEvents.RaiseUserTappedShowMeHowToEnableMagicPairingMode();
            return base.DoSecondaryCommand();
        }

        private async Task StartDelayedMonitoring()
        {
            await Task.Delay(TimeSpan.FromSeconds(2));
            if (_monitoringStopped)
            {
                return;
            }
            StartTimer(_magicPairingCheckInterval);
        }

        /// <summary>
        /// Declared async void, so callers do not wait for the pairing check. The check runs right
        /// away on every start, so an accessory that is already paired is detected without waiting
        /// a full interval.
        /// </summary>
        protected override async void StartTimer(TimeSpan time)
        {
            base.StartTimer(time);
            IsProgressing = true;

            if (await IsMagicallyPaired())
            {
                MagicPairingSucceeded();
            }
        }

        protected override void StopTimer()
        {
            base.StopTimer();
            IsProgressing = false;
        }

        /// <summary>
        /// Trace from 10: the first four expiries leave 9, 8, 7 and 6 and restart. The fifth leaves
        /// 5, refreshes sources, then restarts. Expiries leaving 4 down to 1 restart again, and the
        /// tenth leaves 0 and gives up. Counting the first start, that makes ten checks in all.
        /// </summary>
        protected override async void TimerExpired()
        {
            base.TimerExpired();

            _magicPairingChecksLeft--;

            if (_magicPairingChecksLeft > 0)
            {
                // Retry.
                if(_magicPairingChecksLeft == MaxMagicPairingChecks/2)
                {
                    // Awaited before restarting, so the next check starts only after the refresh
                    // request returns.
                    await TriggerUpdateStreamingSources();
                }
                StartTimer(_magicPairingCheckInterval);
            }
            else
            {
                // Give up.
                IsProgressing = false;
                _accessoryPairingManager.FlowNavigationEvents.RaiseMagicPairingFailed();
                _tracker.GetEvent<IAccessoryMagicPairing>().AccessoryMagicPairingResult(Parameter.ActualAccessoryType, AccessoryPairingState.Failed);
            }
        }

        public override void WillUnload()
        {
            base.WillUnload();
            // Together with StopTimer, this covers both a running timer and a start still waiting
            // in StartDelayedMonitoring.
            _monitoringStopped = true;
            StopTimer();
        }

        private async Task<bool> IsMagicallyPaired()
        {
            // IsAccessoryMagicPaired returns a pair, and only its second item is taken as the
            // paired result.
            return (await MagicPairingHelper.IsAccessoryMagicPaired(_accessoryPairingManager.FoundDevice, _hearingModel.CurrentHearingSystem)).Item2;
        }

        private void MagicPairingSucceeded()
        {
            // The found device is stored in the accessory manager before success is announced, so
            // event listeners see it already updated.
            _accessoryPairingManager.AccessoryManager.UpdateDevice(_accessoryPairingManager.FoundDevice);
            _accessoryPairingManager.FlowNavigationEvents.RaiseMagicPairingSucceeded();
            _tracker.GetEvent<IAccessoryMagicPairing>().AccessoryMagicPairingResult(Parameter.ActualAccessoryType, AccessoryPairingState.Succeeded);
        }
    }
}
