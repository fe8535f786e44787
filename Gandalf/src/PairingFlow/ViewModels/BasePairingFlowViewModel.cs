/*
 * Common base for pairing-flow screens. Each instance registers itself as current with the flow
 * navigation manager when constructed, and copies the back and exit enablement into navigation bar
 * visibility when initialized. It routes navigation bar taps to the manager, supplies default
 * title and primary button text, and keeps at most one timer, whose expiry calls the overridable
 * TimerExpired.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.ViewModels.Base;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;

namespace Gandalf.PairingFlow.ViewModels
{
    public abstract class BasePairingFlowViewModel : BaseStandardViewModel<PairingFlowViewModelParameters>, IPairingFlowView
    {
        private static readonly ILogger Logger = CyveZo.App.Common.Logging.LogProvider.LogManager.GetLogger<BasePairingFlowViewModel>();

        private Timer _timer;
        private ActivityIndicatorViewModel _activityIndicator;
        private bool _isProgressing;

        public IPairingFlowManager PairingFlowManager { get; }

        // -- Base methods ---------------------------------------------------------------------------------------------
        protected BasePairingFlowViewModel(IMvxNavigationService navigationService, IPairingFlowManager pairingFlowManager) : base(navigationService)
        {
            this.PairingFlowManager = pairingFlowManager ?? throw new ArgumentNullException(nameof(pairingFlowManager));

            // Registration happens in the constructor, before Initialize runs.
            this.PairingFlowManager.FlowNavigationManager.RegisterViewModelAsCurrent(this);
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // Read once, so later changes to the manager's flags do not update a screen that is
            // already initialized.
            LeftNavigationBarActionVisible = PairingFlowManager.FlowNavigationManager.BackButtonIsEnabled;
            RightNavigationBarActionVisible = PairingFlowManager.FlowNavigationManager.ExitButtonIsEnabled;           
        }

        protected override LabelViewModel CreateNavigationBarTitle(StringsIds text, FontStyle fontStyle)
        {
            // A null title falls back to the GCTitle string.
            return base.CreateNavigationBarTitle((text == null) ? new StringsIds("GCTitle") : text, fontStyle);
        }

        protected override ButtonViewModel CreatePrimaryButton(IMvxCommand command, StringsIds text = null)
        {
            // A null text falls back to the continue label. Subclasses such as the suggested-app
            // screen pass their own text.
            return base.CreatePrimaryButton(command, (text == null) ? new StringsIds("EntryflowButtonContinue") : text);
        }

        protected override Task DoLeftNavigationBarCommand()
        {
            PairingFlowManager.FlowNavigationManager.BackButtonTapped();
            return Task.CompletedTask;
        }

        protected override Task DoRightNavigationBarCommand()
        {
            // The manager ignores this tap while the exit button is disabled.
            PairingFlowManager.FlowNavigationManager.ExitButtonTapped();
            return Task.CompletedTask;
        }        

        // -- Observable properties ------------------------------------------------------------------------------------

        public virtual ActivityIndicatorViewModel ActivityIndicator
        {
            get { return _activityIndicator; }
            protected set { SetProperty(ref _activityIndicator, value); }
        }

        public virtual bool IsProgressing
        {
            get { return _isProgressing; }
            protected set { SetProperty(ref _isProgressing, value); }
        }

        #region Timers
        /// <summary>
        /// Only one timer is kept; an earlier timer is stopped and unsubscribed first.
        /// </summary>
        protected void StartTimer(TimeSpan time)
        {
            // Stops any earlier timer first, so at most one timer can fire.
            StopTimer();
            Logger.Trace($"{GetType()} started the timer");

            _timer = new Timer(time);
            _timer.timerExpired += Timer_TimerExpired;

            _timer.Restart();
        }

        private void Timer_TimerExpired(object sender, EventArgs e)
        {
            TimerExpired();
        }

        protected void StopTimer()
        {
            // Returns early when no timer exists, so calling it more than once is harmless.
            if (_timer == null)
            {
                return;
            }

            Logger.Trace($"{GetType()} stopped the timer");

            // Unsubscribing first means the old Timer object can no longer reach TimerExpired.
            _timer.timerExpired -= Timer_TimerExpired;
            _timer.StopTimer();
            _timer = null;
        }

        /// <summary>
        /// Only logs by default; subclasses override it to react to the timeout.
        /// </summary>
        protected virtual void TimerExpired()
        {
            Logger.Trace($"{GetType()} timer expired");

            // do nothing
        }
        #endregion
    }
}
